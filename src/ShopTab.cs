/// <summary>
/// Selects one of three shop tabs: coins, ship or shop.
/// </summary>
public enum ShopTab
{
    Coins,
    Ship,
    Shop
}
