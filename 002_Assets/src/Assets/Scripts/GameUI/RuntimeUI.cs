/*
 * In-run HUD: it throttles refreshes of score, distance, bonus progress, score targets and skill
 * tags, and it owns the pause, prop-offer, revive and tutorial child panels, registering them with
 * the UI controller. Game events toggle the bonus glow and hide the pause button during the
 * tutorial. Pausing pushes the pause panel; resuming pops it and runs a three-step countdown on
 * unscaled time before onGameResume fires. The end-of-run flow goes through the prop offer, then
 * to the revive panel or the end of the game.
 */
using UnityEngine;
using System.Collections.Generic;

public class RuntimeUI : GameUI {

	public UILabel scoreNumber;
	public UILabel distanceNumber;

	[Header("Bonus")]
	public UIProgressBar bonusProgressBar;
	public UILabel bonusProgressNumber;
	public TweenAlpha bonusGlow;

	[Header("SkillTag")]
	public SkillTagCtrl[] skillTag;
	[System.Serializable]
	public class SkillTagInfo{
		public string tag;
		public string sprite;
	}
	public SkillTagInfo[] tagInfo;
	Dictionary<string, SkillTagInfo> tagDict = new Dictionary<string, SkillTagInfo>();

	[Header("ScoreTarget")]
	public ScoreTargetUI[] scoreTarget;
	/// <summary>
	/// Alternates between 0 and 1, so the two scoreTarget widgets take turns.
	/// </summary>
	int nowScoreTargetID = 0;
	ScoreTargetUI nowScoreTarget;
	RuntimeData.RankData targetData;

	[Header("PausePanel")]
	public PausePanel pausePanel;
	public UIButton pauseButton;
	public GameObject pauseCountPanel;
	public UISprite pauseCountSprite;
	public TweenScale pauseCountTween;
	public GameUI.UICallback onGamePause;
	public GameUI.UICallback onGameResume;

	[Header("PropUsePanel")]
	public PropUsePanel propUsePanel;
	[Header("RevivePanel")]
	public RevivePanel revivePanel;

	[Header("GreenHand")]
	public GreenHandUI greenHandPanel;

	float lastUpdate = 0;
	public float updateInterval = 0.05f;

	int pauseCount = 0;
	bool isInPauseCount = false;
	float pauseCountTimePass = 0f;

	public override void InitUI ()
	{
		base.InitUI ();
		for (int cnt = 0; cnt < skillTag.Length; cnt++) {
			if(skillTag[cnt])
				skillTag[cnt].Init();
		}
		for (int cnt = 0; cnt < tagInfo.Length; cnt++) {
			// Dictionary.Add throws on a repeated key, so each tagInfo entry needs a distinct tag.
			tagDict.Add(tagInfo[cnt].tag, tagInfo[cnt]);
		}
		ui = UIController.Instance;
		ui.RegisterPanel (pausePanel);
		ui.RegisterPanel (propUsePanel);
		ui.RegisterPanel (revivePanel);
		ui.RegisterPanel (greenHandPanel);
		
		EventManager eventManager = GameController.Instance.gameEvent;
		eventManager.RegisterEvent ("BonusBegin", BeginBonus);
		eventManager.RegisterEvent ("BonusEnd", EndBonus);
		
		eventManager.RegisterEvent ("GreenHandBegin", delegate() {
			NGUITools.SetActive(pauseButton.gameObject, false);
		});
		eventManager.RegisterEvent ("GreenHandEnd", delegate() {
			NGUITools.SetActive(pauseButton.gameObject, true);
		});
		
	}

	public override void OnActive(){
		// Child panels start hidden; the tutorial panel stays active with every guide hidden.
		NGUITools.SetActive (pausePanel.gameObject, false);
		NGUITools.SetActive (propUsePanel.gameObject, false);
		NGUITools.SetActive (revivePanel.gameObject, false);
		NGUITools.SetActive (greenHandPanel.gameObject, true);
		greenHandPanel.HideAll ();
		NGUITools.SetActive (pauseButton.gameObject, true);
		
		InitScoreTarget ();
		ResetPauseCount ();
		
		EndBonus ();
		
		// With lastUpdate at 0, the direct Update call passes the interval check once Time.time
		// reaches updateInterval, so the labels fill in immediately.
		lastUpdate = 0;
		Update ();
	}

	void Update(){
		
		// The countdown ticks every frame, ahead of the throttle below.
		if (isInPauseCount) {
			UpdatePauseCount();
		}

		// At the default 0.05 seconds, labels refresh at most about twenty times a second.
		if (Time.time - lastUpdate < updateInterval)
			return;
		lastUpdate = Time.time;

		UpdateScore ();
		UpdateDistance ();
		UpdateBonus ();
		UpdateScoreTarget ();

		RuntimeData runtimeData = GameData.runtimeData;
		// Tags are redrawn only when runtime data marks them changed, and the flag is cleared
		// here.
		if(runtimeData.skillTagDirty){
			UpdateSkillTag(runtimeData.skillTag, runtimeData.skillTagCount);
			runtimeData.skillTagDirty = false;
		}
	}

