/*
 * These tests drive the running game through TestGame. It starts the game, in the hall or at the
 * cover, and runs text commands: clicks on a panel's method, a number of frames, and show, which
 * returns the active panels and their labels. StartInHall takes text starting with a comma that
 * adds fields to the player's save. Server data come in through the events save file, Facebook
 * through a JSON file named by GAME_FB_FILE, and store purchases through PurchaseHelper, whose
 * requests stay unpaid until FinishPurchase. Assertions read both the live GameData.playerData and
 * a fresh PlayerData.LoadFromLocal(), so they check that each change was also saved.
 */
using System;
using System.IO;
using System.Linq;
using com.game.billing;
using UnityEngine;
using Xunit;

// Hall jobs, part 2: tasks, mail, the start-up ad, rank and Facebook, the rate box, the gift packs; then the rules
// under them (task chaining and target counting, event task intervals, mail collection, rank order, the hall's
// gift and rate timings).
public class HallServicesTests : IDisposable
{
    // (the player's posted score is kept in a static of the game's FacebookTool)
    public void Dispose()
    {
        // xUnit disposes the test class after each test, so clearing here keeps one test's
        // Facebook store and posted score out of the next test.
        Environment.SetEnvironmentVariable("GAME_FB_FILE", null);
        FacebookTool.selfScore = 0;
    }

    // The Facebook stand-in's store for the next start (GAME_FB_FILE); the local player is 10001.
    static string FacebookStore(bool loggedIn, string scores = "", string requests = "")
    {
        // Each call writes into a new temporary folder and sets the variable read at start-up, so
        // it must come before TestGame.Start or StartInHall.
        string file = Path.Combine(Directory.CreateTempSubdirectory("fb").FullName, "facebook.json");
        // bool.ToString() gives True or False, so it is lowercased to form a JSON literal. The
        // scores and requests arguments must already be comma-separated JSON objects.
        File.WriteAllText(file, "{\"logged_in\":" + loggedIn.ToString().ToLower() + ",\"scores\":[" + scores + "],\"apprequests\":[" + requests + "]}");
        Environment.SetEnvironmentVariable("GAME_FB_FILE", file);
        return file;
    }

    static string Score(string id, string name, int score)
    {
        // Each score entry gives the user's id and name and the posted score, for example
        // {"user":{"id":"20001","name":"Alice"},"score":12000}.
        return "{\"user\":{\"id\":\"" + id + "\",\"name\":\"" + name + "\"},\"score\":" + score + "}";
    }

    static T Panel<T>() where T : GameUI
    {
        return UIController.Instance.GetUIScript<T>();
    }

    static PlayerData Me { get { return GameData.playerData; } }

    // The server's events as the game would have fetched them (its task and mail lists follow).
    static void ServerEvents(string tasks, string events)
    {
        // This writes the events save with its task_event and event2 arrays and then reloads it,
        // so no server is needed. Passing an empty string gives an empty array.
        GameUtils.SaveUserData("events", "{\"task_event\":[" + tasks + "],\"event2\":[" + events + "]}");
        GameData.eventData.LoadDataFromLocal();
    }

    // A round from the hall: a jump, then the fall, the end and back to the hall.
    static void PlayRound()
    {
        TestGame.Do("click HallUI OnStartGameClick", "frames 60", "hold 100");
        // The loop polls every 30 frames, at most 200 times, until the revive panel is up. If it
        // never appears, the loop simply ends and the clicks below still run.
        for (int i = 0; i < 200 && !Panel<RevivePanel>().gameObject.activeInHierarchy; i++)
        {
            Commands.Frames(30);
        }
        TestGame.Do("click RevivePanel OnEndGame", "click ResultUI OnOKClick");
    }

    // A round left at once from the pause panel.
    static readonly string[] ReturnFromARound = { "click HallUI OnStartGameClick", "frames 60", "click RuntimeUI PauseGame", "click PausePanel OnReturnClick" };

