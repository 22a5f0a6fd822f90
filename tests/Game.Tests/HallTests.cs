/*
 * Drives the hall through the host's scene with text commands and checks both what the screen
 * shows and what the player data holds. TestGame.Start or StartInHall loads a save built from JSON
 * fields. TestGame.Do runs commands such as "click Type Method", "click Type#index Method", "key
 * Escape", "frames N" and "show", and "show" returns a text dump of bracketed panel names and
 * label paths with their values, which the asserts search. Saved effects are read back with
 * PlayerData.LoadFromLocal, live ones through GameData.playerData, and Restart reloads the host on
 * the same save folder. PurchaseHelper.Requests and FeaturedHelperJNI.Opened are compared with
 * their counts before the action, so only their growth is asserted.
 */
using System;
using System.IO;
using System.Linq;
using com.game.billing;
using com.game.featured;
using UnityEngine;
using Xunit;

// The hall's jobs (roles, pets, props, shop, need-more boxes, lives, daily reward, settings, Escape) run through the
// host's scene with typed commands, then the rules they rest on. A player entering the hall through StartInHall has
// first collected day 1 of the daily reward: 100 coins.
public class HallTests
{
    /// <summary>
    /// Used to move tick-based stamps such as lifeRecoverStamp and lifeInfiniteTimeStamp by whole
    /// seconds.
    /// </summary>
    static readonly long Second = TimeSpan.TicksPerSecond;

    // A saved player who is not new, whose last recovered life was at now - recoveredAgo seconds, with these fields.
    static string Player(string fields, int recoveredAgo = 0) =>
        "{\"isGreenHand\":false,\"lifeRecoverStamp\":" + (DateTime.UtcNow.Ticks - recoveredAgo * Second) + fields + "}";

    // The host closes and starts again on the same save folder; then the cover's start button.
    static void Restart()
    {
        // Scenes.Setup gets the same persistentDataPath back, so the restarted host reads the save
        // the last run wrote; every assert made after a Restart depends on that.
        Application.Quit();
        PlayerLoop.Reset();
        Scenes.Setup(Application.persistentDataPath);
        Scenes.Load();
        Commands.Frames(120);
        TestGame.Do("click CoverUI OnStartClick");
    }

    /// <summary>
    /// GetComponentsInChildren without includeInactive skips inactive objects, so only shown
    /// components come back, in root order and then hierarchy order.
    /// </summary>
    static T[] Active<T>() where T : Component => Scenes.roots.SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();

    /// <summary>
    /// Asserts only check the start of this name, such as "Batman_hall".
    /// </summary>
    static string HallRole => HallController.Instance.role.name;

    [Fact]
    public void RolePanelBrowsesBuysUpgradesAndSelectsARoleTheHallStillShowsAfterARestart()
    {
        // With roles null the save owns no roles; adding the 100 day-one coins, the player holds
        // 5,500.
        TestGame.StartInHall(",\"coinCount\":5400,\"roles\":null");

        // Two NextRole steps from the opening role reach a role locked at 7,500 with 50% off; one
        // PreviousRole from there is Batman.
        string storm = TestGame.Do("click HallUI OpenRoleSelector", "click RolePanel NextRole", "click RolePanel NextRole", "show");
        Assert.Contains("lockedPart/lockedCostValue: 7,500", storm);
        Assert.Contains("onSaleBigLabel: 50%", storm);

        string batman = TestGame.Do("click RolePanel PreviousRole", "show");
        Assert.StartsWith("Batman_hall", HallRole);
        Assert.Contains("levelLabel: Max Lv: 30", batman);
        Assert.Contains("lockedPart/lockedCostValue: 5,000", batman);
        // A locked role shows its buy price and no upgrade price.
        Assert.DoesNotContain("upgradeCostLabel", batman);

        // Coins trace as 5,500 - 5,000 to buy - 300 to upgrade to Lv.2 = 200; the next upgrade
        // then shows 600.
        string bought = TestGame.Do("click RolePanel BuyRole", "click RolePanel UpgradeRole", "click RolePanel SelectRole", "show");
        Assert.Contains("levelLabel: Lv.2", bought);
        Assert.Contains("additionLabel0: +3%", bought);
        Assert.Contains("Iron.nowValueLabel: 5.75s", bought);
        Assert.Contains("upgradePart/upgradeCostLabel: 600", bought);
        // The Iron bar fills from a 5-second floor over a 2.8-second span: (5.75 - 5) / 2.8 ≈
        // 0.268, checked to 3 decimals.
        Assert.Equal((5.75f - 5f) / 2.8f, Active<RolePanel>()[0].propertyList[0].nowValueBar.value, 3);
        Assert.Equal(200, GameData.playerData.coinCount);

        // Browsing to another role and leaving with Escape must not change the selection, so the
        // hall still shows Batman.
        TestGame.Do("click RolePanel NextRole", "key Escape");
        Assert.StartsWith("Batman_hall", HallRole);
        Restart();
        Assert.StartsWith("Batman_hall", HallRole);
        // selectedRole holds the role id, and roles maps the id as a string key to its level, here
        // 2 after one upgrade.
        Assert.Equal(2, GameData.playerData.selectedRole);
        Assert.Equal(2, GameData.playerData.roles["2"]);
    }