	public void UpdateScore(){
		int score = GameData.runtimeData.score;
		if (scoreNumber) {
			// n0 adds group separators and no decimals, e.g. 12345 becomes 12,345 under an English
			// culture.
			scoreNumber.text = score.ToString("n0");
		}
	}
	public void UpdateDistance(){
		float distance = GameData.runtimeData.distance;
		if (distanceNumber) {
			distanceNumber.text = distance.ToString("n0");
		}
	}
	public void UpdateBonus(){
		float bonusProgress = 0f;
		// E.g. 15 of 60 coins gives 0.25, shown as a whole percentage of 25; progress past the
		// requirement is clamped to 1.
		bonusProgress = Mathf.Clamp01((float)GameData.runtimeData.bonusCoinCount / (float)GameData.runtimeData.bonusCoinNeed);
		if(bonusProgressBar){
			bonusProgressBar.value = bonusProgress;
		}
		if(bonusProgressNumber){
			bonusProgressNumber.text = bonusProgress.ToString("p0");
		}
	}
	public void BeginBonus(){
		if (bonusGlow) {
			bonusGlow.PlayForward ();
		}
	}
	public void EndBonus(){
		if (bonusGlow) {
			// Snaps the glow back to its start value and disables the tween so it stops animating.
			bonusGlow.value = bonusGlow.from;
			bonusGlow.enabled = false;
		}
	}

	/// <summary>
	/// The first count tags are shown and the rest hidden, and all of them animate only when count
	/// fills every slot: with 3 slots, count 2 shows two still tags and count 3 shows three
	/// animating. An unknown tag leaves the sprites unchanged.
	/// </summary>
	public void UpdateSkillTag(string tag, int count){
		SkillTagInfo info = null;
		if (skillTag != null && skillTag.Length > 0) {
			tagDict.TryGetValue(tag, out info);
		}

		for(int cnt = 0; cnt < skillTag.Length;cnt++){
			if(cnt < count){
				skillTag[cnt].Hide(false);
				if(info != null){
					skillTag[cnt].SetSprite(info.sprite);
				}
			}else{
				skillTag[cnt].Hide(true);
			}
		}

		if (count >= skillTag.Length) {
			PlaySkillTag();
		}else{
			StopSkillTag();
		}
	}
	public void PlaySkillTag(){
		for(int cnt = 0;cnt < skillTag.Length;cnt++){
			skillTag[cnt].Play();
		}
	}
	public void StopSkillTag(){
		for(int cnt = 0;cnt < skillTag.Length;cnt++){
			skillTag[cnt].Stop();
		}
	}

	public void UpdateScoreTarget(){
		if (targetData == null)
			return;

		int score = GameData.runtimeData.score;

		// pass score target
		if (score >= targetData.score) {
			MoveNextScoreTarget();
		} else {
			if(nowScoreTarget != null){
				nowScoreTarget.UpdateUI ();
			}
		}
	}
	public void MoveNextScoreTarget(){
		targetData = GameData.runtimeData.MoveNextRankData ();

		if (nowScoreTarget != null) {
			nowScoreTarget.Hide(true);
		}

		// A null result means there is no further target: the current one stays hidden and
		// targetData stays null, which stops UpdateScoreTarget.
		if (targetData != null) {
			// InitScoreTarget sets 0, so the first target lands in scoreTarget[1], the next in
			// scoreTarget[0], and so on.
			nowScoreTargetID ^= 1;
			nowScoreTarget = scoreTarget[nowScoreTargetID];
			nowScoreTarget.SetTargetData (targetData);
			nowScoreTarget.InitUI ();
			nowScoreTarget.Show ();
		}
	}



	public void InitScoreTarget(){
		nowScoreTargetID = 0;
		nowScoreTarget = null;
		targetData = null;
		
		scoreTarget [0].Hide (false);
		scoreTarget [1].Hide (false);

		MoveNextScoreTarget ();
	}



	public void OnBackClick(){
		// can not pause when revive ui is showed
		if (NGUITools.GetActive (revivePanel))
			return;

		// can not pause when pause ready count is going
		if (isInPauseCount)
			return;

		if (!NGUITools.GetActive (pausePanel)) {
			PauseGame();
		} else if(NGUITools.GetActive(pausePanel)){
			ResumeGame();
		}
	}



	public void PauseGame(){

		// Listeners run before the pause panel is pushed, and any running countdown is cancelled
		// afterwards.
		if (onGamePause != null) {
			onGamePause();
		}

		ui.PushAndActivePanel<PausePanel> (false);
		
		ResetPauseCount ();
	}
	public void ResumeGame(){

		// Resuming is deferred: the panel closes now, but onGameResume fires only when the
		// countdown reaches 0.
		ui.PopAndInactivePanel<PausePanel> ();


		isInPauseCount = true;
		pauseCount = 3;
		ResumeWaitStep (pauseCount);
		pauseCountTimePass = 0f;
	}

