/// <summary>
/// A two-button native alert. The answer goes to the handlers subscribed when it comes, which are
/// then dropped, so every caller subscribes anew for the alert it shows.
/// </summary>
public static class NativeAlert
{
    public enum ButtonClicked { LeftButtonClicked, RightButtonClicked }

    public delegate void AlertViewDismissedHandler(ButtonClicked button);
    public static event AlertViewDismissedHandler OnAlertViewDidDismissWithButtonIndex;

    public static void Configure()
    {
        OnAlertViewDidDismissWithButtonIndex = null;
    }

    public static void Show(string title, string message, string leftButton, string rightButton)
    {
        NativeDialog.Show(title, message, leftButton, rightButton, OnAnswer);
    }

    private static void OnAnswer(int index)
    {
        // Cleared before calling, so a handler that shows another alert keeps its new subscription.
        AlertViewDismissedHandler handlers = OnAlertViewDidDismissWithButtonIndex;
        OnAlertViewDidDismissWithButtonIndex = null;
        if (handlers != null)
            handlers(index == 0 ? ButtonClicked.LeftButtonClicked : ButtonClicked.RightButtonClicked);
    }
}