    [Fact]
    public void PetPanelListsStarsBonusesAndSalePricesAndABoughtPetIsSelectedAndShownInTheHall()
    {
        // 2,900 plus the 100 day-one coins makes 3,000, which the one pet bought spends down to 0.
        TestGame.StartInHall(",\"coinCount\":2900");

        string pets = TestGame.Do("click HallUI OpenPetSelector", "show");
        Assert.Contains("cell_002/nameLabel: Panda", pets);
        Assert.Contains("cell_002/additionLabel1: +15%", pets);
        Assert.Contains("cell_001/buyPart/buyCostValue: 56", pets);
        Assert.Contains("cell_001/onSaleBlock/onSaleSmallLabel: 30%", pets);
        PetCell[] cells = Active<PetCell>();
        // Cells are in list order with one, two and three enabled stars.
        Assert.Equal(new[] { 1, 2, 3 }, cells.Select(c => c.starList.Count(s => s.enabled)));

        // Buying also selects the pet; Escape closes the panel so the hall shows it.
        TestGame.Do("click PetCell#0 BuyPet", "key Escape");

        Assert.Equal(0, GameData.playerData.coinCount);
        Assert.StartsWith("Raccoon_hall", HallController.Instance.pet.name);
        PlayerData saved = PlayerData.LoadFromLocal();
        // The save keeps owned pet ids in pets and the chosen id in selectedPet.
        Assert.Equal(new[] { 1 }, saved.pets);
        Assert.Equal(1, saved.selectedPet);
    }

    [Fact]
    public void PropPanelSellsEachPropForItsCostAndTheCountsAreSaved()
    {
        TestGame.StartInHall(",\"coinCount\":5000,\"diamondCount\":10");

        // OnReadyClick opens the prop panel; each of the five cells is bought once.
        string props = TestGame.Do("click HallUI OnReadyClick", "click PropCell#0 OnBuyClick", "click PropCell#1 OnBuyClick",
            "click PropCell#2 OnBuyClick", "click PropCell#3 OnBuyClick", "click PropCell#4 OnBuyClick", "show");

        Assert.Contains("cell_004/countDot/countNumber: 1", props);
        // 5,100 coins and 10 diamonds drop to 100 and 0, so the five props together cost 5,000
        // coins and 10 diamonds.
        Assert.Contains("coins 100, diamonds 0", props);
        PlayerData saved = PlayerData.LoadFromLocal();
        // Prop ids 11 to 15 belong to the five cells, and each count is saved at 1.
        Assert.All(new[] { 11, 12, 13, 14, 15 }, id => Assert.Equal(1, saved.GetPropCount(id)));
    }

