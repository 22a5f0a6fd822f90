/*
 * These tests check the game's data helpers without running a frame: GameConfig read from the
 * repository's Resources folder, CSVReader on a hand-written table, GameUtils time and date
 * functions, save files that must not hold their text in plain form, and EventManager dispatch by
 * name. Two tests set process-wide statics (Resources.root, Application.persistentDataPath,
 * GameUtils.secretKey), and those values stay set for any later test in the same run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The rules under the game's own missing classes: CSV reading, time intervals and date stamps,
// the obscured save files, the event bus.
public class CoreRulesTests
{
    /// <summary>
    /// This walks up the parent folders from the test output folder until one holds Game.sln. At
    /// the filesystem root GetDirectoryName gives null and Path.Combine then throws, so the tests
    /// must run from inside the repository.
    /// </summary>
    static string RepoRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Game.sln")))
        {
            dir = Path.GetDirectoryName(dir);
        }
        return dir;
    }

    [Fact]
    public void GameConfigReadsTheGamesOwnCsvsWithTypedCells()
    {
        Resources.root = Path.Combine(RepoRoot(), "002_Assets", "src", "Assets", "Resources");
        GameConfig config = GameConfig.LoadFromLocal();
        config.Load();

        Assert.Equal(6, config.role.roleDatas.Count);
        Assert.Equal((int)GameConfig_Role.RoleType.ComingSoon, config.role.roleDatas[5].id);
        Assert.Equal(7.8f, config.role.maxLvData.ironBuffTime);
        Assert.False(config.role.roleDatas[0].isNeedBuy);
        Assert.Equal(GameConfig.TradeType.Coin, config.role.roleDatas[1].costType);
        Assert.Equal(9, config.dailyReward.rewardDatas.Count);
        // A key that is present gives its English text, and a missing key comes back as the key
        // itself.
        Assert.Equal("Invite friends", config.language.GetString("fb_invite_friends_title"));
        Assert.Equal("no_such_key", config.language.GetString("no_such_key"));
    }

    [Fact]
    public void CsvCellsMayBeQuotedAndNumbersComeBackAsNumbers()
    {
        // The table has a CRLF header and a blank line that is skipped. It also has a quoted cell
        // holding a comma and doubled quotes, and LF-ended rows. A cell such as 1.5 comes back as
        // a float, -3 as an int, and an empty cell as an empty string.
        List<Dictionary<string, object>> rows = CSVReader.Read("KEY,en,n\r\n\r\na,\"one, \"\"two\"\"\",1.5\nb,,-3\n");

        Assert.Equal(2, rows.Count);
        Assert.Equal("one, \"two\"", rows[0]["en"]);
        Assert.Equal(1.5f, rows[0]["n"]);
        Assert.Equal(-3, rows[1]["n"]);
        Assert.Equal("", rows[1]["en"]);
    }

    [Fact]
    public void TimeIntervalsAndDateStamps()
    {
        long now = DateTime.UtcNow.Ticks;
        long hour = TimeSpan.TicksPerHour;

        Assert.True(GameUtils.IsNowInTimeInterval(new TimeInterval(now - hour, now + hour)));
        // An end of 0 leaves the interval open, so a start one hour ago still counts as now.
        Assert.True(GameUtils.IsNowInTimeInterval(new TimeInterval(now - hour, 0)));
        Assert.False(GameUtils.IsNowInTimeInterval(new TimeInterval(now + hour, now + 2 * hour)));
        Assert.False(GameUtils.IsNowInTimeInterval(new TimeInterval(now - 2 * hour, now - hour)));
        // 86400 seconds after the Unix epoch is exactly one day later, returned as .NET ticks.
        Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).Ticks, GameUtils.ConvertEpochTimeToTicks(86400));
        // The stamp is the date as the integer yyyyMMdd, and the time span text is days, then
        // hh:mm:ss.
        Assert.Equal(20261231, GameUtils.GetDateStamp(new DateTime(2026, 12, 31)));
        Assert.Equal("2d 03:04:05", GameUtils.GetTimeSpanDesc(new TimeSpan(2, 3, 4, 5)));
    }

    [Fact]
    public void UserDataIsObscuredOnDiskAndAbsentKeysReadEmpty()
    {
        // The save goes to a fresh temporary folder, so the test never reads or overwrites a real
        // save.
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game-test").FullName;
        GameUtils.secretKey = GameUtils.StringToBytes("key");

        GameUtils.SaveUserData("config", "{\"soundMute\":true}");

        Assert.Equal("{\"soundMute\":true}", GameUtils.LoadUserData("config"));
        // The file is named after the key plus .dat, and its text must not contain the plain JSON.
        Assert.DoesNotContain("soundMute", File.ReadAllText(Path.Combine(Application.persistentDataPath, "config.dat")));
        Assert.True(string.IsNullOrEmpty(GameUtils.LoadUserData("events")));
    }

    [Fact]
    public void EventsReachEveryListenerOfTheirName()
    {
        EventManager events = new EventManager();
        List<string> heard = new List<string>();
        // Listeners run in the order they were registered. A name nobody registered, like Unknown,
        // does nothing and does not throw.
        events.RegisterEvent("GameEnd", () => heard.Add("task"));
        events.RegisterEvent("GameEnd", () => heard.Add("rank"));
        events.RegisterEvent("BonusEnd", () => heard.Add("bonus"));

        events.ToggleEvent("GameEnd");
        events.ToggleEvent("Unknown");

        Assert.Equal(new[] { "task", "rank" }, heard);
    }
}
