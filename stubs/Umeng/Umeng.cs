// Stand-in for the Umeng analytics SDK (Umeng.Analytics and Umeng.GA) as AnalyticsTool calls it: calls are accepted
// and nothing is recorded or sent.
using System.Collections.Generic;

namespace Umeng
{
    /// <summary>
    /// Each method here has an empty body, so calls are accepted and, unlike the real analytics
    /// SDK, nothing is started, logged, recorded or sent.
    /// </summary>
    public class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { }
        public static void SetLogEnabled(bool value) { }
        public static void Event(string eventId) { }
        public static void Event(string eventId, string label) { }
        public static void Event(string eventId, Dictionary<string, string> attributes) { }
        public static void Event(string eventId, Dictionary<string, string> attributes, int value) { }
    }

    public class GA : Analytics
    {
        public enum PaySource { Source20 = 20 }
        public enum BonusSource { Source2 = 2, Source4 = 4, Source5 = 5 }

        public static void StartLevel(string level) { }
        public static void FinishLevel(string level) { }
        public static void Buy(string item, int amount, double price) { }
        public static void Use(string item, int amount, double price) { }
        public static void Pay(double cash, PaySource source, double coin) { }
        public static void Bonus(double coin, BonusSource source) { }
        public static void Bonus(string item, int amount, double price, BonusSource source) { }
    }
}
