/*
 * Shows "+time" with font size 40 plus 5 per unit, so +2 is 50.
 */
using UnityEngine;

public class ExtraTimeEffect : MonoBehaviour {
	public UILabel label;

	public void SetTime(int time) {
		label.text = string.Format("+{0}", time);
		label.fontSize = 40 + (time * 5);
	}
}
