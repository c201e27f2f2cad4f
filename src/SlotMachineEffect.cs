/*
 * Plays the visual side of a result when SlotMachineController sends messages by name: counting up
 * a win, showing the free-spin banner, toggling the auto-spin animation and tweening the balance.
 * Counters run through iTween ValueTo callbacks on this object.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SlotMachineEffect : MonoBehaviour {
	
	public GameObject GroupWin;
	public GameObject GroupFreeSpin;
	public GameObject GroupAutoSpin;

	public TextMeshProUGUI TextBalance;
	public TextMeshProUGUI TextTotalWin;
	public TextMeshProUGUI AnimationWinText;
	public ParticleSystem ParticleCoin;

	public Image TopPanel;
	public Image BottomPanel;

	void Start () {
	}

	/// <summary>
	/// o[0] is the win amount and o[1] the count-up time in seconds; the shown value is cut to a
	/// whole number.
	/// </summary>
	public void WinCredit(object[] o){
		GroupWin.SetActive(true);
		
		iTween.ValueTo(gameObject,iTween.Hash(
									"from",0,
									"to",System.Convert.ToSingle(o[0]),
									"time",System.Convert.ToSingle(o[1]),
									"onupdate","UpdateWinText"
									));
	}

	public void ExplodeCoin(){
		iTween.PunchPosition(AnimationWinText.gameObject,iTween.Hash(
									"y",0.5f,
									"time", 0.5f
									));
		// With int arguments Random.Range excludes the top, so 5 to 9 coins.
		ParticleCoin.Emit(Random.Range(5,10));
	}
	public void WinCreditEnd(){
		GroupWin.SetActive(false);
	}
	public void UpdateWinText(float v){
		AnimationWinText.text = "$ "+((int)v).ToString();
	}

	public void HideWinCredit(){
		print("HideWinCredit");
		SlotMachineController.instance.AfterEffect();
	}

	public void WinFreeSpin(){
		GroupFreeSpin.SetActive(true);
		// Plays FreeSpin on layer 1 at normalized time 1, its end.
		GroupFreeSpin.GetComponent<Animator>().Play("FreeSpin",1,1f);
	}
	public void HideFreeSpin(){
		GroupFreeSpin.SetActive(false);
	}

	public void HideInfo(bool b){
	}

	private void UpdateTopPanel(float v){
		TopPanel.rectTransform.anchoredPosition = new Vector2(0, v);
	}
	private void UpdateBottomPanel(float v){
		BottomPanel.rectTransform.anchoredPosition = new Vector2(0, v);
	}
	public void ToggleAutoSpin(bool b){
		GroupAutoSpin.GetComponent<Animator>().enabled = b;
	}

	/// <summary>
	/// Reads both values back from their texts; the time grows with the win, e.g. 500 takes 1.5 s.
	/// </summary>
	public void AnimateBalance(){
		float from =  float.Parse(TextBalance.text);
		float win = float.Parse(TextTotalWin.text);
		iTween.ValueTo(gameObject,iTween.Hash(
			"from", from,
			"to", from+win,
			"time", 1+(win*0.001f),
			"easetype", "linear",
			"onupdate", "AnimatingBalance"
		));
	}

	/// <summary>
	/// Stops every iTween on this object, the win count-up as well as the balance.
	/// </summary>
	public void AnimateBalanceEnd(){
		iTween.Stop(gameObject);
	}

	private void AnimatingBalance(float v){
		TextBalance.text = ((int)v).ToString();
	}
	private void AnimatingTotalWin(float v){
		TextTotalWin.text = ((int)v).ToString();
	}
}
