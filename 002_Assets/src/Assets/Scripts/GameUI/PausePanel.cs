/*
 * Pause menu: activation redraws the sound and music icons from the stored mute flags and shows
 * the ad bar for players who have not purchased, and deactivation hides the bar. The toggle
 * buttons invert the current flag through AudioCenter and then redraw, while retry and return hand
 * off to GameMain.
 */
using UnityEngine;

public class PausePanel : GameUI {
	public UISprite soundSprite;
	public string soundIcon;
	public string soundOffIcon;
	
	public UISprite bgmSprite;
	public string bgmIcon;
	public string bgmOffIcon;

	public override void OnActive ()
	{
		base.OnActive ();

		UpdateSprite ();

		if (!GameData.playerData.isPurchased) {
			GameMain.ad.ShowADBar ();
		}
	}
	public override void OnInactive ()
	{
		base.OnInactive ();
		GameMain.ad.HideADBar ();
	}

	/// <summary>
	/// Picks the on or off icon name for each flag; a sprite left unassigned is skipped.
	/// </summary>
	void UpdateSprite(){
		if(soundSprite){
			bool soundOff = GameData.playerConfig.soundMute;
			if (!soundOff) {
				soundSprite.spriteName = soundIcon;
			}else{
				soundSprite.spriteName = soundOffIcon;
			}
		}
		if(bgmSprite){
			bool bgmOff = GameData.playerConfig.bgmMute;
			if (!bgmOff) {
				bgmSprite.spriteName = bgmIcon;
			}else{
				bgmSprite.spriteName = bgmOffIcon;
			}
		}
	}

	public void SwitchBGMMute(){
		bool isMute = GameData.playerConfig.bgmMute;
		AudioCenter.MuteBGM (!isMute);
		UpdateSprite ();
	}

	public void SwitchSoundMute(){
		bool isMute = GameData.playerConfig.soundMute;
		AudioCenter.MuteSound (!isMute);
		UpdateSprite ();
	}
	
	public void OnRetryClick(){
		GameMain.Instance.OnGameRetry ();
	}

	public void OnReturnClick(){
		GameMain.Instance.OnGameReturn ();
	}
}
