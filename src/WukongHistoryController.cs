using UnityEngine;
using UnityEngine.UI;

public class WukongHistoryController : MonoBehaviour {
	// One slot a round, newest first: the colour's circle, and under it the symbol and the banker, tie or player icon.
	public Image[]	Colours;
	public Image[]	Symbols;
	public Image[]	PBTs;

	public void UpdateHistory(string history) {
		// Rounds are "symbol#colour#pbt" joined by '|'; an empty history splits into one empty round.
		string[] rounds = history.Split('|');
		for (int i = 0; i < Colours.Length; i++) {
			bool shown = i < rounds.Length && rounds[i] != string.Empty;
			Colours[i].gameObject.SetActive(shown);
			if (!shown)
				continue;

			string[] fields = rounds[i].Split('#');
			Symbols[i].sprite = WukongMainController.Instance.Icons[int.Parse(fields[0])];
			Colours[i].sprite = WukongMainController.Instance.ColorBackground[int.Parse(fields[1])];
			PBTs[i].sprite = WukongMainController.Instance.PBTIcons[int.Parse(fields[2])];
		}
	}
}
