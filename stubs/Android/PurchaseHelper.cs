// Stand-in for the Java billing helper com.game.billing.PurchaseHelper (called through AndroidJavaClass). It answers
// unpaid: a purchase is recorded and never completes by itself. Only a test may finish one, with FinishPurchase.
using System.Collections.Generic;
using com.unity3d.player;

namespace com.game.billing
{
    public static class PurchaseHelper
    {
        // The purchase keys asked for ("<n>-<itemID>"), in order.
        public static readonly List<string> Requests = new List<string>();

        public static void initPurchase() { }

        public static void purchaseItem(string itemId, string purchaseKey)
        {
            Requests.Add(purchaseKey);
        }

        // For tests only: the store reports the purchase paid, as the Java side would.
        public static void FinishPurchase(string purchaseKey)
        {
            UnityPlayer.UnitySendMessage(UnityPlayer.PurchaseToolObject, "OnPurchaseFinished", purchaseKey);
        }
    }
}
