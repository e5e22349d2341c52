/// <summary>
/// Names three kinds of special offer as distinct values.
/// </summary>
public enum SpecialOfferType
{
    EAdFree,
    ECoinsPromo,
    ERemoveShips
}
