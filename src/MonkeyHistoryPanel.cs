/*
 * Holds the references one history row needs: its index label, per-bet holders, result and payout
 * texts, and jackpot display.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonkeyHistoryPanel : MonoBehaviour
{
	public Text	 		Index;

	public GameObject[] Holder;
	public Text[] 		Result;
	public Text[] 		Payout;

	public Text			Jackpot;
	public GameObject	JackpotLabel;
}
