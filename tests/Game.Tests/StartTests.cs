/*
 * Starts the game through the host's scene code and checks its first screens. A returning player
 * with a save passes the loader and cover into the hall, which shows their counts and the daily
 * reward; a new player goes straight into the green-hand round, whose end is saved.
 */
using System;
using UnityEngine;
using Xunit;

// The start: the game started through the host's scene code, as `dotnet run --project host` starts it.
public class StartTests
{
    [Fact]
    public void ASavedPlayerGetsTheCoverThenTheHallWithTheirCountsAndTheDailyReward()
    {
        PlayerLoop.Reset();
        Scenes.Setup(System.IO.Directory.CreateTempSubdirectory("game-start").FullName);
        GameUtils.secretKey = GameUtils.StringToBytes(Scenes.SecretKey);
        // Saved before Scenes.Load so the game reads it at start; the stamp is now.
        GameUtils.SaveUserData("player", "{\"isGreenHand\":false,\"coinCount\":1234,\"diamondCount\":56,\"lifeCount\":7,"
            + "\"lifeRecoverStamp\":" + DateTime.UtcNow.Ticks + "}");

        Scenes.Load();
        Commands.Frames(2);
        // Two frames in, the loader stands at 30 %.
        Assert.Contains("loadingLabel: Loading...30.0%", Commands.Show());
        Commands.Frames(120);
        Assert.StartsWith("[CoverUI]", Commands.Show());

        string hall = TestGame.Do("click CoverUI OnStartClick", "show");
        Assert.Contains("[HallUI]", hall);
        Assert.Contains("coinCountLabel: 1,234", hall);
        Assert.Contains("diamondCountLabel: 56", hall);
        Assert.Contains("lifeCountLabel: 7", hall);
        Assert.Contains("[DailyRewardPanel]", hall);
        Assert.Contains("Day1/dayLabel: Day 1", hall);
    }

    [Fact]
    public void ANewPlayerGetsTheGreenHandRoundAndItsEndIsSaved()
    {
        TestGame.Start();
        Assert.True(GameData.playerData.isGreenHand);
        Assert.Contains("[RuntimeUI]", TestGame.Do("show"));

        // 1500 held frames play the green-hand round to its end.
        TestGame.Do("hold 1500");

        Assert.False(PlayerData.LoadFromLocal().isGreenHand);
    }
}
