/*
 * Drives whole rounds frame by frame through TestGame's commands and the player loop, then asserts
 * what the game's singletons hold: the player, the rule, the runtime data, the HUD and the UI
 * stack. Each round test starts from Round or TestGame.Start, which reset the loop and make a new
 * save folder, so tests share only static state, and parallel running is off for the assembly. The
 * helpers hold the mouse button, step frames until a condition with a frame cap, and spawn units.
 * Most tests end with a bare TestGame.Do(), which still fails on any logged exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Status = GamePlayer.PlayerStatus;

// A round from the hall's start button to the result, through the host's scene and the game's own handlers; then
// the rules it rests on. Units are spawned as the generators spawn them (SceneBuild.CreateUnit, then Play).
public class RoundTests
{
    /// <summary>
    /// Appended to the saved player's JSON; the bonus and result tests pass a lower best instead,
    /// to reach it.
    /// </summary>
    const string Best = ",\"bestScore\":999999";
    static GamePlayer Player => GamePlayer.Instance;
    static RuntimeData Run => GameData.runtimeData;
    static RuntimeUI Hud => GameController.Instance.gameUI;
    static float X => Player.transform.localPosition.x;
    static List<UnitBase> Units => SceneBuild.Instance.GetCurrentUnits();
    /// <summary>
    /// The dash counts as running while the object of the fourth entry in the skill array is
    /// active; start, revive and death dashes are all checked through it.
    /// </summary>
    static bool Dashing => Player.playerSkill.skillArray[3].skill.gameObject.activeSelf;

    // A saved player (extra JSON fields) from the hall into a round, 100 frames on; quiet: nothing more generated.
    static void Round(string fields = Best, bool quiet = true)
    {
        // A fixed seed makes random clips and units repeat from run to run.
        UnityEngine.Random.seed = 7;
        TestGame.StartInHall(fields);
        // The 100 frames let the round be built and the player reach the wall before anything is
        // asserted.
        TestGame.Do("click HallUI OnReadyClick", "click HallUI OnStartGameClick", "frames 100");
        // With the screen emptied and generation off, only units a test spawns can reach the
        // player.
        if (quiet) SceneBuild.Instance.DestroyAllUnits();
        GameRule.Instance.isGenerating = !quiet;
    }

    static T Spawn<T>(string name, string args) where T : UnitBase
    {
        // The cast throws if the named unit is not a T.
        var unit = (T)SceneBuild.CreateUnit(name, args);
        unit.Play();
        return unit;
    }

    static void Hold(bool down) => Input.SetMouseButton(0, down);

    /// <summary>
    /// Checks done before each frame, so a condition already met costs no frame. The assert calls
    /// done once more, so conditions with side effects (a tracked maximum, a clip update) run one
    /// extra time.
    /// </summary>
    static void Until(Func<bool> done, int max = 4000)
    {
        for (int n = 0; !done() && n < max; n++) PlayerLoop.RunFrame();
        Assert.True(done(), "not reached in " + max + " frames");
    }

    /// <summary>
    /// One frame with the button down; the release only takes effect on the next frame run.
    /// </summary>
    static void Tap()
    {
        Hold(true);
        PlayerLoop.RunFrame();
        Hold(false);
    }

    // Hit by a flower pot without shell or iron, down to where the fall ends.
    static void Fall()
    {
        Player.GetHit(Spawn<UnitEnemy>("UnitFlowerPot", "right"));
        // y at or below -100 is where the tests treat the fall as ended, before the revive or prop
        // panels are read.
        Until(() => Player.transform.localPosition.y <= -100);
    }

    /// <summary>
    /// Waits until the dash has ended and the player is no longer falling, so a following Fall
    /// starts from the wall.
    /// </summary>
    static void Revived() => Until(() => !Dashing && Player.status != Status.FallDown);

    [Fact]
    public void TheHallStartBuildsTheRoundOnTheRightWallAndTheStartDashSpendsAProp()
    {
        // Two A and one B start-dash props are saved; generation stays on.
        Round(Best + ",\"propStartDashACount\":2,\"propStartDashBCount\":1", false);
        string hud = TestGame.Do("show");
        Assert.StartsWith("[RuntimeUI]", hud);
        Assert.Contains("[PropUsePanel]", hud);
        Assert.False(HallController.Instance.gameObject.activeInHierarchy);
        // The round begins climbing the right wall at x -55.
        Assert.Equal((Status.ClimbRight, -55f), (Player.status, X));
        Assert.Equal((13, 14), (Hud.propUsePanel.data.itemA, Hud.propUsePanel.data.itemB));

        TestGame.Do("click PropUsePanel OnPropAClick");
        Assert.True(Dashing);
        // Using prop A lowers the saved count from 2 to 1 at once, with no explicit save.
        Assert.Equal(1, PlayerData.LoadFromLocal().propStartDashACount);
    }

    [Fact]
    public void ATapJumpsAlongTheCurveToTheOtherWallAndAHeldScreenJumpsOnEveryLanding()
    {
        Round();
        // Starts below any height a jump reaches, so the condition records the jump's peak.
        float top = -99;
        Tap();
        // Ends only once the player has gone above 0 and is climbing the left wall, within 60
        // frames.
        Until(() => (top = Math.Max(top, Player.transform.localPosition.y)) > 0 && Player.status == Status.ClimbLeft, 60);
        Assert.Equal(55f, X);
        // The peak of the jump's curve must lie between 8 and 13.
        Assert.InRange(top, 8, 13);

        int jumps = 0;
        Hold(true);
        // For 130 frames with the button held, each change into a Jump status counts once; 4 or 5
        // jumps means one on every landing.
        for (int i = 0; i < 130; i++)
        {
            var before = Player.status;
            PlayerLoop.RunFrame();
            if (before != Player.status && Player.status.ToString().StartsWith("Jump")) jumps++;
        }
        Hold(false);
        Assert.InRange(jumps, 4, 5);
        TestGame.Do();
    }

    [Fact]
    public void TheRuleSpawnsItsClipsUnitsWhichScrollAndDespawnTheGameSpeedsUpAndTheCommonClipComesAfter30s()
    {
        Round(Best, false);
        // Sixty seconds of iron keep enemies from knocking the player down during the 30-plus
        // seconds this runs.
        Player.playerBuff.ironTime = 60;
        GameRuleData data = GameRule.Instance.data;
        var seen = new HashSet<string>();
        var rules = new List<string>();
        Until(() =>
        {
            foreach (UnitBase u in Units) seen.Add(u.GetType().Name);
            GeneratorBase clip = GameRule.Instance.nowClip;
            // "common" if the clip is in the common set, otherwise the index of the first rule
            // holding it, or -1 if none does.
            string now = data.common.clips.Contains(clip) ? "common" : data.rule.FindIndex(r => r.clips.Contains(clip)).ToString();
            // Only changes are recorded, so the list reads as the order of clips.
            if (rules.LastOrDefault() != now) rules.Add(now);
            return now == "common";
        });
        Assert.Equal(new[] { "0", "1", "common" }, rules);   // rule 0 for 20 s, then rule 1
        Assert.Contains("UnitFlowerPot", seen);
        // The common clip arrives between 30 and 40 seconds of game time, with the speed already
        // raised to 1.1.
        Assert.InRange(GameTime.time, 30, 40);
        Assert.Equal(1.1f, GameTime.gameTimeScale);
        // Every remaining unit still lies above y -300, so those scrolled away have been removed.
        Assert.All(Units, u => Assert.True(u.transform.position.y > -300, u.name + " left behind"));
        TestGame.Do();
    }

    [Fact]
    public void CoinsOnTheWallAreTakenAndTheMagnetDrawsCoinsIn()
    {
        Round();
        Spawn<UnitBase>("UnitCoinGroup", "0#right#5#15#45");
        // Each wall coin taken raises both the bonus count and the round's coin count: five coins
        // give 5 and 5.
        Until(() => Run.bonusCoinCount == 5, 300);
        Assert.Equal(5, Run.coinCount);

        Spawn<UnitBase>("UnitReward", "right#magnet#1#-45");
        // Taking the reward turns the magnet on.
        Until(() => Player.playerBuff.inMagnet, 200);
        Spawn<UnitBase>("UnitCoinGroup", "0#right#5#15#25");  // 30 from the wall
        // Reaching 10 means all five coins of the farther group were drawn in.
        Until(() => Run.bonusCoinCount == 10, 300);
        TestGame.Do();
    }

    [Fact]
    public void JumpingIntoAnEnemyKillsItAndAHitWithoutShellOrIronMakesThePlayerFall()
    {
        Round(Best + ",\"pets\":[3],\"selectedPet\":3");    // Panda: score +15 %, the role +1 %
        var pot = Spawn<UnitEnemy>("UnitFlowerPot", "right");
        // Waits until the pot is below y 34 so the tap's jump meets it.
        Until(() => pot.transform.position.y < 34);
        Tap();
        TestGame.Do("frames 10");
        // One kill gives 20 performance score.
        Assert.Equal((1, 20), (Run.flowerPotKill, Run.performanceScore));
        Assert.Contains(Units, u => u is UnitRisingScore);
        // Score is the sum of performance and distance scores times 1.16, rounded: a distance
        // score of 100 gives round(120 × 1.16) = 139.
        Assert.Equal(Mathf.RoundToInt((20 + Run.distanceScore) * 1.16f), Run.score);

        Until(() => Player.status == Status.ClimbLeft);
        // No tap follows, so the pot hits the climbing player, who falls.
        Spawn<UnitEnemy>("UnitFlowerPot", "left");
        Until(() => Player.status == Status.FallDown, 200);
        TestGame.Do();
    }

    [Fact]
    public void EachEnemyActsAsItsCodeSays()
    {
        Round();
        // Iron keeps the watched enemies from knocking the player off while they act.
        Player.playerBuff.ironTime = 30;
        var bird = Spawn<UnitBird>("UnitBird", "left#0.4#180");
        var tv = Spawn<UnitFalling>("UnitFalling", "left#40");
        var balcony = Spawn<UnitBalcony>("UnitBalcony", "left#1#2#100,50;60,80");
        var squirrel = Spawn<UnitSquirrel>("UnitSquirrel", "left;0;40;60");
        var shuriken = Spawn<UnitShuriken>("UnitShuriken", "left");
        float squirrelX = squirrel.transform.position.x;
        // Sixty frames is one second at normal speed, as the shuriken's 100 a second implies.
        TestGame.Do("frames 60");

        Assert.Equal((60f, 180f), (bird.transform.position.x, bird.transform.position.y));   // flown in, hovering
        Assert.InRange(tv.transform.position.y, 80, 105);            // falls faster than the walls
        Assert.InRange(shuriken.transform.position.x, -102, -97);    // flies across, 100 a second
        Assert.NotEqual(squirrelX, squirrel.transform.position.x);  // paces on its ledge
        // The balcony throws its two bombs once it is below y 90.
        Until(() => balcony.transform.position.y < 90, 60);
        var bombs = Units.OfType<UnitBomb>().ToList();
        Assert.Equal(2, bombs.Count);
        TestGame.Do("frames 30");
        Assert.All(bombs, b => Assert.True(b.transform.position.x < 20));   // thrown to the other wall
        Assert.InRange(bird.transform.position.x, -80, 55);          // diving across
        Until(() => !bird.gameObject.activeSelf, 300);               // gone at the dive's end
        TestGame.Do();
    }

    [Fact]
    public void AShellTakesOneHitAndIronLastsTheRolesTimeWithThePetsAndClearsTheScreenAtItsEnd()
    {
        Round(Best + ",\"pets\":[2],\"selectedPet\":2");     // Cat: iron +1 s
        Spawn<UnitBase>("UnitReward", "right#shell#1#-45");
        // Taking the reward gives the shell.
        Until(() => Player.playerBuff.inShell, 200);
        Spawn<UnitEnemy>("UnitFlowerPot", "right");
        // The pot that hits the shell dies.
        Until(() => Run.flowerPotKill == 1, 200);
        // The shell is spent by that one hit and the player keeps climbing.
        Assert.Equal((false, Status.ClimbRight), (Player.playerBuff.inShell, Player.status));

        Spawn<UnitBase>("UnitReward", "right#iron#1#-45");
        Until(() => Player.playerBuff.inIron, 200);
        Assert.Equal(6f, Player.playerBuff.ironTime, 1);     // the Ninja's 5 s and the Cat's 1 s
        Spawn<UnitEnemy>("UnitFlowerPot", "right");
        Until(() => Run.flowerPotKill == 2, 200);
        // Waits until under a second of iron is left, then sends a pot down the far wall, which
        // the iron's end clears.
        Until(() => Player.playerBuff.ironTime < 1, 400);
        Spawn<UnitEnemy>("UnitFlowerPot", "left");
        Until(() => !Player.playerBuff.inIron, 100);
        TestGame.Do("frames 2");
        Assert.Equal(3, Run.flowerPotKill);                   // the far one, cleared at the iron's end
    }

    [Theory]
    [InlineData("Gorilla", "Squirrel")]
    [InlineData("Phoenix", "Bird")]
    [InlineData("Rocket", "Shuriken")]
    public void ThreeEqualSkillTagsStartTheSkillWhichEndsOnAWallAndGivesControlBack(string skill, string unit)
    {
        Round();
        // Three attacked units carrying the same skill tag start the skill once.
        for (int i = 0; i < 3; i++) Player.Attack(Spawn<UnitEnemy>("Unit" + unit + "_" + skill, "left"));
        Assert.True(Player.inSkill);
        Assert.Equal(1, skill == "Gorilla" ? Run.gorillaSkillCount : skill == "Phoenix" ? Run.phoenixSkillCount : Run.rocketSkillCount);
        Tap();
        // A tap during the skill does not end it.
        Assert.True(Player.inSkill);

        Until(() => !Player.inSkill);
        // The skill's end empties the collected tags.
        Assert.Equal(0, Run.skillTagCount);
        // Control comes back on whichever wall the skill ends, at x 55 on the left and -55 on the
        // right.
        Assert.Equal(Player.status == Status.ClimbLeft ? 55f : -55f, X);
        Tap();
        Assert.StartsWith("Jump", Player.status.ToString());
        TestGame.Do();
    }

    [Fact]
    public void EnoughBonusCoinsStartTheBonusClipAndPassingTheBestShowsTheNewRecord()
    {
        // A best of 3000 is low enough to be passed during the bonus.
        Round(",\"bestScore\":3000", false);
        // 300 coins equal the first bonus need (the rules test reads it as 300), so the bonus clip
        // starts.
        for (int i = 0; i < 300; i++) Run.BonusAddCoin();
        TestGame.Do("frames 2");
        Assert.Contains(Units, u => u is UnitBonus);
        Assert.Contains(GameRule.Instance.nowClip, GameRule.Instance.data.bonus.clips);
        Assert.True(Hud.bonusGlow.enabled);
        Until(() => Run.isBestScore);
        Assert.Contains(Units, u => u is UnitNewRecord);

        // At the bonus clip's end the need steps from 300 to 500 and the bonus count returns to 0.
        Until(() => Run.bonusCoinNeed == 500);               // BonusEnd, at the bonus clip's end
        Assert.Equal(0, Run.bonusCoinCount);
        TestGame.Do();
    }

    [Fact]
    public void TheSelectedPetFollowsTheRoleAndItsAdditionsApply()
    {
        Round(Best + ",\"pets\":[3],\"selectedPet\":3");
        Transform pet = GameController.Instance.petManager.transform;
        Assert.NotNull(pet.GetComponentInChildren<PetBase>());
        Vector3 follow = Player.playerBody.role.petFollow.position;
        Assert.InRange(follow.x, -50, 50);
        float far = Vector3.Distance(pet.position, follow);
        TestGame.Do("frames 60");
        // After 60 frames the pet is within half its starting distance of the follow point.
        Assert.True(Vector3.Distance(pet.position, follow) < far / 2);
        // Panda's 15 % and the role's 1 % make 16 for both score and coins.
        Assert.Equal((16f, 16f, 6f), (Run.scoreAddition, Run.coinAddition, Run.PhoenixSkillWithAddition(5)));
    }

    [Fact]
    public void EscapePausesTheSoundSwitchesWorkAndResumeCountsThreeTwoOne()
    {
        Round();
        float at = GameTime.time;
        // Escape pauses; sound is switched once and background music twice, so only sound ends up
        // muted.
        Assert.Contains("[PausePanel]", TestGame.Do("key Escape", "frames 60", "click PausePanel SwitchSoundMute",
            "click PausePanel SwitchBGMMute", "click PausePanel SwitchBGMMute", "show"));
        // Game time does not move during the 60 paused frames.
        Assert.Equal((at, true, false), (GameTime.time, GameData.playerConfig.soundMute, GameData.playerConfig.bgmMute));

        var counted = new List<string>();
        TestGame.Do("key Escape");
        Until(() =>
        {
            // Records the count sprite while its panel is shown and "go" once it is hidden,
            // keeping only changes.
            string s = Hud.pauseCountPanel.activeInHierarchy ? Hud.pauseCountSprite.spriteName : "go";
            if (counted.LastOrDefault() != s) counted.Add(s);
            return !GameTime.pause;
        }, 240);
        // The count ends when the pause is lifted.
        Assert.Equal(new[] { "3", "2", "1", "go" }, counted);
        TestGame.Do("frames 10");
        Assert.True(GameTime.time > at);
    }

    [Fact]
    public void RetryAndReturnFromThePauseKeepOneHallOnTheUIStack()
    {
        Round();
        UIController ui = UIController.Instance;
        string hall = TestGame.Do("key Escape", "click PausePanel OnRetryClick", "show");
        Assert.Contains("[PropPanel]", hall);
        Assert.DoesNotContain("[PropUsePanel]", hall);   // the HUD's parts go with it
        Assert.DoesNotContain("[GreenHandUI]", hall);
        // Retry leaves three panels on the UI stack.
        Assert.Equal(3, ui.PanelStackCount());
        TestGame.Do("click HallUI OnStartGameClick", "frames 100", "key Escape", "click PausePanel OnReturnClick");
        // Return leaves the hall on top of a stack of two.
        Assert.Equal(("HallUI", 2), (ui.GetCurrentPanel(), ui.PanelStackCount()));
        // Escape in the hall goes back to the cover.
        Assert.StartsWith("[CoverUI]", TestGame.Do("key Escape", "show"));
    }

    [Fact]
    public void ARoundAfterAReturnDuringAReviveCoolDownStartsAtZeroAndGetsItsRulesEnemiesAgain()
    {
        Round(Best, false);
        Fall();
        // A video revive, 200 frames, then a return to the hall while the revive's cool-down still
        // runs.
        TestGame.Do("click RevivePanel OnVideoADReviveGame", "frames 200", "key Escape", "click PausePanel OnReturnClick");
        // The new round's distance starts at 0.
        Assert.Contains("distanceNumber: 0\n", TestGame.Do("click HallUI OnReadyClick", "click HallUI OnStartGameClick", "show"));
        // With no input an enemy reaches the player, so the rule generates enemies again.
        Until(() => Player.status == Status.FallDown);   // no input: an enemy comes
    }

    [Fact]
    public void AFallOffersTheEndDashPropsTheReviveDashGoesOnAndTheDeathDashFallsAtItsEnd()
    {
        // One death dash and one revive are saved.
        Round(Best + ",\"propDeathDashCount\":1,\"propReviveCount\":1");
        Fall();
        Assert.Equal((15, 11), (Hud.propUsePanel.data.itemA, Hud.propUsePanel.data.itemB));
        // The addition label is absent from the HUD after a fall.
        Assert.DoesNotContain("AdditionLabel", TestGame.Do("show"));
        TestGame.Do("click PropUsePanel OnPropBClick");
        // The revive dash runs as a skill.
        Assert.True(Player.inSkill && Dashing);
        Revived();

        Fall();
        // After the revive prop is used, slot B holds -1 and only the death dash is offered.
        Assert.Equal((15, -1), (Hud.propUsePanel.data.itemA, Hud.propUsePanel.data.itemB));
        TestGame.Do("click PropUsePanel OnPropAClick");
        // The death dash ends in a fall, then the revive panel.
        Until(() => Player.status == Status.FallDown);
        Until(() => UIController.Instance.GetCurrentPanel() == "RevivePanel", 200);
        // Both props are spent from the player data.
        Assert.Equal((0, 0), (GameData.playerData.propDeathDashCount, GameData.playerData.propReviveCount));
    }

    [Fact]
    public void TheRevivePanelRevivesForDiamondsOrOneVideoAndTooFewDiamondsStayUnpaid()
    {
        Round(Best + ",\"diamondCount\":50");
        RevivePanel panel = UIController.Instance.GetUIScript<RevivePanel>();
        Fall();
        // The first diamond revive costs 20.
        Assert.Contains("costValue: 20", TestGame.Do("show"));
        TestGame.Do("click RevivePanel OnReviveGame");
        // 50 − 20 leaves 30.
        Assert.Equal(30, GameData.playerData.diamondCount);
        Revived();

        Fall();
        // The second revive costs 40, more than the 30 left.
        Assert.Contains("costValue: 40", TestGame.Do("click RevivePanel OnReviveGame", "show"));
        TestGame.Do("click DiamondReviveBox OnBuyClick", "click DiamondReviveBox OnBackClick");
        // The buy box leaves the diamonds at 30 and makes no purchase; the video button is still
        // shown.
        Assert.Equal((30, false, true), (GameData.playerData.diamondCount, GameData.playerData.isPurchased, panel.adReviveButton.activeSelf));
        TestGame.Do("click RevivePanel OnVideoADReviveGame");
        // The video revive is counted and the round resumes.
        Assert.Equal((1, "RuntimeUI"), (Run.videoFreeReviveUse, UIController.Instance.GetCurrentPanel()));
        Revived();

        Fall();
        // After one video revive its button is hidden.
        Assert.False(panel.adReviveButton.activeSelf);
        Assert.StartsWith("[ResultUI]", TestGame.Do("click RevivePanel OnEndGame", "show"));
    }

    [Fact]
    public void TheResultShowsTheRoundAddsItsCoinsOnceSavesTheBestAndGameEndReachesTasksAndRank()
    {
        Round(",\"bestScore\":1000");
        // Logged in, the game's end writes the score into facebook.json.
        GameMain.fb.Login();
        int coins = GameData.playerData.coinCount;
        Spawn<UnitBase>("UnitCoinGroup", "0#right#5#15#45");
        Until(() => Run.coinCount == 5);
        Fall();
        string result = TestGame.Do("click RevivePanel OnEndGame", "show");

        int score = Run.score;
        Assert.Contains("scoreNumber: " + score.ToString("n0"), result);
        Assert.Contains("distanceNumber: " + Run.distance.ToString("0,0") + "m", result);
        Assert.Contains("coinNumber: 5", result);
        PlayerData saved = PlayerData.LoadFromLocal();
        // The saved player gains the round's 5 coins and its score as the new best, with one round
        // played and task 1001 done.
        Assert.Equal((coins + 5, score, 1, 1), (saved.coinCount, saved.bestScore, saved.playRoundCount, saved.GetTask(1001).taskDone));
        Assert.Contains("\"score\": " + score, File.ReadAllText(Path.Combine(Application.persistentDataPath, "facebook.json")));

        Assert.Contains("[HallUI]", TestGame.Do("click ResultUI OnOKClick", "show"));
        TestGame.Do("key Escape", "key Escape");
        // Going back from the hall leaves the coins at coins + 5, so the round's coins were added
        // only once.
        Assert.Equal(coins + 5, GameData.playerData.coinCount);
    }

    // The green-hand guides shown, in order, while the screen is held until done.
    static List<string> Guides(Func<bool> done)
    {
        var guides = new List<string>();
        Hold(true);
        Until(() =>
        {
            string shown = string.Join(",", new[] { "touch", "coin", "kill", "skill" }.Where(g =>
                ((GameObject)typeof(GreenHandUI).GetField(g + "Guide").GetValue(Hud.greenHandPanel)).activeInHierarchy));
            // An empty set and repeats of the last set are skipped.
            if (shown != "" && guides.LastOrDefault() != shown) guides.Add(shown);
            return done();
        }, 2000);
        return guides;
    }

    [Fact]
    public void TheGreenHandRoundGuidesStepByStepAndAFallRestartsIt()
    {
        // No saved player, so the green-hand round starts.
        TestGame.Start();
        Assert.Equal(new[] { "touch", "coin" }, Guides(() => Run.bonusCoinCount == 8));
        Fall();
        TestGame.Do("frames 2");
        // The fall resets the bonus coins and restarts the green-hand clip.
        Assert.Equal(0, Run.bonusCoinCount);
        Assert.Contains(GameRule.Instance.nowClip, GameRule.Instance.data.greenHand.clips);
        Assert.Equal(("RuntimeUI", 3), (UIController.Instance.GetCurrentPanel(), UIController.Instance.PanelStackCount()));

        Assert.Equal(new[] { "touch", "coin", "kill" }, Guides(() => Run.flowerPotKill == 1));
        Hold(false);
        // The coins are back to 8 and the player is still new, as the green-hand round has not
        // ended.
        Assert.Equal((8, true), (Run.bonusCoinCount, GameData.playerData.isGreenHand));
        TestGame.Do();
    }

    // ---- the rules

    [Fact]
    public void ReviveCostsRiseThenRunOutSoTheNextFallEndsTheRoundBonusNeedsStepAndOnlyRepeatedSkillTagsCount()
    {
        Round();
        var seen = new List<int>();
        // The cost is read before each revive: 20, 20 (the unpaid video revive does not raise it),
        // 40, then -1 with none left, so the fall goes straight to the result.
        foreach (bool paid in new[] { false, true, true, false })    // the video's revive is not paid
        {
            seen.Add(Run.GetNowReviveCost());
            Run.UseFinalRevive(paid);
        }
        Fall();
        Assert.StartsWith("[ResultUI]", TestGame.Do("show"));
        // The bonus need steps from 300 to 500 and stays there.
        for (int i = 0; i < 3; i++, Run.MoveNextBonusNeed()) seen.Add(Run.bonusCoinNeed);
        Assert.Equal(new[] { 20, 20, 40, -1, 300, 500, 500 }, seen);

        // An empty tag is ignored, so the two Gorilla tags count 2.
        foreach (string tag in new[] { "GorillaSkill", "GorillaSkill", "" }) Run.CollectSkillTag(tag);
        Assert.Equal(("GorillaSkill", 2), (Run.skillTag, Run.skillTagCount));
        // A different tag replaces the old one and restarts the count at 1.
        Run.CollectSkillTag("RocketSkill");
        Assert.Equal(("RocketSkill", 1), (Run.skillTag, Run.skillTagCount));
    }

    [Fact]
    public void GameTimeScalesMultiplyAndAZeroScalePausesWithoutLosingTheOther()
    {
        GameTime.Reset();
        var scales = new List<float>();
        GameTime.gameTimeScale = 1.5f;
        GameTime.skillTimeScale = 2f;
        // 1.5 × 2 gives 3.
        scales.Add(GameTime.timeScale);
        GameTime.skillTimeScale = 0f;
        scales.Add(GameTime.timeScale);
        GameTime.skillTimeScale = 1f;
        // Setting the skill scale back to 1 restores 1.5, so the game scale survived the zero.
        scales.Add(GameTime.timeScale);
        GameTime.unityTimeScale = 0.5f;                 // slow motion, kept through a pause
        GameTime.pause = true;
        scales.Add(Time.timeScale);
        GameTime.pause = false;
        // Unpausing restores the 0.5 Unity scale.
        scales.Add(Time.timeScale);
        GameTime.skillTimeScale = 0f;                   // a round left during a skill's pause
        GameTime.Reset();
        // Reset brings the zero skill scale back to 1.
        scales.Add(GameTime.timeScale);
        Assert.Equal(new[] { 3f, 0f, 1.5f, 0f, 0.5f, 1f }, scales);
    }

    [Fact]
    public void TheCoolDownComesBeforeTheDueCommonClipARuleLastsItsTimeAndTheScaleStepsToItsLast()
    {
        Round();
        GameRule rule = GameRule.Instance;
        GameRuleData data = rule.data;
        GameTime.time += 30;                            // the common clip is due
        rule.StartCoolDown();
        rule.MoveNext();
        // The cool-down's rule comes before the common clip, although that clip is due.
        Assert.Contains(rule.nowClip, data.rule[rule.coolDownRuleID].clips);
        rule.EndCoolDown();
        rule.MoveNext();
        Assert.Contains(rule.nowClip, data.common.clips);
        rule.MoveNext();
        Assert.Contains(rule.nowClip, data.rule[0].clips);
        GameTime.unityTime += 20;
        rule.MoveNext();
        // Twenty seconds of Unity time end rule 0 and move to rule 1.
        Assert.Contains(rule.nowClip, data.rule[1].clips);

        var scales = new List<float>();
        // Each 60 seconds of Unity time adds 0.1 to the scale, which stops at 1.5.
        for (int i = 0; i < 8; i++, GameTime.unityTime += 60) scales.Add(rule.UpdateGameScale());
        Assert.Equal(new[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.5f, 1.5f }, scales);
    }

    // Runs a clip of the rule data to its end: the units it spawned, in order, and the game time it took.
    static (List<string>, float) PlayClip(GeneratorBase.GeneratorType type, string file)
    {
        // The clip is loaded from the rule data's JSON file; its notify is the only signal of its
        // end.
        GeneratorBase clip = GeneratorBase.Load(type, GameUtils.LoadDataFromFile("Rule/" + file, "json", false));
        bool ended = false;
        var seen = new HashSet<int>();
        var names = new List<string>();
        clip.notify = () => ended = true;
        clip.OnStart();
        float start = GameTime.time;
        Until(() =>
        {
            clip.OnUpdate();
            // Units are counted once each by instance id; rising-score labels are left out.
            foreach (UnitBase u in Units.Where(u => !(u is UnitRisingScore) && seen.Add(u.GetInstanceID()))) names.Add(u.GetType().Name);
            return ended;
        }, 1200);
        return (names, GameTime.time - start);
    }

    [Fact]
    public void ASerialClipSpawnsItsUnitsInOrderAndARandomClipEndsAfterItsTotal()
    {
        Round();
        Player.playerBuff.ironTime = 30;
        var (names, time) = PlayClip(GeneratorBase.GeneratorType.Serial, "tv_serial");
        Assert.Equal(new[] { "UnitFalling", "UnitFalling", "UnitFalling", "UnitFlowerPot" }, names);
        // The waits sum to 4.7 seconds, with 0.1 allowed over.
        Assert.InRange(time, 0.5f + 1 + 1 + 1.2f + 1, 4.8f);   // a unit's time is the wait after it
        (_, time) = PlayClip(GeneratorBase.GeneratorType.Random, "easy_random");
        // 0.5 + 6 × 1.5 = 9.5 seconds, with 0.1 allowed over.
        Assert.InRange(time, 0.5f + 6 * 1.5f, 9.6f);
        TestGame.Do();
    }
}