    [Fact]
    public void ShopTabsSellCoinsWithTheRoleBonusAndLivesForDiamondsAndSendDiamondPacksToBilling()
    {
        // Role 1 at level 10, 100 diamonds and the 100 day-one coins.
        TestGame.StartInHall(",\"diamondCount\":100,\"roles\":{\"1\":10}");

        string coins = TestGame.Do("click HallUI OpenShopPanel Coin", "show");
        Assert.Contains("cell_001/sellCountLabel: 8,250", coins);
        Assert.Contains("cell_001/diamondPriceLabel: 35", coins);
        // Cell 0 gives 1,500 coins for 10 diamonds: coins 100 → 1,600, diamonds 100 → 90.
        Assert.Contains("coins 1600, diamonds 90", TestGame.Do("click ShopCell#0 OnBuyClick", "show"));

        string life = TestGame.Do("click HallUI OpenShopPanel Life", "click ShopLifePanel BuyLifeClick", "show");
        Assert.Contains("[ShopLifePanel]", life);
        // The life pack costs 10 diamonds here: 90 → 80.
        Assert.Contains("diamonds 80, lives 15", life);

        int asked = PurchaseHelper.Requests.Count;
        // show runs before the buy click, so the dump holds the tab's prices; the click only adds
        // one billing request.
        string diamonds = TestGame.Do("click HallUI OpenShopPanel Diamond", "show", "click ShopCell#1 OnBuyClick");
        Assert.Contains("cell_001/sellCountLabel: 660", diamonds);
        Assert.Contains("cell_001/moneyPriceLabel: $4.99", diamonds);
        Assert.EndsWith("-gem2", PurchaseHelper.Requests.Last());
        Assert.Equal(asked + 1, PurchaseHelper.Requests.Count);
        // The request credits nothing: the save still has 80 diamonds and isPurchased stays false.
        Assert.Equal(80, PlayerData.LoadFromLocal().diamondCount);
        Assert.False(GameData.playerData.isPurchased);
    }

    [Fact]
    public void NeedMoreCoinBoxBuysTheMissingCoinsWithDiamondsAndRetriesOverTheRolePanel()
    {
        TestGame.StartInHall();
        // A sprite with a child label is placed at x 400 inside the box's contentCenter to see how
        // the box lays out its content.
        UISprite icon = new GameObject("icon").AddComponent<UISprite>();
        icon.transform.parent = UIController.Instance.GetUIScript<NeedMoreCoinBox>().contentCenter.transform;
        icon.transform.localPosition = new Vector3(400, 0, 0);
        UILabel iconLabel = new GameObject("iconLabel").AddComponent<UILabel>();
        iconLabel.transform.parent = icon.transform;
        iconLabel.transform.localPosition = Vector3.zero;

        string box = TestGame.Do("click HallUI OpenRoleSelector", "click RolePanel UpgradeRole", "show");
        // Role 1's upgrade costs 200 against the 100 day-one coins, so 100 are missing, priced at
        // 1 diamond.
        Assert.Contains("coinNeedLabel: 100", box);
        Assert.Contains("diamondCostLabel: 1", box);
        // Opening the box moves the icon off x 400 while its child label keeps local zero.
        Assert.NotEqual(400, icon.transform.localPosition.x);
        Assert.Equal(Vector3.zero, iconLabel.transform.localPosition);

        string after = TestGame.Do("click NeedMoreCoinBox OnBuyClick", "show");
        Assert.DoesNotContain("[NeedMoreCoinBox]", after);
        Assert.Contains("[HallUI]", after);
        Assert.Contains("levelLabel: Lv.2", after);
        // The upgrade is retried after the buy: 100 + 100 bought - 200 = 0 coins, and the default
        // 20 diamonds less 1 leave 19.
        Assert.Contains("coins 0, diamonds 19", after);
        Assert.Equal(2, PlayerData.LoadFromLocal().roles["1"]);

        // With only 3 diamonds, the box's buy spends nothing and opens a shop tab priced in money.
        GameData.playerData.diamondCount = 3;
        string shop = TestGame.Do("click RolePanel UpgradeRole", "click NeedMoreCoinBox OnBuyClick", "show");
        Assert.DoesNotContain("[NeedMoreCoinBox]", shop);
        Assert.Contains("moneyPriceLabel: $0.99", shop);
        Assert.Contains("coins 0, diamonds 3", shop);
    }