    [Fact]
    public void TasksMoveWithARoundAndACollectedTaskPaysAndIsFollowedByTheNextOfItsGroup()
    {
        TestGame.StartInHall();
        PlayRound();
        string tasks = TestGame.Do("click HallUI OpenPanel TaskPanel", "click HallUI OpenPanel TaskPanel", "show"); // (twice: stays open)
        // After one round the first task reads 1/1.
        Assert.Contains("cell_000/descriptionLabel: Play a game", tasks);
        Assert.Contains("cell_000/progressLabel: 1/1", tasks);
        Assert.Contains("descriptionLabel: Play 3 games", tasks);
        // A task two lines below "Log in on 3 days" shows a countdown in the GetTimeSpanDesc
        // format, such as 2d 03:04:05.
        Assert.Matches(@"descriptionLabel: Log in on 3 days\n.*\n.*\n  \S*timerLabel: \d+d \d\d:\d\d:\d\d", tasks);
        int coins = Me.coinCount;

        string after = TestGame.Do("click TaskCell OnCollectClick TaskCell", "show");

        // After collecting, the reward box opens over the task panel, which stays open. Task 1001
        // is replaced by the next task of its group, which carries the one round already played as
        // 1/10.
        Assert.Contains("[HallUI]", after);
        Assert.Contains("[TaskPanel]", after);
        Assert.Contains("[GiftGetBox]", after);
        Assert.Contains("descriptionLabel: Play 10 games", after);
        Assert.Contains("progressLabel: 1/10", after);
        Assert.DoesNotContain("Play a game", after);
        // The collected task pays 50 coins, and its collected flag is in the saved data, not only
        // in memory.
        Assert.Equal(coins + 50, Me.coinCount);
        Assert.True(PlayerData.LoadFromLocal().GetTask(1001).isCollected);
    }

    [Fact]
    public void ANewDayBringsBackTheDailyTasksButNotTheNormalOnes()
    {
        // The save says the player last logged in yesterday, with daily task 2001 and normal task
        // 1001 both collected.
        int yesterday = GameUtils.GetDateStamp(DateTime.Now.AddDays(-1));
        TestGame.StartInHall(",\"lastLoginStamp\":" + yesterday + ",\"tasks\":[{\"id\":2001,\"isCollected\":true,\"isDailyTask\":true},{\"id\":1001,\"isCollected\":true}]");

        // On start the daily task comes back and its saved collected flag is reset. The collected
        // normal task does not return, and 1002 follows it.
        Assert.Contains(GameMain.task.dailyTask, t => t.id == 2001);
        Assert.Contains(GameMain.task.normalTask, t => t.id == 1002);
        Assert.False(PlayerData.LoadFromLocal().GetTask(2001).isCollected);
    }

    [Fact]
    public void CollectingCarriesTheProgressToTheNextTaskAndTheLastOfAGroupEndsIt()
    {
        // Task 1001 is saved as finished with 12 done. Task 1051 is finished and, as the null
        // below shows, has no follower.
        TestGame.StartInHall(",\"tasks\":[{\"id\":1001,\"isFinished\":true,\"taskDone\":12},{\"id\":1051,\"isFinished\":true,\"taskDone\":1}]");
        GameTask task = GameMain.task;

        // Collecting 1001 gives 1002 already finished, because the carried 12 meets its target.
        // Collecting 1002 gives 1003 with the same 12 but not finished. So 1002's target is at
        // most 12 and 1003's is above 12.
        GameTask.Data second = task.CollectTask(task.normalTask.Find(t => t.id == 1001));
        Assert.Equal(1002, second.id);
        Assert.True(second.isFinished);
        GameTask.Data third = task.CollectTask(second);
        Assert.Equal(1003, third.id);
        Assert.Equal(12, third.taskDone);
        Assert.False(third.isFinished);

        // Collecting the last task of a group returns null, drops it from the list, and saves it
        // as collected.
        Assert.Null(task.CollectTask(task.normalTask.Find(t => t.id == 1051)));
        Assert.DoesNotContain(task.normalTask, t => t.id == 1051);
        Assert.True(PlayerData.LoadFromLocal().GetTask(1051).isCollected);
    }

