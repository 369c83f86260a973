// Stand-in for the OpenIAB in-app billing wrapper (OpenIABManager): there is no store here, so every purchase answers
// unpaid and a restore fails, by the messages the game's shop objects receive.
using UnityEngine;

public class OpenIABManager
{
    static OpenIABManager s_instance;
    static OpenIABManager() { Engine.Resetting += () => s_instance = null; }
    public static OpenIABManager instance => s_instance ??= new OpenIABManager();

    /// <summary>Sends the object named target failPurchase_ + the product's name (zcoins1000 -> 1000zcoins, adfree, special1, ...).</summary>
    public void purchase(string sku, string target)
    {
        Debug.Log("OpenIAB purchase " + sku + ": billing not available");
        var go = GameObject.Find(target);
        if (go != null) go.SendMessage("failPurchase_" + ProductName(sku), "Billing not available", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Nothing to restore: the menu gets OnRestoreCompleteFail.</summary>
    public void restoreTransactions()
    {
        Debug.Log("OpenIAB restoreTransactions: billing not available");
        var go = GameObject.Find("menu");
        if (go != null) go.SendMessage("OnRestoreCompleteFail", SendMessageOptions.DontRequireReceiver);
    }

    // the coin packs are named amount first in the callbacks
    static string ProductName(string sku) => sku.StartsWith("zcoins") ? sku.Substring("zcoins".Length) + "zcoins" : sku;
}
