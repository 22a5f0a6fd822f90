/*
 * Shows the next rank's name and the score still needed against the run's score; SetTargetData
 * must come before InitUI, which reads the data's name. Hide(true) starts a fade that Update
 * drives, and Show cancels it.
 */
using UnityEngine;

// Shows the next rank to beat in a run: its name and the score still needed; hides at once or fading out.
public class ScoreTargetUI : MonoBehaviour {

	public UILabel nameLabel;
	public UILabel scoreLabel;
	public float hideTime = 0.3f;

	RuntimeData.RankData targetData;
	/// <summary>
	/// Negative means no fade is running.
	/// </summary>
	float hideTimePass = -1f;

	public void SetTargetData(RuntimeData.RankData data){
		targetData = data;
	}

	public void InitUI(){
		if (nameLabel) {
			nameLabel.text = targetData.name;
		}
		UpdateUI ();
	}

	public void Show(){
		hideTimePass = -1f;
		SetAlpha (1f);
		NGUITools.SetActive (gameObject, true);
	}

	public void Hide(bool animated){
		// An inactive object gets no Update, so it is hidden at once instead.
		if (animated && NGUITools.GetActive (gameObject)) {
			hideTimePass = 0f;
		} else {
			hideTimePass = -1f;
			NGUITools.SetActive (gameObject, false);
		}
	}

	public void UpdateUI(){
		if (scoreLabel && targetData != null) {
			// Clamped, so a passed target shows 0: target 5000 with score 6200 gives 0, not -1200.
			int need = Mathf.Max (0, targetData.score - GameData.runtimeData.score);
			scoreLabel.text = need.ToString ("n0");
		}
	}

	void Update(){
		if (hideTimePass < 0f)
			return;
		hideTimePass += Time.unscaledDeltaTime;
		if (hideTimePass >= hideTime) {
			Hide (false);
		} else {
			// With hideTime 0.3, after 0.15 s the alpha is 0.5.
			SetAlpha (1f - hideTimePass / hideTime);
		}
	}

	void SetAlpha(float alpha){
		UILabel[] labels = { nameLabel, scoreLabel };
		for (int i = 0; i < labels.Length; i++) {
			if (labels[i]) {
				Color color = labels[i].color;
				color.a = alpha;
				labels[i].color = color;
			}
		}
	}
}
