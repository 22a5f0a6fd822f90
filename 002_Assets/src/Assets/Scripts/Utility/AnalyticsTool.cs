/*
 * Forwards game events to the Umeng analytics SDK. Custom events go through Analytics, and level,
 * item, payment and reward tracking go through GA. Init starts the SDK with the appKey and
 * channelID fields and sets logging. The other methods only pass their arguments on.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsTool : MonoBehaviour
{
    public bool isLogEnabled;
    public string appKey;
    public string channelID;

    public void Init()
    {
        Umeng.Analytics.StartWithAppKeyAndChannelId(appKey, channelID);
        Umeng.Analytics.SetLogEnabled(isLogEnabled);
    }

    public void ToggleEvent(string eventID)
    {
        Umeng.Analytics.Event(eventID);
    }

    public void ToggleEvent(string eventID, Dictionary<string, string> attributes)
    {
        Umeng.Analytics.Event(eventID, attributes);
    }

    public void ToggleEvent(string eventID, string label)
    {
        Umeng.Analytics.Event(eventID, label);
    }

    public void ToggleEvent(string eventID, int value)
    {
        // The null is cast so that the compiler picks the Event overload that takes attributes and
        // a value.
        Umeng.Analytics.Event(eventID, (Dictionary<string, string>)null, value);
    }

    public void ToggleEvent(string eventID, int value, Dictionary<string, string> attributes)
    {
        Umeng.Analytics.Event(eventID, attributes, value);
    }

    public void BeginGame()
    {
        // The same level name is used for every game, so all runs report as one level.
        Umeng.GA.StartLevel("1");
    }

    public void EndGame()
    {
        Umeng.GA.FinishLevel("1");
    }

    public void BuyItem(string itemID, int amount = 1, double price = 0)
    {
        // The defaults record one item at a price of 0.
        Umeng.GA.Buy(itemID, amount, price);
    }

    public void UseItem(string itemID, int amount = 1, double price = 0)
    {
        Umeng.GA.Use(itemID, amount, price);
    }

    // 应用内付费
    public void Purchase(double cost, double buy)
    {
        Umeng.GA.Pay(cost, Umeng.GA.PaySource.Source20, buy);
    }

    public void TaskRewardCoin(int coin)
    {
        // Task, daily and mail rewards differ only in the bonus source passed: Source4, Source5
        // and Source2. Item bonuses send a price of 0.
        Umeng.GA.Bonus(coin, Umeng.GA.BonusSource.Source4);
    }

    public void TaskRewardItem(string itemKey, int amount)
    {
        Umeng.GA.Bonus(itemKey, amount, 0, Umeng.GA.BonusSource.Source4);
    }

    public void DailyRewardCoin(int coin)
    {
        Umeng.GA.Bonus(coin, Umeng.GA.BonusSource.Source5);
    }

    public void DailyRewardItem(string itemKey, int amount)
    {
        Umeng.GA.Bonus(itemKey, amount, 0, Umeng.GA.BonusSource.Source5);
    }

    public void MailRewardCoin(int coin)
    {
        Umeng.GA.Bonus(coin, Umeng.GA.BonusSource.Source2);
    }

    public void MailRewardItem(string itemKey, int amount)
    {
        Umeng.GA.Bonus(itemKey, amount, 0, Umeng.GA.BonusSource.Source2);
    }
}
