/*
 * A bet spot on the Wukong bet screen. Each press adds one chip if credit and both limits allow,
 * and a winning spot pays its bet times the rate shown on its label. BetScreen and ResultScreen
 * switch it between open and locked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WuKongBetButton : MonoBehaviour, IEventSystemHandler, IPointerDownHandler {
	public Text		PayRate;
	public Text		TextBet;

	private float	bet = 0;
	private bool	win = false;

	public void OnPointerDown(PointerEventData eventData) {
		if (!GetComponent<Button>().interactable)
			return;

		WukongMainController main = WukongMainController.Instance;
		if (!main.EnoughCredit()) {
			ErrorNoticeController.Instance.DisplayError("You don't have enough credit to bet.");
			return;
		}
		// A chip goes on only whole: the slot's and the table's limits both have to hold it.
		if (bet + main.CurrentChipValue > main.MaxBetPerSlot || main.GetTotalBet() + main.CurrentChipValue > main.MaximumBet)
			return;

		bet += main.CurrentChipValue;
		ShowBet();
		main.UpdateTotalBet(1);
	}

	public float GetPayRate() {
		// Throws if the label is not a number.
		return float.Parse(PayRate.text);
	}

	public float GetBet() {
		return bet;
	}

	public void ClearBet() {
		bet = 0;
		ShowBet();
	}

	void Rebet(float v) {
		bet = v;
		ShowBet();
	}

	public void BetScreen() {
		ClearBet();
		win = false;
		GetComponent<Image>().sprite = WukongMainController.Instance.BetTextBackground[0];
		GetComponent<Button>().interactable = true;
	}

	public void ResultScreen() {
		GetComponent<Button>().interactable = false;
	}

	public void Win() {
		win = true;
		GetComponent<Image>().sprite = WukongMainController.Instance.BetTextBackground[1];
	}

	public float GetWin() {
		// A bet of 30 on a rate of 24 pays 720; a spot that did not win pays 0.
		return win ? bet * GetPayRate() : 0;
	}

	void ShowBet() {
		TextBet.text = bet.ToString();
		// The bet label is hidden while the bet is 0.
		TextBet.gameObject.SetActive(bet > 0);
	}
}
