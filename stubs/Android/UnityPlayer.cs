// Stand-in for the Android player's com.unity3d.player.UnityPlayer.UnitySendMessage, through which the Java side
// answers the game, and the names of the GameObjects it answers (the host names the ADTool and PurchaseTool objects so).
using UnityEngine;

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public const string ADToolObject = "ADTool";
        public const string PurchaseToolObject = "PurchaseTool";

        public static void UnitySendMessage(string objectName, string method, string arg)
        {
            GameObject target = GameObject.Find(objectName);
            // Delivered at once; Android's player queues UnitySendMessage for the main thread.
            if (target != null) target.SendMessage(method, arg);
        }
    }
}
