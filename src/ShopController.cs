/*
 * Keeps a fixed catalogue of products, buys them through Billing, and applies each paid or
 * restored item in Grant, which either updates UserProfile or raises a static event. A shop screen
 * stages an item with SetPendingPurchase and then runs it with ProcessPendingPurchase, which
 * reports the result through OnSuccessfulPurchase or OnFailedPurchase. BuyUnlocker and
 * BuyGoldenFont buy directly and report nothing beyond what Grant raises. RestorePurchases grants
 * again the non-coin items that the store lists. The single instance is created on first use of
 * Instance, and the events are static, so every listener shares them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The in-app shop: its catalogue and purchases through the store's billing.
/// </summary>
public class ShopController
{
    public class ShopItemData
    {
        public string productId;
        public string shopDescription;
        public int rewardAmount;
        /// <summary>
        /// Grant acts only on these four values; any other string is logged and grants nothing.
        /// </summary>
        public string reward;   // "coin", "unlocker", "goldenfont" or "disablelives"

        public ShopItemData(string productId, string shopDescription, int rewardAmount, string reward)
        {
            this.productId = productId;
            this.shopDescription = shopDescription;
            this.rewardAmount = rewardAmount;
            this.reward = reward;
        }
    }

    public delegate void SuccessfulPurchaseHandler();
    public static event SuccessfulPurchaseHandler OnSuccessfulPurchase;

    public delegate void FailedPurchaseHandler();
    public static event FailedPurchaseHandler OnFailedPurchase;

    public delegate void UnlockerBoughtHandler();
    public static event UnlockerBoughtHandler OnUnlockerBought;

    public delegate void DisableLivesBoughtHandler();
    public static event DisableLivesBoughtHandler OnDisableLivesBought;

    private static ShopController instance;

    public static ShopController Instance
    {
        get
        {
            if (instance == null)
                instance = new ShopController();
            return instance;
        }
    }

    // Coin packs from the cheapest up.
    private readonly List<ShopItemData> items = new List<ShopItemData>
    {
        new ShopItemData("coins_500", "a pouch of coins", 500, "coin"),
        new ShopItemData("coins_1500", "a bag of coins", 1500, "coin"),
        new ShopItemData("coins_5000", "a chest of coins", 5000, "coin"),
        new ShopItemData("unlocker", "the speed unlocker", 1, "unlocker"),
        new ShopItemData("goldenfont", "the golden font", 1, "goldenfont"),
        new ShopItemData("disablelives", "unlimited ships", 1, "disablelives"),
    };

    private ShopItemData pendingPurchase;

    public bool ShopAvailable
    {
        get { return Billing.Available; }
    }

    /// <summary>
    /// The cheapest item of that reward giving at least amount, else the largest one.
    /// </summary>
    public ShopItemData FindShopItemWithReward(string reward, int amount)
    {
        // The first item of that reward whose amount suffices is returned, so it is the cheapest
        // only while the list keeps each reward's items in rising order. For "coin" and 1200,
        // coins_500 falls short and is kept as largest, then coins_1500 is returned. For 8000 none
        // suffice, so coins_5000 is returned. A reward that is not in the list gives null.
        ShopItemData largest = null;
        foreach (ShopItemData item in items)
        {
            if (item.reward != reward)
                continue;
            if (item.rewardAmount >= amount)
                return item;
            largest = item;
        }
        return largest;
    }

    public void SetPendingPurchase(ShopItemData item)
    {
        pendingPurchase = item;
    }

    public void CancelPendingPurchase()
    {
        pendingPurchase = null;
    }

    public void ProcessPendingPurchase()
    {
        ShopItemData item = pendingPurchase;
        // The pending item is cleared before billing starts, so a second call made before the
        // store answers finds nothing and reports failure rather than buying twice.
        pendingPurchase = null;
        if (item == null)
        {
            if (OnFailedPurchase != null)
                OnFailedPurchase();
            return;
        }
        // The callback uses the local item, so staging another item in the meantime does not
        // change what gets granted.
        Billing.Buy(item.productId, delegate(bool paid)
        {
            if (paid)
            {
                // The item is granted before the success event, so listeners already see the new
                // coins or flags.
                Grant(item);
                if (OnSuccessfulPurchase != null)
                    OnSuccessfulPurchase();
            }
            else if (OnFailedPurchase != null)
            {
                OnFailedPurchase();
            }
        });
    }

    public void BuyUnlocker()
    {
        Buy("unlocker");
    }

    public void BuyGoldenFont()
    {
        Buy("goldenfont");
    }

    /// <summary>
    /// Grants again what the store says was bought; coin packs are spent and not restored.
    /// </summary>
    public void RestorePurchases()
    {
        Billing.Restore(delegate(string[] productIds)
        {
            foreach (ShopItemData item in items)
            {
                // Coin packs are skipped because they were spent. Each other item whose product id
                // the store lists is granted again, which also raises its event again.
                if (item.reward != "coin" && System.Array.IndexOf(productIds, item.productId) >= 0)
                    Grant(item);
            }
        });
    }

    private void Buy(string reward)
    {
        // With amount 1 this is simply the first catalogue item of that reward.
        ShopItemData item = FindShopItemWithReward(reward, 1);
        Billing.Buy(item.productId, delegate(bool paid)
        {
            if (paid)
                Grant(item);
        });
    }

    private void Grant(ShopItemData item)
    {
        Debug.Log("ShopController: granting " + item.shopDescription);
        switch (item.reward)
        {
            case "coin":
                UserProfile.AddCoins(item.rewardAmount);
                break;
            case "unlocker":
                // The unlocker is not stored in UserProfile here; it takes effect only through
                // listeners of OnUnlockerBought.
                if (OnUnlockerBought != null)
                    OnUnlockerBought();
                break;
            case "goldenfont":
                UserProfile.SetGoldenFontBought();
                break;
            case "disablelives":
                UserProfile.SetLivesDisabled();
                if (OnDisableLivesBought != null)
                    OnDisableLivesBought();
                break;
        }
    }
}
