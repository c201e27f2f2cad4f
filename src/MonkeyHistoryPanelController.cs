/*
 * Shows a history string as a vertical stack of rows, reusing row objects and creating one only
 * when the list runs short. Rounds are separated by '|', bets within a round by ',', and fields
 * within a bet by '_': two numbers, a payout and a jackpot amount. Each bet's holder is reset to y
 * 0 and then bobbed up and down by a ping-pong tween. CheckWidth, ScrollEnd and ScrollRestart form
 * a repeating horizontal scroll when the content is wider than this rect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MonkeyHistoryPanelController : MonoBehaviour
{
	public GameObject 			PanelPrefab;

	public GameObject			Title;

	public int					Delay;
	public int					ScrollSpeed;

	private List<MonkeyHistoryPanel> historyList;

	private float width;

	public MonkeyHistoryPanelController() { }
	
	public void UpdateHistory(string history)
	{
		Title.SetActive (true);
		if (historyList == null)
						historyList = new List<MonkeyHistoryPanel>();
		
		float panelHeight = PanelPrefab.GetComponent<RectTransform>().rect.height;

		// Drops entries shorter than three characters, such as the empty string after a trailing
		// '|', before indexing.
		string [] rounds = System.Array.FindAll(history.Split('|'), s => s.Length >= 3);
		for(int i = 0; i < rounds.Length; i++)
		{
			if(rounds[i].Length < 3) 
				continue;

			string [] bets = rounds[i].Split(',');
			
			// Row i exists only if an earlier call created it. Rows beyond the new round count are
			// left as they were.
			if(i == historyList.Count)
			{
				GameObject panel = Instantiate(PanelPrefab);
				panel.transform.SetParent(gameObject.transform);
				panel.transform.localScale = new Vector3(1,1,1);
				panel.transform.localPosition = Vector3.zero;
				historyList.Add(panel.GetComponent<MonkeyHistoryPanel>());
			}

			// small hack fix flickering issue
			historyList[i].gameObject.SetActive(true);

			historyList[i].Index.text = (i + 1).ToString();
			
			// Stopping the row's tweens and setting each holder's y to 0 keeps a reused row from
			// starting at a mid-animation offset.
			iTween.Stop(historyList[i].gameObject, true);
			for(int j = 0; j < historyList[i].Holder.Length; j++)
			{
				historyList[i].Holder[j].GetComponent<RectTransform>().anchoredPosition = new Vector2(historyList[i].Holder[j].GetComponent<RectTransform>().anchoredPosition.x, 0); 
			}
			
			// Rows stack downward one panel height apart; for example, row 2 sits at y
			// -2*panelHeight.
			historyList[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, i*-panelHeight);

			for(int j = 0; j < bets.Length; j++)
			{
				string [] data = bets[j].Split('_');
				// Shows the larger number first, so "3_7_..." becomes "7-3".
				historyList[i].Result[j].text = int.Parse (data[0]) > int.Parse (data[1]) ? data[0] + "-" + data[1] :  data[1] + "-" + data[0];
				historyList[i].Payout[j].text = data[2];

				// A round with a single bet hides the second and third result and payout slots.
				historyList[i].Result[1].gameObject.SetActive ( bets.Length == 1 ?  false : true );
				historyList[i].Result[2].gameObject.SetActive ( bets.Length == 1 ?  false : true );
				historyList[i].Payout[1].gameObject.SetActive( bets.Length == 1 ?  false : true );
				historyList[i].Payout[2].gameObject.SetActive (  bets.Length == 1 ?  false : true);

				historyList[i].JackpotLabel.SetActive(false);
				historyList[i].Jackpot.gameObject.SetActive(false);
				// jackpot
				if(int.Parse(data[3]) > 0)
				{
					historyList[i].JackpotLabel.SetActive(true);
					historyList[i].Jackpot.gameObject.SetActive(true);
					historyList[i].Jackpot.text = data[3];
				}else{
					historyList[i].JackpotLabel.SetActive(false);
					historyList[i].Jackpot.gameObject.SetActive(false);
				}

				iTween.MoveTo(historyList[i].Holder[j], iTween.Hash ("y", 30, "time", 1.5f, "delay", 1.5f, "easetype", "linear", "looptype", "pingpong", "islocal", true));
				iTween.MoveTo(historyList[i].Holder[j], iTween.Hash ("y", 30, "time", 1.5f, "delay", 1.5f, "easetype", "linear", "looptype", "pingpong", "islocal", true));
				iTween.MoveTo(historyList[i].Holder[j], iTween.Hash ("y", 30, "time", 1.5f, "delay", 1.5f, "easetype", "linear", "looptype", "pingpong", "islocal", true));
			}
		}
	}
	
	void CheckWidth()
	{
		GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;
		bool wider = false;
		float diff = 0;
		
		// The scroll distance is the overflow. The move ends by calling ScrollEnd, which waits
		// Delay seconds and calls this method again; it snaps back to zero before the next scroll.
		if (width > GetComponent<RectTransform> ().rect.width) {
			diff = (width - GetComponent<RectTransform> ().rect.width);
			print (width + "    " + GetComponent<RectTransform> ().rect.width * historyList [0].transform.localScale.x);
			wider = true;
		}
		
		if(wider)
		{
			iTween.MoveTo(gameObject, iTween.Hash ("x", transform.position.x-diff, "delay", Delay, "speed", ScrollSpeed, "easetype", "linear", "oncomplete", "ScrollEnd"));
		}
	}

	void ScrollEnd()
	{
		StartCoroutine ("ScrollRestart");
	}

	IEnumerator ScrollRestart()
	{
		yield return new WaitForSeconds (Delay);
		CheckWidth ();
	}

	void OnDisable()
	{
		Title.SetActive (false);
	}
}
