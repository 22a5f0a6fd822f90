// Stand-in for the game's Java class com.dh.hero.UnityBridge (called through AndroidJavaClass): the events URL,
// video ads that are always ready and report a finished view, and an offer wall that shows nothing.
using System;
using System.IO;
using com.unity3d.player;

namespace com.dh.hero
{
    public static class UnityBridge
    {
        // GAME_EVENTS_URL, else a file: URL of stubs/server/events.json, looked for above the program's folder and
        // above the current directory.
        public static string getConfigUrl()
        {
            string url = Environment.GetEnvironmentVariable("GAME_EVENTS_URL");
            if (!string.IsNullOrEmpty(url)) return url;
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string file = Path.Combine(dir.FullName, "stubs", "server", "events.json");
                    if (File.Exists(file)) return new Uri(file).AbsoluteUri;
                }
            }
            return string.Empty;
        }

        public static bool isVideoAdReady() { return true; }

        public static void preload() { }

        // The video "plays" to its end at once.
        public static void playVideo()
        {
            UnityPlayer.UnitySendMessage(UnityPlayer.ADToolObject, "OnVideoADFinished", string.Empty);
        }

        public static void showOfferWall() { }
    }
}
