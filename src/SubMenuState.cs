/// <summary>
/// Which panel of the GUI is in front.
/// </summary>
public enum SubMenuState
{
    None,
    Main,
    Settings,
    ToFastForYou,
    Shop,
    SaveMe,
    Summary,
    TournamentInfo,
    SpecOff,
    TournamentResult
}