    [Fact]
    public void TaskTargetsCountOnlyOnTheirOwnEventsAndEachAsItsKind()
    {
        // Task 1011 starts at 3000 done.
        TestGame.StartInHall(",\"tasks\":[{\"id\":1011,\"taskDone\":3000}]");
        EventManager events = GameController.Instance.gameEvent;
        Func<int, GameTask.Data> task = id => GameMain.task.normalTask.Concat(GameMain.task.dailyTask).First(t => t.id == id);
        // The round's runtime data are cleared and five coins are picked up. Role "2" is set to
        // level 6, 600 diamonds are recorded as bought, and Facebook is marked connected. These
        // conditions are already met before any event fires.
        GameData.runtimeData.Clear();
        for (int i = 0; i < 5; i++)
        {
            GameData.runtimeData.AddCoin();
        }
        Me.roles["2"] = 6;
        Me.diamondBuyTotal = 600;
        Me.isFBConnected = true;

        // Two GameEnd events count two rounds for 1001. Tasks 1021 and 2011 add the round's 5
        // coins each time, giving 5 × 2 = 10. Task 1011 stays at 3000 because GameEnd does not
        // move it.
        events.ToggleEvent("GameEnd");
        events.ToggleEvent("GameEnd");
        Assert.Equal(2, task(1001).taskDone);
        Assert.Equal(3000, task(1011).taskDone);
        Assert.Equal(10, task(1021).taskDone);
        Assert.Equal(10, task(2011).taskDone);
        // The role, purchase and Facebook tasks stay unfinished on GameEnd, even though their
        // conditions hold. Each task checks only on its own event, as the three events below show.
        Assert.False(task(1131).isFinished || task(1051).isFinished || task(1161).isFinished);

        events.ToggleEvent("RoleAndPetStatusChanged");
        Assert.True(task(1131).isFinished && task(1141).isFinished);
        events.ToggleEvent("PurchaseInShop");
        Assert.True(task(1051).isFinished && task(1151).isFinished);
        events.ToggleEvent("FBStatusChanged");
        Assert.True(task(1161).isFinished);
    }

    [Fact]
    public void EventTasksShowOnlyInTheirTimeWhetherGivenByEpochsOrByWeekdays()
    {
        TestGame.StartInHall();
        // now is in Unix seconds, as the t- intervals expect. today runs 0 to 6 with Sunday as 0.
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        int today = (int)DateTime.Now.DayOfWeek;
        // time_interval is either t-begin-end in epoch seconds or w-from-to in weekdays.
        Func<int, string, string> task = (id, time) => "{\"id\":" + id + ",\"time_interval\":\"" + time + "\",\"target_id\":1,\"target_count\":2,\"reward\":\"2:10\"}";

        // Task 1 spans now by a minute either way, and task 2 ended a minute ago. Task 3 runs from
        // yesterday to tomorrow. Task 4 runs from two to three days ahead. Task 5 runs from two
        // days ago to yesterday. For a Wednesday (3) that gives w-2-4, w-5-6 and w-1-2. On
        // Saturday (6) task 3 is w-5-0, so weekday ranges must wrap around the week's end.
        ServerEvents(string.Join(",", task(1, "t-" + (now - 60) + "-" + (now + 60)), task(2, "t-" + (now - 120) + "-" + (now - 60)),
            task(3, "w-" + (today + 6) % 7 + "-" + (today + 1) % 7), task(4, "w-" + (today + 2) % 7 + "-" + (today + 3) % 7),
            task(5, "w-" + (today + 5) % 7 + "-" + (today + 6) % 7)), "");

        // Only the tasks whose time includes now remain, and they keep their order.
        Assert.Equal(new[] { 1, 3 }, GameMain.task.eventTask.Select(t => t.id));
    }