    [Fact]
    public void NeedMoreDiamondBoxOpensTheDiamondTab()
    {
        TestGame.StartInHall();

        Assert.Contains("[RolePanel]\ncoins", TestGame.Do("click HallUI OpenRoleSelector", "click RolePanel PreviousRole", "show"));  // coming soon
        // One more PreviousRole reaches Wolverine, whose buy is short of diamonds, so BuyRole
        // opens the diamond box rather than the coin box.
        string box = TestGame.Do("click RolePanel PreviousRole", "click RolePanel BuyRole", "show");
        Assert.Contains("nameLable: Wolverine", box);
        Assert.Contains("diamondNeedLabel: 180", box);

        string shop = TestGame.Do("click NeedMoreDiamondBox OnBuyClick", "show");
        Assert.DoesNotContain("[NeedMoreDiamondBox]", shop);
        // The diamond tab opens over the role panel, which stays open.
        Assert.Contains("[RolePanel]", shop);
        Assert.Contains("moneyPriceLabel: $19.99", shop);
    }

    [Fact]
    public void NeedMoreLifeBoxSellsTheLifePackAtItsSalePriceThenStartsTheRound()
    {
        // The event feed is a local file reached through GAME_EVENTS_URL as a file URI; its one
        // entry has on_sale 50 and extra 100 for data id 21.
        string events = Path.Combine(Directory.CreateTempSubdirectory("events").FullName, "events.json");
        File.WriteAllText(events, "{\"event2\":[{\"id\":1,\"type\":1,\"begin_time\":0,\"end_time\":4102444800,"
            + "\"data\":{\"id\":21,\"extra\":100,\"on_sale\":50}}]}");
        Environment.SetEnvironmentVariable("GAME_EVENTS_URL", new Uri(events).AbsoluteUri);
        try
        {
            TestGame.StartInHall(",\"lifeCount\":0");
        }
        finally
        {
            // The variable is cleared in finally so later tests start without the feed even if
            // StartInHall throws; the sale still applies below, so it was read during startup.
            Environment.SetEnvironmentVariable("GAME_EVENTS_URL", null);
        }

        string box = TestGame.Do("click HallUI OnStartGameClick", "show");
        Assert.Contains("[NeedMoreLifeBox]", box);
        Assert.Contains("lifeBuyCount: x10", box);
        // The pack of 10 lives costs 5 diamonds while the feed's sale is on.
        Assert.Contains("lifeCostValue: 5", box);

        string round = TestGame.Do("click NeedMoreLifeBox OnBuyClick", "show");
        Assert.Contains("[RuntimeUI]", round);
        // Diamonds 20 - 5 = 15; lives 0 + 10 bought - 1 for the round = 9.
        Assert.Contains("diamonds 15, lives 9", round);
    }

    [Fact]
    public void LivesRecoverOneARecoverTimeWithACountdownAndAStartSpendsOne()
    {
        // 730 s is two 300-second recoveries plus 130 s, so 7 + 2 = 9 lives and 300 - 130 = 170 s
        // (2:50) remain, less the seconds that startup takes.
        TestGame.Start(Player(",\"lifeCount\":7", 730));
        // The daily reward panel opens first and is closed to reach the hall.
        string hall = TestGame.Do("click CoverUI OnStartClick", "click DailyRewardPanel OnCloseClick", "show");
        Assert.Contains("lifeNormalBlock/lifeCountLabel: 9", hall);
        Assert.Matches("lifeRecoverTimeLabel: 2:(4|5)[0-9]", hall);

        // Moving the stamp back 300 s makes the next recovery due, and the tenth life is saved
        // within the 60 frames.
        GameData.playerData.lifeRecoverStamp -= 300 * Second;
        Assert.Contains("lifeCountLabel: 10", TestGame.Do("frames 60", "show"));
        Assert.Equal(10, PlayerData.LoadFromLocal().lifeCount);

        // A round started with 10 lives spends one, leaving 9 in the save.
        TestGame.Do("click HallUI OnStartGameClick");
        Assert.Equal(9, PlayerData.LoadFromLocal().lifeCount);
    }

