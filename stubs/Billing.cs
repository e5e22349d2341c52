// Stands in for the store's in-app billing: it answers unpaid unless a test itself approves product ids.
using System;
using System.Collections.Generic;

public static class Billing
{
    static readonly HashSet<string> approved = new HashSet<string>();

    public static bool Available { get; set; } = true;
    // Every product id asked for, in order.
    public static List<string> Requests { get; } = new List<string>();

    public static void Buy(string productId, Action<bool> done)
    {
        Requests.Add(productId);
        bool paid = approved.Contains(productId);
        UnityEngine.Debug.Log("Billing: buy " + productId + (paid ? " approved" : " failed (unpaid)"));
        done(paid);
    }

    // Gives back the approved products (the account's purchases), none unless a test approved some.
    public static void Restore(Action<string[]> done)
    {
        string[] owned = new string[approved.Count];
        approved.CopyTo(owned);
        UnityEngine.Debug.Log("Billing: restore gives " + owned.Length + " product(s)");
        done(owned);
    }

    // For a test's own use only: these products are paid for from now on.
    public static void ApproveForTest(params string[] productIds)
    {
        approved.UnionWith(productIds);
    }

    public static void Reset()
    {
        approved.Clear();
        Requests.Clear();
        Available = true;
    }
}
