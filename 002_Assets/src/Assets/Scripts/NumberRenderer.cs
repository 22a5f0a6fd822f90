using UnityEngine;

// Shows a number (as text) with an alpha, on its label when it has one.
public class NumberRenderer : MonoBehaviour {

	public UILabel label;
	public string number = string.Empty;
	public float alpha = 1f;

	public void SetNumber(string number) {
		this.number = number;
		if (label) {
			label.text = number;
		}
	}

	public void SetAlpha(float alpha) {
		this.alpha = alpha;
		if (label) {
			Color color = label.color;
			color.a = alpha;
			label.color = color;
		}
	}
}
