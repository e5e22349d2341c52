/// <summary>
/// Pad buttons and keys that ButtonInputListener can bind an action to.
/// </summary>
public enum BtnType
{
    A,
    B,
    X,
    LB,
    RB,
    Start,
    Esc,
    Return
}
