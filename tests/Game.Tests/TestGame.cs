using System;
using System.IO;
using UnityEngine;
using Xunit;

// Starts the game through the host's scene code, as `dotnet run --project host` does, and runs typed commands.
static class TestGame
{
    // A new save folder holding the given player (none: a new player), then the loader and the main scene.
    public static void Start(string playerJson = null)
    {
        // A fresh loop and save folder per start, so no earlier test's frames or saves carry over.
        PlayerLoop.Reset();
        Scenes.Setup(Directory.CreateTempSubdirectory("game-test").FullName);
        GameUtils.secretKey = GameUtils.StringToBytes(Scenes.SecretKey);
        if (playerJson != null)
        {
            GameUtils.SaveUserData("player", playerJson);
        }
        Scenes.Load();
        // 120 frames take the loader to the first screen.
        Commands.Frames(120);
    }

    // A saved non-new player (extra JSON fields after the counts), through the cover, the day's reward and the
    // start-up ad into the hall.
    public static void StartInHall(string playerFields = "")
    {
        Start("{\"isGreenHand\":false,\"lifeRecoverStamp\":" + DateTime.UtcNow.Ticks + playerFields + "}");
        Do("click CoverUI OnStartClick", "click DailyRewardPanel OnCloseClick");
        // The start-up ad isn't always shown, so it is closed only when active.
        if (UIController.Instance.GetUIScript<StartUpAD>().gameObject.activeSelf)
        {
            Do("click StartUpAD OnCloseClick");
        }
    }

    // Runs the commands; returns what they printed (show), failing on a command error or a game exception.
    public static string Do(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands)
        {
            Commands.Run(command, output);
        }
        // Command errors are printed as error:, game exceptions land in Debug.exceptions.
        Assert.DoesNotContain("error:", output.ToString());
        Assert.Empty(Debug.exceptions);
        return output.ToString();
    }
}