    [Fact]
    public void MailTurnsServerEventsAndFacebookLivesIntoMailCollectedOnce()
    {
        // The player is logged in with no scores and has one pending life request from 20001
        // (Alice) to the local player.
        string store = FacebookStore(true, "", "{\"id\":\"r1\",\"from\":{\"id\":\"20001\",\"name\":\"Alice\"},\"to\":\"10001\","
            + "\"created_time\":\"2024-01-02T03:04:05Z\",\"object\":{\"id\":\"life\"}}");
        TestGame.StartInHall();
        Assert.Equal(6, GameMain.mail.newMailCount);
        Assert.True(Panel<HallUI>().newMail.gameObject.activeSelf);
        string mail = TestGame.Do("click HallUI OpenPanel MailPanel", "show");
        Assert.Contains("titleLabel: Welcome gift: 50 diamonds", mail);
        Assert.Contains("titleLabel: Daily gift: 200 coins", mail);
        Assert.Contains("titleLabel: Storm is 50% off", mail);
        Assert.Contains("titleLabel: Alice sent you a life!", mail);
        int diamonds = Me.diamondCount, lives = Me.lifeCount;

        // The first mail, the welcome gift, opens the reward box when collected.
        Assert.Contains("[GiftGetBox]", TestGame.Do("click MailCell#0 OnCollectClick", "show"));
        // The fifth cell is Alice's life. Collecting it adds one life and removes request r1 from
        // the Facebook store.
        TestGame.Do("frames 200", "click MailCell#4 OnCollectClick");

        Assert.Equal(diamonds + 50, Me.diamondCount);
        Assert.Equal(lives + 1, Me.lifeCount);
        // Two of the six mails are collected, leaving four new.
        Assert.Equal(4, GameMain.mail.newMailCount);
        Assert.DoesNotContain("\"r1\"", File.ReadAllText(store));
        // Even the one-time gift 101 is recorded by the date stamp of the day it was collected,
        // stored as a string.
        Assert.Equal(GameUtils.GetTodayDateStamp().ToString(), PlayerData.LoadFromLocal().collectedReward["101"]);
    }

    [Fact]
    public void MailRedirectsOpenTheRoleAndPetPanelsAndItsPurchaseStaysUnpaidUntilTheStoreFinishesIt()
    {
        TestGame.StartInHall();
        // With no Facebook mail, the third cell is the sale of the role Storm and opens the role
        // panel on it. The fourth opens the pet panel.
        string role = TestGame.Do("click HallUI OpenPanel MailPanel", "click MailCell#2 OnCollectClick", "show");
        Assert.Contains("[RolePanel]", role);
        Assert.Contains("nameLable: Storm", role);
        Assert.Contains("[PetPanel]", TestGame.Do("click HallUI OpenPanel MailPanel", "click MailCell#3 OnCollectClick", "show"));
        int diamonds = Me.diamondCount;

        // The fifth cell starts a store purchase whose request ends in -gem8. Nothing is granted
        // until the store finishes it.
        TestGame.Do("click HallUI OpenPanel MailPanel", "click MailCell#4 OnCollectClick");
        string purchase = PurchaseHelper.Requests.Last();
        Assert.EndsWith("-gem8", purchase);
        Assert.Equal(diamonds, Me.diamondCount);
        Assert.Equal(0, Me.GetPropCount(11));

        PurchaseHelper.FinishPurchase(purchase);
        // The finished purchase pays 300 diamonds and 2 of prop 11, and mail 106 leaves the list.
        Assert.Equal(diamonds + 300, Me.diamondCount);
        Assert.Equal(2, Me.GetPropCount(11));
        Assert.DoesNotContain(GameMain.mail.EventList, e => e.id == 106);
    }

    [Fact]
    public void MailRules_OneTimeRewardsOnceDailyRewardsOnceADayNoSaleOfAnOwnedRoleNothingOutOfTime()
    {
        TestGame.StartInHall();
        // Each call rebuilds the mail list from the current player data and returns its ids in
        // order.
        Func<int[]> mail = () => { GameMain.mail.RefreshMailData(); return GameMain.mail.EventList.Select(e => e.id).ToArray(); };
        string yesterday = GameUtils.GetDateStamp(DateTime.Now.AddDays(-1)).ToString();
        Me.collectedReward["101"] = yesterday;
        Me.collectedReward["102"] = yesterday;
        // One-time 101, already collected, stays gone. Daily 102, collected yesterday, comes back.
        Assert.Equal(new[] { 102, 103, 104, 105, 106 }, mail());
        Me.collectedReward["102"] = GameUtils.GetTodayDateStamp().ToString();
        GameMain.role.UnlockRole(3);
        // 102, now collected today, is gone, and unlocking role 3 removes 104.
        Assert.Equal(new[] { 103, 105, 106 }, mail());

        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // Two type 11 server events: 7 is open now and 8 begins in a minute.
        ServerEvents("", "{\"id\":7,\"type\":11,\"begin_time\":" + (now - 60) + ",\"end_time\":" + (now + 60) + ",\"data\":[]},"
            + "{\"id\":8,\"type\":11,\"begin_time\":" + (now + 60) + ",\"end_time\":" + (now + 120) + ",\"data\":[]}");
        // Once the server events are loaded the list holds only event 7. Event 8 has not begun,
        // and 101 to 106 no longer appear.
        Assert.Equal(new[] { 7 }, GameMain.mail.EventList.Select(e => e.id));
    }

