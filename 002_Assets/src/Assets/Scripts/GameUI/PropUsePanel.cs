/*
 * Timed prop-offer panel: callers fill data, call InitData to lay out up to two prop slots and the
 * bonus labels, then call Show(true) to start the countdown. Update drains both time bars over
 * data.time seconds, and on expiry it hides the panel and fires onTimeEnd. Clicking a prop spends
 * it and hides the panel at once without firing onTimeEnd.
 */
using UnityEngine;

public class PropUsePanel : GameUI {
	[System.Serializable]
	public class PropBlock{
		public UISprite prop;
		public UIProgressBar timeBar;
		public UISprite propIcon;
	}
	[System.Serializable]
	public class Data{
		public float scoreAddition = 0;
		public float coinAddition = 0;
		public float time = 3f;
		/// <summary>
		/// A negative item id marks the slot as empty, and InitData hides it.
		/// </summary>
		public int itemA = -1;
		public string itemAIcon = string.Empty;
		public int itemB = -1;
		public string itemBIcon = string.Empty;
		public bool isShowAddition = true;
	}

	public UIPanel panel;
	public TweenAlpha tween;
	public PropBlock propA;
	public PropBlock propB;
	public UISprite additionPanel;
	public UILabel scoreAdditionLabel;
	public UILabel coinAdditionLabel;
	public GameUI.UICallback onTimeEnd;

	public Data data = new Data();

	bool isActive;
	float passTime;

	int propCount;

	public void InitData(){
		propA.prop.gameObject.SetActive (false);
		propB.prop.gameObject.SetActive (false);
		propCount = 0;

		// Ends up as the last filled slot, which is the only one when exactly one item is set.
		PropBlock propBlock = null;
		if (data.itemA >= 0) {
			propBlock = propA;
			propBlock.prop.gameObject.SetActive (true);
			propBlock.propIcon.spriteName = data.itemAIcon;
			propCount++;
		}
		if (data.itemB >= 0) {
			propBlock = propB;
			propBlock.prop.gameObject.SetActive (true);
			propBlock.propIcon.spriteName = data.itemBIcon;
			propCount++;
		}

		// One prop is centred at x 0; two sit at x -100 and 100, both taking propA's y and z.
		if (propCount == 1) {
			Vector3 pos = propBlock.prop.transform.localPosition;
			pos.x = 0;
			propBlock.prop.transform.localPosition = pos;
			
		} else if (propCount == 2) {
			propA.prop.gameObject.SetActive (true);
			propB.prop.gameObject.SetActive (true);
			Vector3 pos = propA.prop.transform.localPosition;
			pos.x = -100;
			propA.prop.transform.localPosition = pos;
			pos.x = 100;
			propB.prop.transform.localPosition = pos;
		}

		if (data.isShowAddition) {
			additionPanel.gameObject.SetActive (true);
			// Rounded to a whole percent, e.g. 12.6 becomes +13%.
			scoreAdditionLabel.text = string.Format ("+{0}%", Mathf.RoundToInt (data.scoreAddition));
			coinAdditionLabel.text = string.Format ("+{0}%", Mathf.RoundToInt (data.coinAddition));
		} else {
			additionPanel.gameObject.SetActive (false);
		}
	}

	public void Show(bool isShow, bool useTween = true){
		if (isShow) {
			passTime = 0;
			isActive = true;
			panel.gameObject.SetActive (true);
			if (useTween && tween) {
				// Clearing drops any hide callback left by an earlier reverse play, so it cannot
				// deactivate the panel after it reopens.
				tween.onFinished.Clear();
				tween.PlayForward ();
			} else {
				panel.alpha = 1f;
			}
		}else{
			isActive = false;
			if(useTween && tween){
				tween.SetOnFinished(new EventDelegate.Callback(delegate() {
					panel.gameObject.SetActive (false);
				}));
				tween.PlayReverse ();
			}else{
				panel.gameObject.SetActive (false);
			}
		}
	}

	void Update(){
		if (!isActive)
			return;

		passTime += Time.deltaTime;
		// E.g. with time 3, after 1.5 seconds both bars read 0.5.
		float percent = passTime / data.time;
		if (percent >= 1) {
			// remove
			Show (false);
			if(onTimeEnd != null){
				onTimeEnd();
			}
		}

		if (propA.timeBar) {
			propA.timeBar.value = 1f - percent;
		}
		if (propB.timeBar) {
			propB.timeBar.value = 1f - percent;
		}
	}

	public void OnPropAClick(){
		UseProp (data.itemA);
		Show (false, false);
	}
	public void OnPropBClick(){
		UseProp (data.itemB);
		Show (false, false);
	}

	public void UseProp(int id){
		// Clicks call this before Show(false, false), so isActive is still true; once the timer
		// has expired it is false and nothing is spent.
		if (!isActive)
			return;
		GamePlayer.Instance.UseProp (id);
		
		PlayerData playerData = GameData.playerData;
		playerData.SetPropCount (id, playerData.GetPropCount (id) - 1);

		GameMain.analytics.UseItem ("prop_" + id.ToString(), 1, 0);
		
		playerData.SaveToLocal ();
	}
}
