// Stands in for the platform's native alert dialog: a title, a message and two buttons, answered by the host.
using System;

public static class NativeDialog
{
    static Action<int> onAnswer;

    public static bool IsOpen { get; private set; }
    public static string Title { get; private set; }
    public static string Message { get; private set; }
    public static string LeftButton { get; private set; }
    public static string RightButton { get; private set; }

    public static void Show(string title, string message, string left, string right, Action<int> answer)
    {
        Title = title; Message = message; LeftButton = left; RightButton = right;
        onAnswer = answer;
        IsOpen = true;
        UnityEngine.Debug.Log("NativeDialog: " + title + " | " + message + " [" + left + "] [" + right + "]");
    }

    // Host side: 0 is the left button, 1 the right one. Closes the dialog, then reports the answer.
    public static void Answer(int index)
    {
        if (!IsOpen)
            return;
        Action<int> answer = onAnswer;
        onAnswer = null;
        IsOpen = false;
        if (answer != null)
            answer(index);
    }

    public static void Reset()
    {
        onAnswer = null;
        IsOpen = false;
        Title = Message = LeftButton = RightButton = null;
    }
}
