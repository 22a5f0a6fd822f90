/*
 * Maps a reward's type to an icon name through the prop config dictionary; a type with no entry
 * yields an empty string.
 */
using UnityEngine;

public class RewardData
{
    public int rewardType = 0;
    public int rewardValue = 0;

    public string GetSprite()
    {
        GameConfig_Prop gameconfig_prop = GameData.gameConfig.prop;
        GameConfig_Prop.Data gameconfig_prop_data = null;

        gameconfig_prop.propDict.TryGetValue(rewardType, out gameconfig_prop_data);
        if (gameconfig_prop_data == null)
        {
            return string.Empty;
        }

        return gameconfig_prop_data.icon;
    }
}
