/*
 * Starts in-app purchases through an Android Java helper and maps each completion back to its
 * callback. PurchaseItem stores the callback under a key made of a running number and the item id,
 * such as "3-gem" for the third purchase. OnPurchaseFinished looks that key up and runs the
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class PurchaseTool : MonoBehaviour
{
    Dictionary<string, System.Action> purchaseDict = new Dictionary<string, System.Action>();

    static int autoID = 0;

    public void Init()
    {
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.game.billing.PurchaseHelper"))
        {
            ajc.CallStatic("initPurchase");
        }
    }

    public void PurchaseItem(string itemID, System.Action callback)
    {
        autoID++;

        string purchaseKey = string.Format("{0}-{1}", autoID, itemID);

        purchaseDict[purchaseKey] = callback;

        using (AndroidJavaClass ajc = new AndroidJavaClass("com.game.billing.PurchaseHelper"))
        {
            ajc.CallStatic("purchaseItem", itemID, purchaseKey);
        }
    }

    void OnPurchaseFinished(string purchaseKey)
    {
        // Empty or unknown keys run nothing.
        if (string.IsNullOrEmpty(purchaseKey))
        {
            return;
        }

        System.Action action = null;

        purchaseDict.TryGetValue(purchaseKey, out action);

        if (action != null)
        {
            action();
        }
    }
}
