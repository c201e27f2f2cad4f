/*
 * Shows the sic bo balance, the win amount, the chip selector and the big-win animation.
 * AnimateWin starts a chain run by iTween callbacks named as strings: a count-up and pop-in, then
 * TextBigWinMove flies the text to the win amount, then UpdateWinAmount hides it and
 * AnimateWinBalance moves the win into the balance.
 */
using UnityEngine;
using TMPro;

public class SicboEffect : MonoBehaviour {

    public TextMeshProUGUI TextBalance;
    public TextMeshProUGUI TextWinAmount;
    public TextMeshProUGUI TextBigWin;
    public RectTransform ChipHolder;


    private int winAmount;
    private int balance;

	// Use this for initialization
	void Start () {
		
	}

    public void SetBalance(float f){
        // f2 gives two decimals, so 1000000 shows as "$ 1000000.00".
        TextBalance.text = "$ " + f.ToString("f2");
    }

    public void SetWinAmount(float f){
        TextWinAmount.text = "$ " + f.ToString("f2"); 
    }

    public void ChangeChip(int i){
        // Centres on chip i: width 600 with 6 chips and i of 2 gives x = -100 × 2.5 = -250.
        iTween.MoveTo(ChipHolder.gameObject, iTween.Hash("islocal",true,"x", -ChipHolder.rect.width / SicboController.Instance.BetValue.Length * (i + 0.5f),"time",0.5f,"easetype","linear"));
    }

    /// <summary>
    /// After a 1 s delay, over 1 s, the balance counts up by win while the win amount counts down to
    /// 0.
    /// </summary>
    public void AnimateWinBalance(float startBalance,float win){
        iTween.ValueTo(gameObject,iTween.Hash("delay",1,"from",startBalance, "to", startBalance + win, "time",1,"easetype","linear","onupdate","SetBalance"));
        iTween.ValueTo(gameObject,iTween.Hash("delay",1,"from",win, "to", 0, "time",1,"easetype","linear","onupdate","SetWinAmount"));
    }

    /// <summary>
    /// Pops the big-win text up from zero scale and counts it from 0 to win over 1 s, then
    /// TextBigWinMove runs.
    /// </summary>
    public void AnimateWin(int startBalance, int win){
        // Stored for UpdateWinAmount at the end of the chain.
        winAmount = win;
        balance = startBalance;
        TextBigWin.transform.localScale = Vector3.zero;
        TextBigWin.rectTransform.anchoredPosition = new Vector2(0,45);
        TextBigWin.gameObject.SetActive(true);
        iTween.ScaleTo(TextBigWin.gameObject, iTween.Hash("x", 1,"y",1,"z",1,"time",1,"easetype",iTween.EaseType.easeOutBack));
        iTween.ValueTo(gameObject,iTween.Hash("from",0,"to",win,"time",1,"easetype","linear","onupdate","UpdateTextBigWin","oncomplete","TextBigWinMove"));
    }

    private void TextBigWinMove(){
        // oncompletetarget sends UpdateWinAmount to this object, not to the moving text.
        iTween.MoveTo(TextBigWin.gameObject, iTween.Hash("position", TextWinAmount.transform.position, "delay", 1, "time",0.75f, "easetype", iTween.EaseType.easeInBack,"oncomplete","UpdateWinAmount", "oncompletetarget",gameObject));
        iTween.ScaleTo(TextBigWin.gameObject, iTween.Hash("x", 0.1f,"y",0.1f,"z",0.1f, "delay",1,"time",0.75f, "easetype","linear"));
    }


    private void UpdateTextBigWin(float f){
        // Truncates to a whole number.
        TextBigWin.text = ((int)f).ToString();
    }

    private void UpdateWinAmount(){
        TextBigWin.gameObject.SetActive(false);
        // The win amount is shown in full before AnimateWinBalance counts it down.
        SetWinAmount(winAmount);
        AnimateWinBalance(balance, winAmount);
    }
}