    [Fact]
    public void InfiniteLifeTimeShowsCountsDownAndARoundCostsNoLife()
    {
        // Infinite life began 600 s ago for 7,200 s, so 6,600 s = 1:50:00 remain; the pattern
        // allows a few seconds of drift.
        long started = DateTime.UtcNow.Ticks - 600 * Second;
        TestGame.StartInHall(",\"lifeCount\":3,\"isInLifeInfinite\":true,\"lifeInfiniteDuration\":7200,\"lifeInfiniteTimeStamp\":" + started);

        string hall = TestGame.Do("show");
        Assert.Matches("lifeInfiniteBlock/lifeInfiniteTimeLabel: 1:(50:00|49:5[0-9])", hall);
        // While infinite life runs, the count label is hidden.
        Assert.DoesNotContain("lifeCountLabel", hall);
        // Moving the start a further 3,600 s back leaves 3,000 s = 0:50:00.
        GameData.playerData.lifeInfiniteTimeStamp -= 3600 * Second;
        Assert.Matches("lifeInfiniteTimeLabel: 0:(50:00|49:5[0-9])", TestGame.Do("frames 60", "show"));

        TestGame.Do("click HallUI OnStartGameClick");
        Assert.Contains("[RuntimeUI]", TestGame.Do("show"));
        // The round starts, but lifeCount stays 3.
        Assert.Equal(3, PlayerData.LoadFromLocal().lifeCount);
    }

    [Fact]
    public void DailyRewardOfTheStreaksDayIsShownAndCollectedOnceADay()
    {
        // GetDateStamp takes local time, so yesterday is the local calendar day before.
        int yesterday = GameUtils.GetDateStamp(DateTime.Now.AddDays(-1));
        // Day 2 of the streak was reached and collected yesterday; on login it becomes day 3,
        // uncollected.
        TestGame.Start(Player(",\"lastLoginStamp\":" + yesterday + ",\"lastLoginRewardStamp\":" + yesterday
            + ",\"loginRewardDays\":2,\"loginRewardGet\":true"));

        TestGame.Do("click CoverUI OnStartClick");
        DailyRewardCell[] days = Active<DailyRewardCell>();
        // The first three cells are collected; the fourth, index 3, is today's and can be pressed.
        Assert.Equal(new[] { true, true, true, false, false }, days.Take(5).Select(d => d.collectedOKSprite.enabled));
        Assert.True(days[3].cellButton.isEnabled);

        // The second OnButtonClick gives nothing more; a start-up ad panel follows the reward
        // panel and is closed too.
        TestGame.Do("click DailyRewardPanel OnButtonClick", "click DailyRewardPanel OnButtonClick", "click DailyRewardPanel OnCloseClick",
            "click StartUpAD OnCloseClick");
        // Prop 12 at 1 shows the reward was given once despite the two clicks.
        Assert.Equal(1, GameData.playerData.GetPropCount(12));
        // Going back to the cover and in again on the same day does not reopen the panel.
        Assert.DoesNotContain("[DailyRewardPanel]", TestGame.Do("key Escape", "click CoverUI OnStartClick", "show"));
        Restart();
        Assert.DoesNotContain("[DailyRewardPanel]", TestGame.Do("show"));
        // After the restart the streak stays at 3 and prop 12 is not given again.
        Assert.Equal(3, GameData.playerData.loginRewardDays);
        Assert.Equal(1, GameData.playerData.GetPropCount(12));
    }