    [Fact]
    public void OnTheFirstHallEntryTheStartUpAdsShowInTurnAndAClickRedirects()
    {
        // This is a full save rather than a fragment: the player is past the beginner stage and
        // lives were last recovered now. The game starts at the cover, not in the hall.
        TestGame.Start("{\"isGreenHand\":false,\"lifeRecoverStamp\":" + DateTime.UtcNow.Ticks + "}");
        string image = "ad_shop_sale.png";
        // Each ad gives type 1, a redirect of type 2, and an image file with its md5 tag.
        Func<int, string, string> ad = (id, img) => "{\"id\":" + id + ",\"type\":1,\"data\":[{\"id\":2}],\"redirect\":{\"type\":2},"
            + "\"ad_info\":{\"img\":\"" + img + "\",\"img_md5\":\"ad" + id + "\"}}";
        // The second ad names an image that does not exist.
        ServerEvents("", string.Join(",", ad(1, image), ad(2, "no_such_image.png"), ad(3, image)));
        // Entering the hall from the cover and closing the daily reward is the first hall entry,
        // which brings up the start-up ads.
        TestGame.Do("click CoverUI OnStartClick", "click DailyRewardPanel OnCloseClick");
        StartUpAD startUp = Panel<StartUpAD>();

        Assert.True(startUp.gameObject.activeInHierarchy);
        // The first ad's image has loaded, 480 pixels wide.
        Assert.Equal(480, startUp.image.mainTexture.width);
        TestGame.Do("click StartUpAD OnCloseClick");
        // Closing one ad keeps the panel up for another.
        Assert.True(startUp.gameObject.activeInHierarchy);
        // Clicking an ad follows its redirect to the shop, closes the ad panel, and shows the
        // diamond item.
        string shop = TestGame.Do("click StartUpAD OnADClick", "show");
        Assert.DoesNotContain("[StartUpAD]", shop);
        Assert.Contains("[ShopPanel]", shop);
        Assert.Contains("descriptionLocalize: A handful of diamonds", shop);
    }

    [Fact]
    public void RankShowsTheBestScoreUntilConnectedThenTheFriendsWithThePlayerAndSendsLivesOnceADay()
    {
        // The player is not logged in, and two friends' scores wait in the store.
        string store = FacebookStore(false, Score("20001", "Alice", 12000) + "," + Score("20002", "Bob", 300));
        TestGame.StartInHall(",\"bestScore\":5000");
        string rank = TestGame.Do("click HallUI OpenPanel RankPanel", "show");
        // Before connecting, the panel shows only the local best with a thousands separator, and
        // the +40 connect reward.
        Assert.Contains("NoListPanel/bestScoreLabel: 5,000", rank);
        Assert.Contains("fbRewardCount: +40", rank);
        int diamonds = Me.diamondCount;

        // Connecting pays the 40 diamonds and saves the connection. The list then runs by score
        // with the player between Alice and Bob, and the local best of 5000 is posted to the
        // store.
        rank = TestGame.Do("click RankPanel ConnectFacebook", "frames 1900", "show");
        Assert.Equal(diamonds + 40, Me.diamondCount);
        Assert.True(PlayerData.LoadFromLocal().isFBConnected);
        Assert.DoesNotContain("bestScoreLabel", rank);
        Assert.Contains("cell_000/nameLabel: Alice\n  ListPanel/uiGrid/cell_000/scoreLabel: 12,000\n  ListPanel/uiGrid/cell_001/nameLabel: Player\n"
            + "  ListPanel/uiGrid/cell_001/scoreLabel: 5,000\n  ListPanel/uiGrid/cell_002/nameLabel: Bob", rank);
        Assert.Contains("\"score\": 5000", File.ReadAllText(store));

        // Sending a life to the third cell, Bob, writes a request to 20002 and disables only that
        // cell's button. Alice's button stays enabled.
        TestGame.Do("click RankCell#2 SendLife", "click RankPanel InviteFriends");
        Assert.Contains("\"to\": \"20002\"", File.ReadAllText(store));
        Assert.False(Panel<RankPanel>().GetComponentsInChildren<RankCell>()[2].sendLifeButton.isEnabled);
        Assert.True(Panel<RankPanel>().GetComponentsInChildren<RankCell>()[0].sendLifeButton.isEnabled);
        FBResult asked = null;
        GameMain.fb.AskForObjectFromFriends("life", new[] { "20001" }, result => asked = result);
        Assert.True(asked != null && string.IsNullOrEmpty(asked.Error));

        // After logging out and connecting again, the 40 diamonds are not paid a second time.
        GameMain.fb.Logout();
        TestGame.Do("click RankPanel ConnectFacebook");
        Assert.Equal(diamonds + 40, Me.diamondCount);
    }