	void UpdatePauseCount(){
		// Unscaled time keeps counting while Time.timeScale is 0. Subtracting one second keeps the
		// overshoot, e.g. 1.03 leaves 0.03 toward the next step, so the three steps take about
		// three seconds.
		pauseCountTimePass += Time.unscaledDeltaTime;
		if (pauseCountTimePass > 1f) {
			pauseCountTimePass --;
			pauseCount --;
			ResumeWaitStep(pauseCount);
		}
	}
	void ResumeWaitStep(int step){
		// Steps 3, 2 and 1 set the digit sprite and replay the scale tween below; 0 ends the
		// countdown and returns before reaching the tween.
		switch(step){
		case 3:
			if(pauseCountPanel){
				NGUITools.SetActive(pauseCountPanel, true);
			}
			if(pauseCountSprite){
				pauseCountSprite.spriteName = "3";
			}
			break;
		case 2:
			if(pauseCountSprite){
				pauseCountSprite.spriteName = "2";
			}
			break;
		case 1:
			if(pauseCountSprite){
				pauseCountSprite.spriteName = "1";
			}
			break;
		case 10086:
			break;
		case 0:
			ResetPauseCount();
			isInPauseCount = false;
			if (onGameResume != null) {
				onGameResume();
			}
			return;
		default:
			return;
		}

		if(pauseCountSprite){
			pauseCountSprite.enabled = true;
		}
		if(pauseCountTween){
			pauseCountTween.ResetToBeginning();
			pauseCountTween.PlayForward();
		}
	}

	public void ResetPauseCount(){
		if(pauseCountPanel){
			NGUITools.SetActive(pauseCountPanel, false);
		}
		isInPauseCount = false;
	}

	public void ShowStartDashPanel(){
		// Edits the panel's shared data in place; a slot gets its id only if the player owns at
		// least one of that prop, and otherwise -1 hides it.
		PropUsePanel.Data data = propUsePanel.data;

		PlayerData playerData = GameData.playerData;
		GameConfig_Prop config = GameData.gameConfig.prop;
		
		int itemA = (int)GameConfig_Prop.PropType.StartDashShort;
		if (playerData.GetPropCount (itemA) > 0) {
			data.itemA = itemA;
			data.itemAIcon = config.GetIcon(itemA);
		} else {
			data.itemA = -1;
		}
		int itemB = (int)GameConfig_Prop.PropType.StartDashLong;
		if (playerData.GetPropCount (itemB) > 0) {
			data.itemB = itemB;
			data.itemBIcon = config.GetIcon(itemB);
		} else {
			data.itemB = -1;
		}

		data.isShowAddition = true;
		data.scoreAddition = GameData.runtimeData.scoreAddition;
		data.coinAddition = GameData.runtimeData.coinAddition;

		// Nothing follows a timeout here; the panel just hides.
		propUsePanel.onTimeEnd = null;

		propUsePanel.InitData ();
		propUsePanel.Show (true);
	}

	public void ShowEndDashPanel(){
		PropUsePanel.Data data = propUsePanel.data;
		
		PlayerData playerData = GameData.playerData;
		GameConfig_Prop config = GameData.gameConfig.prop;
		RuntimeData runtimeData = GameData.runtimeData;
		
		int itemA = (int)GameConfig_Prop.PropType.DeathDash;
		// Each end-of-run prop is offered only if it is owned and not already used this run.
		if (playerData.GetPropCount (itemA) > 0 && !runtimeData.deathDashUse) {
			data.itemA = itemA;
			data.itemAIcon = config.GetIcon(itemA);
		} else {
			data.itemA = -1;
		}
		int itemB = (int)GameConfig_Prop.PropType.Revive;
		if (playerData.GetPropCount (itemB) > 0 && !runtimeData.reviveUse) {
			data.itemB = itemB;
			data.itemBIcon = config.GetIcon(itemB);
		} else {
			data.itemB = -1;
		}

		data.isShowAddition = false;

		// With nothing to offer, the prop panel is skipped. Otherwise the revive step follows only
		// on timeout, since a prop click hides the panel without firing onTimeEnd.
		if (data.itemA < 0 && data.itemB < 0) {
			ShowRevivePanel ();
		} else {
			propUsePanel.onTimeEnd = ShowRevivePanel;

			propUsePanel.InitData ();
			propUsePanel.Show (true);
		}
	}

	public void ShowRevivePanel(){
		RuntimeData runtimeData = GameData.runtimeData;
		// A revive costing 0 or less ends the game instead of being offered.
		if (runtimeData.GetNowReviveCost () > 0) {
			ui.PushAndActivePanel<RevivePanel>(false);
		} else {
			GameMain.Instance.OnGameEnd();
		}
	}
}
