/*
 * Checks that PlayerData's coin payments and earnings reach the local save and that clearing
 * empties both memory and disk. The data path, key and JSON mapper are set before any PlayerData
 * is made.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayerDataTests
{
    [Fact]
    public void PayingAndEarningCoinsIsSavedAndShortPaymentsAreRefused()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game-test").FullName;
        GameUtils.secretKey = GameUtils.StringToBytes("test");
        GameUtils.RegisterUnityJsonMapper();
        PlayerData player = new PlayerData();

        player.Earn(GameConfig.TradeType.Coin, 500);
        Assert.Equal(200, player.Pay(GameConfig.TradeType.Coin, 300));
        // 500 earned less 300 leaves 200; a second 300 would leave -100, which Pay returns while
        // keeping 200.
        Assert.Equal(-100, player.Pay(GameConfig.TradeType.Coin, 300));

        Assert.Equal(200, player.coinCount);
        Assert.Equal(200, PlayerData.LoadFromLocal().coinCount);

        player.ClearLocalData();
        player.SaveToLocal();
        Assert.Equal(0, player.coinCount);
        Assert.Equal(0, PlayerData.LoadFromLocal().coinCount);
    }
}