    [Fact]
    public void RankRules_TheBetterOfTheLocalAndPostedBestScoresWinsAndTheListGoesByScore()
    {
        // The posted score of 7000 is below the local best of 8000.
        string store = FacebookStore(true, Score("10001", "Player", 7000) + "," + Score("20001", "Alice", 6000) + "," + Score("20002", "Bob", 9000));
        TestGame.StartInHall(",\"bestScore\":8000");
        Func<string> order = () => string.Join(",", GameMain.rank.RankDatas.Select(d => d.rank + d.name + d.score + (d.isMe ? "*" : "")));

        // On start the better local best replaces the posted score, and the player ranks between
        // Bob and Alice.
        Assert.Contains("\"score\": 8000", File.ReadAllText(store));
        Assert.Equal("1Bob9000,2Player8000*,3Alice6000", order());

        // Raising the posted score to 9500 and refreshing makes it the saved local best and puts
        // the player first.
        File.WriteAllText(store, File.ReadAllText(store).Replace("\"score\": 8000", "\"score\": 9500"));
        GameMain.rank.RefreshRankData();
        Assert.Equal(9500, PlayerData.LoadFromLocal().bestScore);
        Assert.Equal("1Player9500*,2Bob9000,3Alice6000", order());
    }

    [Fact]
    public void AfterEnoughRoundsReturningShowsTheRateBoxWhoseButtonOpensTheRateLinkAndPaysOnce()
    {
        // The player starts with 5 rounds played.
        TestGame.StartInHall(",\"playRoundCount\":5");
        // The first return of the session shows no rate box, and the second does.
        Assert.DoesNotContain("[RateBox]", TestGame.Do(ReturnFromARound.Append("show").ToArray()));
        Assert.Contains("[RateBox]", TestGame.Do(ReturnFromARound.Append("show").ToArray()));
        int diamonds = Me.diamondCount;

        // The rate button opens the game's rate link, pays 100 diamonds, shows the reward box and
        // saves isPlayerRated.
        Assert.Contains("[GiftGetBox]", TestGame.Do("click RateBox OnButtonClick", "show"));

        Assert.Equal(diamonds + 100, Me.diamondCount);
        Assert.Equal(GameData.gameConfig.rateLink, Application.openedURLs.Last());
        Assert.True(PlayerData.LoadFromLocal().isPlayerRated);
        // Once rated, the box stays away even with its last-shown time cleared.
        Me.rateBoxShowTimeStamp = 0;
        Assert.DoesNotContain("[RateBox]", TestGame.Do(ReturnFromARound.Append("show").ToArray()));
    }