    [Fact]
    public void SettingsMuteThroughAudioCenterAreKeptAfterARestartAndFacebookLogsInAndOut()
    {
        TestGame.StartInHall();

        // The first two slide switches mute sound and background music.
        TestGame.Do("click HallUI OpenSettingPanel", "click UISlideSwitch#0 DoSwitch", "click UISlideSwitch#1 DoSwitch");
        AudioSource[] sources = GameObject.Find("AudioCenter").GetComponents<AudioSource>();
        Assert.NotEmpty(sources);
        // Muting reaches every AudioSource on the AudioCenter object; NotEmpty keeps All from
        // passing on an empty array.
        Assert.All(sources, s => Assert.True(s.mute));

        string login = TestGame.Do("click SettingPanel OnFBButtonClick", "show");
        Assert.True(FacebookTool.IsLoggedIn);
        Assert.Contains("fbButtonLabel: Logout", login);
        // Logging in adds 40 diamonds: 20 → 60.
        Assert.Contains("diamonds 60", login);
        Assert.Contains("fbButtonLabel: Connect", TestGame.Do("click SettingPanel OnFBButtonClick", "show"));
        Assert.False(FacebookTool.IsLoggedIn);

        Restart();
        // The mute flags are kept in playerConfig, then loaded back and applied to the sources
        // again after the restart.
        Assert.True(GameData.playerConfig.soundMute && GameData.playerConfig.bgmMute);
        Assert.All(GameObject.Find("AudioCenter").GetComponents<AudioSource>(), s => Assert.True(s.mute));
    }

    [Fact]
    public void EscapeClosesTheTopPanelThenLeavesTheHallThenAsksForTheExitAd()
    {
        TestGame.StartInHall();
        int asked = FeaturedHelperJNI.Opened.Count;

        // Escape first closes the top panel and leaves the hall open.
        Assert.DoesNotContain("[SettingPanel]", TestGame.Do("click HallUI OpenSettingPanel", "key Escape", "show"));
        Assert.StartsWith("[HallUI]", TestGame.Do("show"));
        // In the hall, Escape goes back to the cover without any featured call.
        Assert.StartsWith("[CoverUI]", TestGame.Do("key Escape", "show"));
        Assert.Equal(asked, FeaturedHelperJNI.Opened.Count);

        // On the cover, Escape stays there and opens one featured request.
        Assert.StartsWith("[CoverUI]", TestGame.Do("key Escape", "show"));
        Assert.Equal(asked + 1, FeaturedHelperJNI.Opened.Count);
    }

    // The rules under the jobs.

    [Fact]
    public void DiamondsAndLivesArePaidOnlyWhenAffordedInfiniteLifeAddsUpAndEachPropKeepsItsCount()
    {
        TestGame.StartInHall();
        PlayerData me = GameData.playerData;
        // The duration that one InfLife unit adds.
        float hours = GameData.gameConfig.lifeInfiniteDuration;

        // With the default 20 diamonds, Afford returns the balance after the cost, -5; Pay returns
        // the same but takes nothing when the result is negative.
        Assert.Equal(-5, me.Afford(GameConfig.TradeType.Diamond, 25));
        Assert.Equal(-5, me.Pay(GameConfig.TradeType.Diamond, 25));
        Assert.Equal(20, me.diamondCount);
        // The default 10 lives are spent exactly, returning 0; one more returns -1 and leaves 0.
        Assert.Equal(0, me.Pay(GameConfig.TradeType.Life, 10));
        Assert.Equal(-1, me.Pay(GameConfig.TradeType.Life, 1));
        Assert.Equal(0, me.lifeCount);

        // InfLife earnings add up: 2 + 1 units make 3 × the configured duration, and 0 units turn
        // on the forever and gift pack flags.
        me.Earn(GameConfig.TradeType.InfLife, 2);
        me.Earn(GameConfig.TradeType.InfLife, 1);
        Assert.True(me.isInLifeInfinite);
        Assert.Equal(3 * hours, me.lifeInfiniteDuration);
        Assert.False(me.isInfiniteLifeForever);
        me.Earn(GameConfig.TradeType.InfLife, 0);
        Assert.True(me.isInfiniteLifeForever && me.isLifeGiftPackGet);

        // Each id gets itself as its count, and a fresh load returns them, so SetPropCount saves;
        // id 10 was never set and reads 0.
        foreach (int id in new[] { 11, 12, 13, 14, 15 }) me.SetPropCount(id, id);
        PlayerData saved = PlayerData.LoadFromLocal();
        Assert.Equal(new[] { 11, 12, 13, 14, 15 }, new[] { 11, 12, 13, 14, 15 }.Select(saved.GetPropCount));
        Assert.Equal(0, saved.GetPropCount(10));
        Assert.Equal(0, saved.lifeCount);
    }

