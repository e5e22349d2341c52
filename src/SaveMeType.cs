/// <summary>
/// How a save-me is paid for; the coin save-me is the one paid in the in-app currency.
/// </summary>
public enum SaveMeType
{
    Coins,
    Advertisment,
    ITEMS_SAVEME = Coins
}