    [Fact]
    public void RateBoxRules_NotBeforeTheRoundsNorWithinTheIntervalNorWhenTheServerSaysNo()
    {
        TestGame.StartInHall(",\"playRoundCount\":4");
        Func<bool> shown = () => TestGame.Do(ReturnFromARound.Append("show").ToArray()).Contains("[RateBox]");
        // With 4 rounds the box never shows.
        Assert.False(shown()); // the session's first return shows the offer wall
        Assert.False(shown());
        Me.playRoundCount = 5;
        // With 5 rounds, the server flag turned off hides the box.
        GameData.eventData.isRateAvilible = false;
        Assert.False(shown());
        GameData.eventData.isRateAvilible = true;
        // A box shown 7 hours ago stays away, while one shown 9 hours ago shows again, so the
        // interval lies between 7 and 9 hours.
        Me.rateBoxShowTimeStamp = DateTime.UtcNow.AddHours(-7).Ticks;
        Assert.False(shown());
        Me.rateBoxShowTimeStamp = DateTime.UtcNow.AddHours(-9).Ticks;
        Assert.True(shown());
    }

    [Fact]
    public void GiftPacksGoToTheBillingStandInAndStayUnpaidUntilTheStoreFinishesThePurchase()
    {
        TestGame.StartInHall();
        HallUI hall = Panel<HallUI>();
        Assert.True(hall.specialGiftPack.activeSelf);
        // The life gift timer reads 29:5x, just under half an hour on a fresh start.
        Assert.Contains("lifeGiftPackTimeLabel: 29:5", TestGame.Do("show"));
        int diamonds = Me.diamondCount, coins = Me.coinCount;

        // Each buy click only files a store request: -gem7 for the life pack and -gem6 for the
        // special pack.
        TestGame.Do("click UIController PushAndActivePanel LifeGiftPack False", "click LifeGiftPack OnBuyClick", "click LifeGiftPack OnCloseClick");
        Assert.EndsWith("-gem7", PurchaseHelper.Requests.Last());
        TestGame.Do("click UIController PushAndActivePanel SpecialGiftPack False", "click SpecialGiftPack OnBuyClick");
        string special = PurchaseHelper.Requests.Last();
        Assert.EndsWith("-gem6", special);
        // Neither pack nor endless lives is granted, and no diamonds are added, before the store
        // finishes.
        Assert.False(Me.isLifeGiftPackGet || Me.isSpecialGiftPackGet || Me.isInLifeInfinite);
        Assert.Equal(diamonds, Me.diamondCount);

        // Finishing the special pack pays 400 diamonds, 5000 coins and 3 of prop 11. It saves the
        // pack as got and hides both its hall button and its panel.
        PurchaseHelper.FinishPurchase(special);
        Assert.Equal(diamonds + 400, Me.diamondCount);
        Assert.Equal(coins + 5000, Me.coinCount);
        Assert.Equal(3, Me.GetPropCount(11));
        Assert.True(PlayerData.LoadFromLocal().isSpecialGiftPackGet);
        Assert.False(hall.specialGiftPack.activeSelf);
        Assert.False(Panel<SpecialGiftPack>().gameObject.activeSelf);
    }

    [Fact]
    public void TheLifeGiftButtonShowsForItsDurationOnceAnIntervalAndNeverAfterThePackOrEndlessLives()
    {
        TestGame.StartInHall();
        GameObject button = Panel<HallUI>().lifeGiftPack;
        // This sets the last time the life gift button was shown to the given hours ago, fires the
        // refresh event the hall listens to, and reports whether the button is up.
        Func<double, bool> shownAfter = hours =>
        {
            Me.lifeGiftPackShowTimeStamp = DateTime.UtcNow.AddHours(-hours).Ticks;
            UIController.Instance.ToggleEvent("RefreshMessageNotification");
            return button.activeSelf;
        };

        // At 0.4 hours the button is still within its showing time. At 1 hour it is hidden. At 25
        // hours a new interval has begun, so it shows again and its show time is reset to now,
        // within a minute.
        Assert.True(shownAfter(0.4));
        Assert.False(shownAfter(1));
        Assert.True(shownAfter(25));
        Assert.True(DateTime.UtcNow.Ticks - Me.lifeGiftPackShowTimeStamp < TimeSpan.TicksPerMinute);
        // With endless lives for good, the button stays hidden even after 25 hours, and the life
        // pack is marked as got.
        Me.isInfiniteLifeForever = true;
        Assert.False(shownAfter(25));
        Assert.True(Me.isLifeGiftPackGet);
    }
}
