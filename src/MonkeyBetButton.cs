/*
 * One betting cell whose name carries its bet number. A press places one bet; holding for 0.75 s
 * switches to rapid betting every 0.025 s until release or exit. While the shared FastBet flag is
 * set, dragging onto another cell bets on it too. Each bet is charged through MonkeyMain, which
 * records a history entry so UndoBet can reverse it. The cell's own total is capped at maxBet.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MonkeyBetButton : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public Sprite NormalSprite;
	public Sprite ResultSprite;
	
	public Text PayoutAmount;
	public Text BetAmount; 
	
	public Image Background;
	
	private string betNumber;
	
	private int currentBet;
	private int payout;
	private bool clearBet = false;
	
	private float deleteTimer = 0.5f;
	
	private int maxBet = 1000;

	private bool initRapidBet = false;

	void Start()
	{
		// The name is expected as four leading characters, then two parts split by '-'. For
		// example, "Bet_3-5" gives betNumber "35".
		string[] splitString = name.Substring(4).Split('-');
		
		betNumber = splitString[0] + splitString[1];
		
		ClearBet();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (MonkeyMain.Instance ().RapidBet || initRapidBet) {
			MonkeyMain.Instance ().RapidBet = false;
			StopCoroutine ("RapidBet");
		}

		if (GetComponent<Button>().interactable)
		{
			MonkeyMain.Instance().FastBet = false;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if(GetComponent<Button>().interactable)	
		{
			PlaceBet();
			StartCoroutine("RapidBet");
		}
	}

	// Trigger when the pointer is on this object
	public void OnPointerEnter(PointerEventData eventData)
	{
		if(GetComponent<Button>().interactable)	
		{
			if (MonkeyMain.Instance().FastBet) {
				PlaceBet();
			}
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (MonkeyMain.Instance ().RapidBet || initRapidBet) {
			MonkeyMain.Instance ().RapidBet = false;

			initRapidBet = false;
			StopCoroutine ("RapidBet");
		}
	}
	
	IEnumerator RapidBet()
	{
		initRapidBet = true;

		// Releasing or leaving before this wait ends stops the coroutine, so only a full 0.75 s
		// hold starts rapid betting.
		yield return new WaitForSeconds(0.75f);
		MonkeyMain.Instance().FastBet = false;
		MonkeyMain.Instance().RapidBet = true;

		// A high sibling index draws this cell above its neighbours during rapid betting.
		transform.SetSiblingIndex(99);
		initRapidBet = false;

		while(MonkeyMain.Instance().RapidBet)
		{
			PlaceBet();
			
			yield return new WaitForSeconds(0.025f);
		}
	}
	
	IEnumerator ClearCurrentBet()
	{
		yield return new WaitForSeconds(deleteTimer);
		
		MonkeyMain.Instance().CancelBet(currentBet);
		ClearBet();
		
		clearBet = true;
	}
	
	public void SetPayout(int amount)
	{
		payout = amount;
		PayoutAmount.text = payout.ToString();
	}

	public void PlaceBet()
	{
		// Credit is read back from the displayed credit text, so that text must hold a plain
		// number.
		if(float.Parse(MonkeyMain.Instance().CreditText.text) < MonkeyMain.Instance().BetAmount)
		{
			ErrorNoticeController.Instance.DisplayError("You are out of credit to bet");
			return;
		}
		else
		if(clearBet) return;

		if(currentBet < maxBet &&
		   float.Parse(MonkeyMain.Instance().CreditText.text) > 0)
		{
			iTween.ShakeScale(gameObject, iTween.Hash("x", 0.25f, "y", 0.25f, "time", 0.05f, "easetype", "linear"));
			
			// Clamps at the cap. With maxBet 1000, currentBet 950 and a bet of 100, only 50 is
			// placed and recorded, so the total becomes exactly 1000.
			if(currentBet+MonkeyMain.Instance().BetAmount > maxBet)
			{
				int remaining = maxBet-currentBet;
				currentBet += remaining;
				MonkeyMain.Instance().BetPlaced(remaining);
				MonkeyMain.Instance().RegisterBetHistory(this, remaining);
			}else
			{
				currentBet += MonkeyMain.Instance().BetAmount;
				MonkeyMain.Instance().BetPlaced(MonkeyMain.Instance().BetAmount);
				MonkeyMain.Instance().RegisterBetHistory(this, MonkeyMain.Instance().BetAmount);
			}

		    MonkeyMain.Instance().StartRaceButton.GetComponent<Button>().interactable = true;
		    MonkeyMain.Instance().ClearBetButton.GetComponent<Button>().interactable = true;

			BetAmount.text = currentBet.ToString();
		}
	}
	
	public void ClearBet()
	{
		currentBet = 0;
		BetAmount.text = currentBet.ToString();
	}
	
	public string GetBetNumber()
	{
		return betNumber;
	}
	
	public int GetCurrentBet()
	{
		return currentBet;
	}
	
	public float GetPayout()
	{
		return payout;
	}

	public void IsResult()
	{
		GetComponent<Image> ().color = new Color (0, 1, 0, 1);
	}
	
	public void ChangeSprite(int i)
	{
		if(i == 0)
		{
			StopCoroutine("BlinkResult");
			Background.color = new Color(1,1,1);	
		}
		else if(i == 1)
		{
			// Blinks the background between cyan and white every 0.75 s until ChangeSprite(0)
			// stops it and restores white.
			StartCoroutine("BlinkResult");
		}
	}
	
	public void UndoBet(int amount)
	{
		MonkeyMain.Instance().CancelBet(amount);
		currentBet -= amount;
		BetAmount.text = currentBet.ToString();
	}
	
	IEnumerator BlinkResult()
	{
		while(true)
		{
			Background.color = new Color(0, 1, 1);
			yield return new WaitForSeconds(0.75f);
			Background.color = new Color(1, 1, 1);
			yield return new WaitForSeconds(0.75f);
		}
	}
}
