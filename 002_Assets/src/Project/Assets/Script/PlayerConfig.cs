/*
 * Keeps the player's sound and music mute and volume settings, saved as JSON under their own key
 * through GameUtils, and Init pushes them to AudioCenter. LoadFromLocal turns a null save into an
 * empty string before deserializing, and Deserialize returns a new instance with volume 1 and
 * nothing muted when parsing yields null.
 */
using UnityEngine;

public class PlayerConfig
{

    public bool soundMute;
    public bool bgmMute;

    public float soundVolume = 1.0f;
    public float bgmVolume = 1.0f;

    public void SaveToLocal()
    {
        GameUtils.SaveUserData("config", Serialize());
    }

    public void ClearLocalData()
    {
        GameUtils.SaveUserData("config", string.Empty);
        LoadFromLocal();
    }

    public static PlayerConfig LoadFromLocal()
    {
        string data = GameUtils.LoadUserData("config");
        if (null == data)
        {
            data = string.Empty;
        }
        return Deserialize(data);
    }

    public string Serialize()
    {
        return LitJson.JsonMapper.ToJson(this);
    }

    public static PlayerConfig Deserialize(string data)
    {
        PlayerConfig playerConfig = LitJson.JsonMapper.ToObject<PlayerConfig>(data);
        if (null == playerConfig)
        {
            playerConfig = new PlayerConfig();
        }
        return playerConfig;
    }

    /// <summary>
    /// For both music and sound, the volume is applied before the mute state.
    /// </summary>
    public void Init()
    {
        AudioCenter.UpdateBGMVolume(bgmVolume);
        AudioCenter.MuteBGM(bgmMute);

        AudioCenter.UpdateSoundVolume(soundVolume);
        AudioCenter.MuteSound(soundMute);
    }

}