    [Fact]
    public void RoleUpgradesCostMoreEachLevelAdditionsGrowAndTheMaxLevelReachesTheTopStats()
    {
        // Role 1 at level 1 and Wolverine (id 5) at 29; Batman (id 2) is not owned.
        TestGame.StartInHall(",\"roles\":{\"1\":1,\"5\":29}");
        GameRole roles = GameMain.role;
        // Each call looks id 5 up again, so reads after the upgrades see the current entry.
        GameRole.Data Wolverine() => roles.roleList.Find(r => r.id == 5);
        GameRole.Data batman = roles.roleList.Find(r => r.id == 2);

        Assert.True(batman.isLocked);
        // A locked role still has its score addition, 1.5.
        Assert.Equal(1.5f, batman.scoreAddition);
        Assert.Equal(GameConfig.TradeType.Coin, Wolverine().upgradeCostType);
        // At level 29 the upgrade costs 600 × 29 = 17,400 coins and the coin addition is 2 × 29 =
        // 58.
        Assert.Equal(600 * 29, Wolverine().upgradeCostValue);
        Assert.Equal(2 * 29f, Wolverine().coinAddition);

        // Two upgrades from 29 stop at the level-30 cap.
        roles.UpgradeRole(Wolverine());
        roles.UpgradeRole(Wolverine());

        GameRole.Data top = Wolverine();
        GameConfig_Role.LvData max = GameData.gameConfig.role.maxLvData;
        Assert.Equal(30, top.lv);
        // At the cap there is no next level's data.
        Assert.Null(top.nextLvData);
        Assert.Equal(30, PlayerData.LoadFromLocal().roles["5"]);
        // Top-level stats equal maxLvData after rounding to 2 decimals.
        Assert.Equal(new[] { max.ironBuffTime, max.magnetBuffTime, max.phoenixSkillTime, max.gorillaSkillTime, max.rocketSkillTime },
            new[] { top.lvData.ironBuffTime, top.lvData.magnetBuffTime, top.lvData.phoenixSkillTime, top.lvData.gorillaSkillTime, top.lvData.rocketSkillTime }
                .Select(v => (float)Math.Round(v, 2)));
        // roleDatas[4] is the fifth role's data; its level 2 gives an Iron time of 6.3 s.
        Assert.Equal(6.3f, GameConfig_Role.GetLevelData(GameData.gameConfig.role.roleDatas[4], 2).ironBuffTime, 3);
    }

