using UnityEngine;
using UnityEngine.UI;

public class WuKongSpinIcon : MonoBehaviour {
	public GameObject	Mask;
	public Image		Icon;
	public Image		Background;
	public Text			Rate;

	public void Reset() {
		HideMask(true);
		IsResult(0);
	}

	// true dims the icon under its mask, false lights it.
	void HideMask(bool b) {
		Mask.SetActive(b);
	}

	// 1 puts the win circle behind the icon the spin stopped on, 0 the plain one.
	void IsResult(int i) {
		Background.sprite = WukongMainController.Instance.SpinCircleWinBackground[i];
	}

	void ChangePBTIcon(int i) {
		Icon.sprite = WukongMainController.Instance.PBTIcons[i];
	}

	// {symbol, colour, pay rate} of the winning icon.
	void SetWinProperties(string[] p) {
		Icon.sprite = WukongMainController.Instance.Icons[int.Parse(p[0])];
		Background.sprite = WukongMainController.Instance.ColorBackground[int.Parse(p[1])];
		Rate.text = p[2];
	}
}
