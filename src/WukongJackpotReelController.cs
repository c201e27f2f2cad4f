using UnityEngine;
using UnityEngine.UI;

public class WukongJackpotReelController : MonoBehaviour {
	public Text		Digit;

	public void AssignResult(int value, float seconds) {
		// Three turns of the ten digits, slowing down onto the value.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 30 + value, "time", seconds, "easetype", iTween.EaseType.easeOutSine, "onupdate", "ShowDigit"));
	}

	void ShowDigit(float v) {
		Digit.text = ((int)v % 10).ToString();
	}
}