    [Fact]
    public void ShopPricesTakeTheServersSalesCoinPacksTheRoleLevelBonusAndTheCoinBoxADiamondEstimate()
    {
        TestGame.StartInHall(",\"roles\":{\"1\":9}");
        GameShop shop = GameShop.Instance;

        // With Batman not owned the coin amount is unchanged; Batman at level 10 adds 50% and at
        // 20 adds 100%.
        Assert.Equal(1000, GameShop.GetCoinBuy(1000));
        GameData.playerData.roles["2"] = 10;
        Assert.Equal(1500, GameShop.GetCoinBuy(1000));
        GameData.playerData.roles["2"] = 20;
        Assert.Equal(2000, GameShop.GetCoinBuy(1000));
        GameData.playerData.roles["2"] = 2;

        // Only items 2 and 12 carry a sale or a bonus.
        Assert.Equal(new[] { 2, 12 }, shop.ShopList.Where(d => d.onSaleOff > 0 || d.extraPresent > 0).Select(d => d.id));
        GameShop.Data gem2 = shop.ShopList.Find(d => d.id == 2), coin2 = shop.ShopList.Find(d => d.id == 12);
        // 660 and 35 match the diamond tab's and coin tab's second cells.
        Assert.Equal(660, GameShop.GetRealBuy(gem2.buyValue, gem2.extraPresent));
        Assert.Equal(35, GameShop.GetRealCost(coin2.costValue, coin2.onSaleOff));
        // 99 with 33 off gives 66.
        Assert.Equal(66, GameShop.GetRealCost(99, 33));
        Assert.Equal(0, shop.ShopLife.onSaleOff + shop.ShopLife.extraPresent);

        // A 100-coin shortfall is priced at 1 diamond and a 5,000-coin one at 34.
        ShopPanel.CanNotAfford(GameConfig.TradeType.Coin, 100);
        Assert.Equal(1, UIController.Instance.GetUIScript<NeedMoreCoinBox>().diamondCost);
        ShopPanel.CanNotAfford(GameConfig.TradeType.Coin, 5000);
        Assert.Equal(34, UIController.Instance.GetUIScript<NeedMoreCoinBox>().diamondCost);
    }

    [Fact]
    public void LivesRecoverNoFurtherThanTheMaxAndSpendingAFullStockStartsTheRecoveryClock()
    {
        // At one life per 300 s, 3,600 s would give 12 more, but the count stops at 10 and the
        // label reads full.
        TestGame.Start(Player(",\"lifeCount\":8", 3600));

        string hall = TestGame.Do("click CoverUI OnStartClick", "click DailyRewardPanel OnCloseClick", "show");
        Assert.Contains("lifeCountLabel: 10", hall);
        Assert.Contains("lifeRecoverTimeLabel: full", hall);

        // Spending from full starts the clock: the saved stamp is within 10 s of now, and 9 lives
        // are left.
        TestGame.Do("click HallUI OnStartGameClick");
        PlayerData saved = PlayerData.LoadFromLocal();
        Assert.Equal(9, saved.lifeCount);
        Assert.InRange(DateTime.UtcNow.Ticks - saved.lifeRecoverStamp, 0, 10 * Second);
    }

    [Fact]
    public void TheLoginStreakGrowsAfterARewardedYesterdayRestartsAfterAGapAndWrapsAfterNineDays()
    {
        // Points the save folder at a fresh temporary directory and sets GameUtils.secretKey, so
        // PlayerData is initialised here without starting the host.
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game-test").FullName;
        GameUtils.secretKey = GameUtils.StringToBytes("test");
        int today = GameUtils.GetTodayDateStamp();
        int yesterday = GameUtils.GetDateStamp(DateTime.Now.AddDays(-1));
        // Builds a save last opened on lastLogin and rewarded on lastReward at streak day days
        // with the reward collected, then runs Init as a login would.
        PlayerData Login(int lastLogin, int lastReward, int days)
        {
            PlayerData p = new PlayerData { lastLoginStamp = lastLogin, lastLoginRewardStamp = lastReward, loginRewardDays = days, loginRewardGet = true };
            p.Init();
            return p;
        }

        // Yesterday's login and reward move the streak from 2 to 3, leave today's reward
        // uncollected and stamp today as the last login.
        PlayerData next = Login(yesterday, yesterday, 2);
        Assert.Equal(3, next.loginRewardDays);
        Assert.False(next.loginRewardGet);
        Assert.Equal(today, next.lastLoginStamp);
        // A reward two days ago resets the streak to 0 even after a login yesterday.
        Assert.Equal(0, Login(yesterday, GameUtils.GetDateStamp(DateTime.Now.AddDays(-2)), 5).loginRewardDays);
        // From day 8 the streak wraps to 0, so the days run 0 to 8.
        Assert.Equal(0, Login(yesterday, yesterday, 8).loginRewardDays);
        // A second login on the same day changes neither the day nor the collected flag.
        PlayerData again = Login(today, yesterday, 4);
        Assert.Equal(4, again.loginRewardDays);
        Assert.True(again.loginRewardGet);
    }
}
