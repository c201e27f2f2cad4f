/*
 * Runs a baccarat table where the player stakes chips on player, tie or banker, the server picks
 * the winner, and matching hands are then drawn and dealt on screen. PlaceBet and Rebet build the
 * three area totals plus parallel lists of area and chip index. Deal takes the stake from the
 * local credit, and SendBet posts pay rates and amounts through DragonTigerApi with ReturnedResult
 * as the callback. ReturnedResult stores the winner, win amount, history and balance, then
 * GenerateResult redraws hands until they agree with that winner. The ShowCards coroutine deals
 * the hands, pausing on Halt while a card is bent, then pays totalWin and calls Reset. Turning
 * EventSystem off blocks input while a request or deal is under way, and several methods read that
 * state back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;

public class BaccaratMain : MonoBehaviour {		
	/// <summary>
	/// Sent with every exit and result request to identify this game to the server.
	/// </summary>
	public const int GameID = 4;
	public		static			float 						SuitWidth =		0.07692308f;			//Percentage of one card Width (1/13)
	public		static			float 						SuitHeight =	0.25f; 					//Percentage of one card Height (1/4)
	/// <summary>
	/// Set in Awake; Instance() and GetCurrentChipValue read it, so they only work once this
	/// component has woken.
	/// </summary>
	private static BaccaratMain 				instance;
	public 					GameObject 			EventSystem;
	public 					GameObject 			NextButton;
	public 					GameObject 			CancelButton;
	public 					GameObject 			DealButton;
	public 					GameObject 			RebetButton;
	public 					GameObject 			CardPrefab;
	public 					Transform 			[] 	ChipReferencePoint;
	public 					DragonTigerBetButton  			BetPlayerArea;
	public 					DragonTigerBetButton  			BetBankerArea;
	public 					DragonTigerBetButton  			BetTieArea;
	public 					DragonTigerHistoryController 	historyController;
	public 					Text 				TextCredit;
	public 					Text 				TextTotalBet;
	public 					Text 				TextTotalWin;
	public 					Text 				TextWinner;
	public 					Text 				TextWin;
	public 					BaccaratCardController 		Banker;
	public 					BaccaratCardController 		Player;
	public 					double				[] 	ChipValue;
	public 					GameObject 			BendCardGroup;
	[HideInInspector]
	public 					bool 				Halt = false;

	public					AudioClip			AudioBankerWin;
	public					AudioClip			AudioPlayerWin;
	public					AudioClip			AudioTie;
	public					AudioClip			AudioCardAppear;
	public					AudioClip			AudioCardFlip;	
	public					AudioClip			AudioCancelBet;
	public					AudioClip			AudioPlaceBet;
	public					AudioClip			AudioRebet;	

	public					GameObject			Guide;
	public					GameObject			History;
	/// <summary>
	/// PlaceBet refuses any chip that would push totalBet above this, e.g. 950 on the table plus a
	/// 100 chip gives 1050 and is rejected.
	/// </summary>
	public int MaximumBet = 1000;
	/// <summary>
	/// Winner code from the last server reply: 1 player, 2 tie, 3 banker, or -1 when the reply held
	/// no result; GenerateResult works with a local of the same name.
	/// </summary>
	private int winner = -1;

	/// <summary>
	/// Three cards per side, made in CreateCards; index 2 is the third card, which is dealt only
	/// when drawn.
	/// </summary>
	BaccaratCard[]			PlayerCards;
	BaccaratCard[]			BankerCards;
	/// <summary>
	/// Card values 1 to 10 for each hand position; index 2 stays 0 when no third card is drawn, and
	/// ShowCards tests it with &gt; 0.
	/// </summary>
	private		int[]		pCardPoint;
	private		int[]		bCardPoint;	
	/// <summary>
	/// Local credit: read from MainController at Start, lowered by Deal, raised by ComputeBalance,
	/// and given the stake back when a bet reply fails.
	/// </summary>
	private		double 			playerCredit;
	private 	double			totalWin;
	private 	double 			totalBet;
	private 	double			currentBet;
	private		int 			playerPoint;
	private		int				bankerPoint;
	/// <summary>
	/// Value of the selected chip, always ChipValue[chipIndex].
	/// </summary>
	private		double			currentChipValue;
	private		int				chipIndex = 0;
	private		double 			bankerBet;
	private		double			playerBet;
	private		double			tieBet;
	private		string			history;
	/// <summary>
	/// currentAreaBet and currentChipIndex hold one entry per chip placed, at the same positions.
	/// </summary>
	private		List<int>		currentAreaBet;
	private		List<int>		currentChipIndex;
	/// <summary>
	/// PlaceBet points these at the current lists rather than copying them, so they grow together;
	/// Reset and CancelBet give the current lists new objects, which leaves these holding the last
	/// round's chips for Rebet to replay.
	/// </summary>
	private		List<int>		prevAreaBet;
	private		List<int>		prevChipIndex;
	/// <summary>
	/// Sum of the last stake placed, checked against credit before a Rebet.
	/// </summary>
	private 	double  		previousBet = 0;
	private 	bool 			showGuide = false;
	public static BaccaratMain Instance()
	{
		return instance;
	}

	/// <summary>
	/// Runs before any Start, so Instance() is ready for other components; hides the loading
	/// overlay when one is present.
	/// </summary>
	void Awake()
	{	
		instance = this;

		if (LoadingController.Instance ())
		{
			LoadingController.Instance().HideLoading();
		}
	}
	
	void Start () {
		// Must come before Reset, which moves and resets the cards this creates.
		CreateCards();		
		Reset ();
		GetUserCredit ();
		// Sends a result request with "0" rates and amounts while input is still on;
		// ReturnedResult tells it apart from a dealt bet by that input state.
		GetUserHistory ();
		Guide.SetActive (false);
		currentChipValue = ChipValue [0];
		chipIndex = 0;
	}

	void Update()
	{
		// The Android back key exits only while input is on, so not during a request or a deal.
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown (KeyCode.Escape) && EventSystem.activeSelf)
		{
			ExitGame();
		}
	}

	public void ShowHistory(bool b)
	{
		// Only ever opens the panel; passing false does nothing.
		if (b)
			History.SetActive (b);
	}

	public void ShowGuide()
	{
		showGuide = !showGuide;
				Guide.SetActive (showGuide);
	}
	public void ExitGame()
	{
		EventSystem.SetActive (false);
		LoadingController.Instance ().ShowLoading ();
		// Subscribes before sending so the reply reaches ExitResult; ExitResult removes itself
		// again.
		DragonTigerApi.myCallback += new DragonTigerApi.Callback(ExitResult);
		DragonTigerApi.ExitGame(MainController.Instance().ssid ,MainController.Instance().username, GameID);
	}

	/// <summary>
	/// Every path leaves the table: a kick loads Login, anything else loads GameContent, including
	/// replies with missing fields, which only show an error.
	/// </summary>
	public void ExitResult(string s)
	{		
		EventSystem.SetActive (true);
		// Removing a new delegate built from the same method works because delegates compare by
		// target and method, so later replies no longer reach here.
		DragonTigerApi.myCallback -= new DragonTigerApi.Callback(ExitResult);
		if (s.IndexOf("connectionfail") > -1)
		{
			Application.LoadLevelAsync("GameContent");
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}

		// The reply is a JSON object whose "auth" value is turned back into text and parsed again
		// as a string-to-string dictionary.
		var jsonresult = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(s);
		
		// get error from server:
		if (jsonresult.ContainsKey("auth"))
		{
			print (jsonresult["auth"]);
			var auth = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(jsonresult["auth"].ToString());
			
			// A kick wins over every other field: it goes to Login and returns before player id,
			// currency or username are copied.
			if (auth.ContainsKey("kick") && int.Parse(auth["kick"]) == 1)
			{
				if (auth["kickMsg"] == null || auth["kickMsg"] == String.Empty)
				{
					print ("Kick reason not specify!");
					ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
				}

				else
				{
					print (auth["kickMsg"]);
					ErrorNoticeController.Instance.DisplayError(auth["kickMsg"]);
				}
				
				Application.LoadLevelAsync("Login");
				return;
				
			}

			else if (auth.ContainsKey("die") && auth["die"]!= null && auth["die"]!= String.Empty && int.Parse(auth["die"]) == 1)
			{
				// Only shows a notice; the remaining fields are still read and the game scene
				// still loads.
				print("Game is dead!");
				ErrorNoticeController.Instance.DisplayError("Game is offline");
			}

			if (auth.ContainsKey("error") && auth["error"]!= null)
			{
				print (auth["error"]);
				ErrorNoticeController.Instance.DisplayError(auth["error"]);
			}
			
			if (auth.ContainsKey("playerid"))
			{
				MainController.Instance().playerid = auth["playerid"];
			}
			
			else
			{
				print ("player id not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}
			
			if (auth.ContainsKey("ucurrency"))
			{
				MainController.Instance().ucurrency = auth["ucurrency"];
			}
			
			else
			{
				print ("currency not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}
			
			if (auth.ContainsKey("username"))
			{
				MainController.Instance().username = auth["username"];
			}
			
			else
			{
				print ("username not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}
		}
		
		Application.LoadLevelAsync("GameContent");
		
	}

	void GetUserCredit()
	{		
		// The credit is shown with two decimals, and PlaceBet later parses this text back to check
		// what is left.
		playerCredit = MainController.Instance().balance;
		TextCredit.text = playerCredit.ToString("f2");
	}

	void GetUserHistory()
	{
		DragonTigerApi.myCallback += new DragonTigerApi.Callback(ReturnedResult);		
		DragonTigerApi.GetResult(MainController.Instance().ssid ,MainController.Instance().playerid, GameID, MainController.Instance().lockfreespinmode, MainController.GenerateRequestID () , "0" , "0");	
	}


	/// <summary>
	/// area is the area index: 0 player, 1 tie, 2 banker, the same order as the pay rate and amount
	/// strings sent in SendBet.
	/// </summary>
	public void PlaceBet(int area)
	{
		// Both checks come before any state changes, so a refused chip leaves totals, lists and
		// display untouched.
		if (totalBet+currentChipValue > MaximumBet)
		{
			ErrorNoticeController.Instance.DisplayError("You only allow to bet maximum "+MaximumBet+" credit.");
			return;
		}
		// The text shows playerCredit minus the chips already placed, so this checks what is left:
		// e.g. credit 500 with 450 placed shows "50.00", and a 100 chip gives -50 and is refused.
		if (float.Parse (TextCredit.text) - currentChipValue < 0)
		{
			ErrorNoticeController.Instance.DisplayError("You don't have enough credit to place more bet.");
			return;
		}
		GetComponent<AudioSource>().PlayOneShot(AudioPlaceBet);
		// An area other than 0, 1 or 2 matches no case: no stake is added, yet the area is still
		// recorded in the lists below.
		switch (area)
		{
		case 0:
			playerBet+=currentChipValue;
			BetPlayerArea.PlaceChip(new Vector2 (ChipReferencePoint[chipIndex].position.x , ChipReferencePoint[chipIndex].position.y) , chipIndex);
			break;
		case 1:
			tieBet+=currentChipValue;
			BetTieArea.PlaceChip(new Vector2 (ChipReferencePoint[chipIndex].position.x , ChipReferencePoint[chipIndex].position.y) , chipIndex);
			break;
		case 2:
			bankerBet+=currentChipValue;
			BetBankerArea.PlaceChip(new Vector2 (ChipReferencePoint[chipIndex].position.x , ChipReferencePoint[chipIndex].position.y) , chipIndex);
			break;
		}
		currentAreaBet.Add (area);		
		currentChipIndex.Add (chipIndex);
		
		totalBet = playerBet+tieBet+bankerBet;
		// Updated on every chip, so a later Rebet repeats the whole stake of this round.
		previousBet = totalBet;
		prevAreaBet = currentAreaBet;
		prevChipIndex = currentChipIndex;
		// playerCredit itself stays unchanged until Deal; only the display shows the stake taken
		// off.
		TextCredit.text = (playerCredit - totalBet).ToString("f2");
		TextTotalBet.text = totalBet.ToString("f2");
		CancelButton.SetActive (true);
		DealButton.SetActive (true);
		RebetButton.SetActive (false);
	}

	public void ChangeChipValue(int index)
	{
		GetComponent<AudioSource>().PlayOneShot(AudioPlaceBet);
		// PlaceBet also uses this index into ChipReferencePoint, so that array needs at least as
		// many entries as ChipValue.
		currentChipValue = ChipValue[index];
		chipIndex = index;
	}
	public void NextMatch()
	{
		// Sends without taking the stake off playerCredit, unlike Deal.
		SendBet ();
	}

	public void Deal()
	{		
		// Taken off before sending, e.g. credit 500 and stake 120 leave 380; ReturnedResult adds
		// the stake back when the request fails or returns no result.
		playerCredit-=totalBet;		
		SendBet ();
	}

	/// <summary>
	/// Clears only the table; playerCredit is untouched because the stake leaves it only in Deal,
	/// and the previous lists keep the removed chips for Rebet.
	/// </summary>
	public void CancelBet()
	{
		GetComponent<AudioSource>().PlayOneShot(AudioCancelBet);
		tieBet = bankerBet = playerBet = totalBet = 0;
		totalWin = 0;
		currentAreaBet = new List<int> ();
		currentChipIndex = new List<int> ();
		TextTotalBet.text = "0";
		TextTotalWin.text = "0.00";
		TextCredit.text = playerCredit.ToString("f2");
		CancelButton.SetActive (false);
		DealButton.SetActive (false);
		GameObject[] betButtons = GameObject.FindGameObjectsWithTag ("BetButton");
		foreach (GameObject go in betButtons)
		{
			go.GetComponent<DragonTigerBetButton>().Reset();
			go.GetComponent<Button>().interactable = true;
		}
		RebetButton.SetActive (true);		
	}

	public void Rebet()
	{
		GetComponent<AudioSource>().PlayOneShot(AudioRebet);
		if (playerCredit - previousBet < 0)
		{
			ErrorNoticeController.Instance.DisplayError("You don't have enough credit to rebet");
			return;
		}
		// The previous lists are null until the first chip of the session is placed.
		if (prevAreaBet == null || prevChipIndex == null)
			return;
		int i=0;
		// The current lists become the same objects as the previous ones, so chips placed after a
		// rebet are added to both.
		currentAreaBet = prevAreaBet;
		currentChipIndex = prevChipIndex;
		// The area sums below are added to their current values, which are zero here, since the
		// Rebet button is shown only after Reset or CancelBet cleared them. E.g. areas [0,2],
		// chips [1,0] with ChipValue {10,50} give playerBet 50, bankerBet 10 and totalBet 60.
		totalBet = previousBet;
		for (i=0;i<prevAreaBet.Count;i++)
		{
			GetComponent<AudioSource>().PlayOneShot(AudioPlaceBet);
			switch (prevAreaBet[i])
			{
			case 0:
				playerBet+=ChipValue[prevChipIndex[i]];
				BetPlayerArea.PlaceChip(new Vector2 (ChipReferencePoint[prevChipIndex[i]].position.x , ChipReferencePoint[prevChipIndex[i]].position.y), prevChipIndex[i]);
				break;
			case 1:
				tieBet+=ChipValue[prevChipIndex[i]];
				BetTieArea.PlaceChip(new Vector2 (ChipReferencePoint[prevChipIndex[i]].position.x , ChipReferencePoint[prevChipIndex[i]].position.y), prevChipIndex[i]);
				break;
			case 2:
				bankerBet+=ChipValue[prevChipIndex[i]];
				BetBankerArea.PlaceChip(new Vector2 (ChipReferencePoint[prevChipIndex[i]].position.x , ChipReferencePoint[prevChipIndex[i]].position.y), prevChipIndex[i]);
				break;
			}
		}
		TextCredit.text = (playerCredit - totalBet).ToString("f2");
		TextTotalBet.text = totalBet.ToString("f2");
		RebetButton.SetActive (false);
		CancelButton.SetActive (true);
		DealButton.SetActive (true);
	}

	void Reset()
	{	
		// Stops a ShowCards coroutine that may still be running before the cards it moves are
		// reset.
		StopAllCoroutines();	
		TextWinner.gameObject.SetActive(false);	
		TextWin.gameObject.SetActive(false);
		playerPoint = bankerPoint = 0;
		playerBet = tieBet  = bankerBet = totalBet = 0;
		totalWin = 0;		
		Player.RemoveAllCard ();
		Banker.RemoveAllCard ();		
		currentChipIndex = new List<int>();
		currentAreaBet = new List<int> ();
		TextTotalBet.text = "0";
		TextTotalWin.text = "0.00";
		RebetButton.SetActive (true);
		CancelButton.SetActive (false);
		DealButton.SetActive (false);
		GameObject[] betButtons = GameObject.FindGameObjectsWithTag ("BetButton");
		foreach (GameObject go in betButtons)
		{
			go.GetComponent<DragonTigerBetButton>().Reset();
			go.GetComponent<Button>().interactable = true;
		}
		EventSystem.SetActive (true);
		BendCardGroup.SetActive (false);
		for(int i=0;i<PlayerCards.Length;i++)
		{			
			// Cards wait off to the sides, player at x -15, -16, -17 and banker at 15, 16, 17,
			// keeping the depth set in CreateCards.
			PlayerCards[i].transform.position = new Vector3(-15 - i,0.75f,PlayerCards[i].transform.position.z);
			BankerCards[i].transform.position = new Vector3(15 + i,0.75f,BankerCards[i].transform.position.z);
			PlayerCards[i].Reset();
			BankerCards[i].Reset();			
		}
		print ("reset!");
	}

	public void PlayFlipClip()
	{
		GetComponent<AudioSource>().PlayOneShot(AudioCardFlip);
	}

	void SendBet()
	{
		// Input and bet buttons stay off until ReturnedResult or Reset turns them back on.
		EventSystem.SetActive(false);
		CancelButton.SetActive (false);
		DealButton.SetActive (false);
		GameObject[] betButtons = GameObject.FindGameObjectsWithTag ("BetButton");
		foreach (GameObject go in betButtons)
		{
			go.GetComponent<Button>().interactable = false;
		}
		// Both strings are joined in player_tie_banker order, e.g. playerBet 50, tieBet 0,
		// bankerBet 10 give "50_0_10".
		string payrate = BetPlayerArea.PayRate + "_" + BetTieArea.PayRate + "_" + BetBankerArea.PayRate;
		string allBetAmt = playerBet+"_"+tieBet+"_"+bankerBet;
		DragonTigerApi.myCallback += new DragonTigerApi.Callback(ReturnedResult);		
		DragonTigerApi.GetResult(MainController.Instance().ssid ,MainController.Instance().playerid, GameID,MainController.Instance().lockfreespinmode, MainController.GenerateRequestID () , payrate , allBetAmt);
	}

	/// <summary>
	/// Draws random hands until the local outcome equals serverWinner (1 player, 2 tie, 3
	/// banker); each retry recurses, so any other value of serverWinner never ends.
	/// </summary>
	private void GenerateResult(int serverWinner)
	{
		// The third-card slots are zeroed so ShowCards can tell whether a third card was drawn.
		playerPoint = bankerPoint = pCardPoint[2] = bCardPoint[2] = 0;
		// Length - 1 deals two cards per side; GenerateCardNumber gives 1 to 10, and 10 counts as
		// 0 after the modulo.
		for (int a = 0;a<pCardPoint.Length-1;a++)
		{		
			pCardPoint[a]= GenerateCardNumber();
			playerPoint+=pCardPoint[a];
			bCardPoint[a]= GenerateCardNumber();
			bankerPoint+=bCardPoint[a];
		}
		// Only the last digit counts, e.g. 7 + 8 = 15 gives 5.
		playerPoint%=10;
		bankerPoint%=10;
		bool WinnerFound = false;
		int winner = -1;
		// A first-two-card total of 8 or 9 on either side ends the hand with no third card.
		if (playerPoint >= 8)
		{
			WinnerFound = true;
			winner = WinnerDecider();			
		}
		else if (bankerPoint >= 8)
		{
			WinnerFound = true;
			winner = WinnerDecider();
		}
		if (!WinnerFound)
		{			
			// The player draws on 0 to 5, so playerPoint below is already final when the banker's
			// rule compares against it.
			if (playerPoint <= 5)
			{
				pCardPoint[2]= GenerateCardNumber();
				playerPoint += pCardPoint[2];
				playerPoint%=10;
			}

			// Points 8 and 9 were handled above, so these three branches cover every banker point
			// from 0 to 7 and winner is always set.
			if (bankerPoint == 7)
			{
				winner = WinnerDecider();
			}
			else if (bankerPoint <= 2)
			{
				bCardPoint[2] = GenerateCardNumber();
				bankerPoint += bCardPoint[2];
				bankerPoint%=10;
				winner = WinnerDecider();
			} 
			else if (bankerPoint >= 3 && bankerPoint <= 6)
			{
				// E.g. banker 4 against a final player 6 draws; banker 5 against player 3 stands.
				if (bankerPoint <= playerPoint)
				{
					bCardPoint[2] = GenerateCardNumber();
					bankerPoint += bCardPoint[2];
					bankerPoint%=10;
				}
				winner = WinnerDecider();
			}
		}
		// Each retry redraws every card, not just the one that decided the outcome.
		if (serverWinner!=winner)
		{
			GenerateResult(serverWinner);
			return;
		}
		print ("winner is "+winner);		
		print (pCardPoint[0]+"  "+pCardPoint[1]+"  "+pCardPoint[2]);
		print (bCardPoint[0]+"  "+bCardPoint[1]+"  "+bCardPoint[2]);
		StartCoroutine(ShowCards());
	}

	/// <summary>
	/// Deals the hands made by GenerateResult. Suits are random, and a value of 10 is shown as a
	/// random rank from 10 to 13. When there is a stake and banker and player stakes differ, the
	/// second card and any third card of the side with the larger stake go to BendScript, and the
	/// coroutine waits for Halt to clear; other cards reveal themselves when their move ends.
	/// </summary>
	IEnumerator ShowCards()
	{
		// Waits a second only when CloseHistoryPanel reports true.
		if (historyController.CloseHistoryPanel())
		yield return new WaitForSeconds(1.0f);
		if (totalBet > 0 && bankerBet != playerBet)
		{					
			// A stake on tie alone leaves banker and player at 0 and equal, so no card is bent.
			Halt = true;
			gameObject.GetComponent<BendScript>().Reset();
		}
		for(int i=0 ; i<PlayerCards.Length-1 ; i++)
		{		
			PlayerCards[i].Reset();
			GetComponent<AudioSource>().PlayOneShot(AudioCardAppear);			
			int tempSuit = UnityEngine.Random.Range(0,4);			
			// E.g. a value of 10 becomes 10, 11, 12 or 13.
			int tempNumber = pCardPoint[i] == 10 ? pCardPoint[i] + UnityEngine.Random.Range(0,4) : pCardPoint[i];
			PlayerCards[i].SetCardNumber(tempSuit, tempNumber);
			if (i == 0 || bankerBet>playerBet || totalBet == 0 || bankerBet == playerBet)
			iTween.MoveTo(PlayerCards[i].gameObject , iTween.Hash("x" , -3.0f-i*0.5f ,"speed",35,"easetype",iTween.EaseType.linear,"oncomplete","RevealCard","oncompletetarget", PlayerCards[i].gameObject));
			else
			{
				// BendScript receives a zero-based rank, one less than the card number.
				GetComponent<BendScript>().SetCard(tempNumber-1,tempSuit);
				iTween.MoveTo(PlayerCards[i].gameObject , iTween.Hash("x" , -3.0f-i*0.5f ,"speed",35,"easetype",iTween.EaseType.linear));
			}
			yield return new WaitForSeconds(0.5f);
			tempSuit = UnityEngine.Random.Range(0,4);
			tempNumber = bCardPoint[i]== 10 ? bCardPoint[i] + UnityEngine.Random.Range(0,4) : bCardPoint[i];
			GetComponent<AudioSource>().PlayOneShot(AudioCardAppear);
			BankerCards[i].SetCardNumber(tempSuit, tempNumber);			
			if (i == 0 || playerBet>bankerBet || totalBet == 0 || bankerBet == playerBet)
			iTween.MoveTo(BankerCards[i].gameObject , iTween.Hash("x" , 3.0f+i*0.5f ,"speed",35,"easetype",iTween.EaseType.linear,"oncomplete","RevealCard","oncompletetarget", BankerCards[i].gameObject));
			else
			{
				GetComponent<BendScript>().SetCard(tempNumber-1,tempSuit);
				iTween.MoveTo(BankerCards[i].gameObject , iTween.Hash("x" , 3.0f+i*0.5f ,"speed",35,"easetype",iTween.EaseType.linear));
			}
			yield return new WaitForSeconds(0.75f);
		}
		// Gives the player input and the bend group so they can bend the card; the loop below
		// holds the deal until Halt is cleared.
		if (Halt)
		{
			yield return new WaitForSeconds(1.0f);								
			EventSystem.SetActive(true);
			BendCardGroup.SetActive(true);
		}
		while (Halt) 
		{	
			yield return null;	
		}		
		EventSystem.SetActive(false);
		// The bent second card is revealed here: the banker's when the banker stake is larger,
		// otherwise the player's.
		if (totalBet>0)
		{
			if (bankerBet>playerBet)
			{
				BankerCards[1].RevealCard();			
			}
			else
			{
				PlayerCards[1].RevealCard();
			}
		}		
		yield return new WaitForSeconds(0.75f);		
		print ("reveal last card!");
		print (pCardPoint[2]+"  "+bCardPoint[2]);
		if (pCardPoint[2] > 0)
		{
			int tempSuit = UnityEngine.Random.Range(0,4);
			int tempNumber = pCardPoint[2]== 10 ? pCardPoint[2] + UnityEngine.Random.Range(0,4) : pCardPoint[2];
			GetComponent<AudioSource>().PlayOneShot(AudioCardAppear);
			PlayerCards[2].SetCardNumber(tempSuit, tempNumber);
			// Halt is set only when this third card belongs to the side with the larger stake.
			if (bankerBet>playerBet || totalBet == 0 || bankerBet == playerBet)
			iTween.MoveTo(PlayerCards[2].gameObject , iTween.Hash("x" , -4 ,"speed",35,"easetype",iTween.EaseType.linear,"oncomplete","RevealCard","oncompletetarget", PlayerCards[2].gameObject));
			else
			{
				Halt = true;
				gameObject.GetComponent<BendScript>().Reset();
				GetComponent<BendScript>().SetCard(tempNumber-1,tempSuit);
				iTween.MoveTo(PlayerCards[2].gameObject , iTween.Hash("x" , -4 ,"speed",35,"easetype",iTween.EaseType.linear));
			}
			yield return new WaitForSeconds(0.75f);	
		}
		if (Halt)
		{
			yield return new WaitForSeconds(1.0f);									
			BendCardGroup.SetActive(true);
			EventSystem.SetActive(true);		
		}
		while (Halt) 
		{	
			yield return null;	
		}
		EventSystem.SetActive(false);
		if (pCardPoint[2] > 0)
		{
			PlayerCards[2].RevealCard();
			yield return new WaitForSeconds(0.75f);
		}				
		
		if (bCardPoint[2] > 0)
		{
			int tempSuit = UnityEngine.Random.Range(0,4);
			int tempNumber = bCardPoint[2]== 10 ? bCardPoint[2] + UnityEngine.Random.Range(0,4) : bCardPoint[2];
			GetComponent<AudioSource>().PlayOneShot(AudioCardAppear);
			BankerCards[2].SetCardNumber(tempSuit, tempNumber);
			// The banker's third card moves at speed 30, the other cards at 35.
			if (playerBet>bankerBet || totalBet == 0 || bankerBet == playerBet)
			iTween.MoveTo(BankerCards[2].gameObject , iTween.Hash("x" , 4 ,"speed",30,"easetype",iTween.EaseType.linear,"oncomplete","RevealCard","oncompletetarget", BankerCards[2].gameObject));
			else
			{
				Halt = true;
				gameObject.GetComponent<BendScript>().Reset();
				GetComponent<BendScript>().SetCard(tempNumber-1,tempSuit);
				iTween.MoveTo(BankerCards[2].gameObject , iTween.Hash("x" , 4 ,"speed",30,"easetype",iTween.EaseType.linear));
			}
			yield return new WaitForSeconds(0.75f);			
		}
		if (Halt)
		{
			yield return new WaitForSeconds(1.0f);									
			BendCardGroup.SetActive(true);
			EventSystem.SetActive(true);		
		}
		while (Halt) 
		{	
			yield return null;	
		}
		EventSystem.SetActive(false);
		if (bCardPoint[2] > 0)
		{
			BankerCards[2].RevealCard();
			yield return new WaitForSeconds(0.75f);
		}	
		TextWinner.gameObject.SetActive(true);
		// Read from the final points, which GenerateResult already matched to the server winner.
		if (playerPoint>bankerPoint)
		{
			TextWinner.text = "Player\nWIN";			
			GetComponent<AudioSource>().PlayOneShot(AudioPlayerWin);
		}
		else if (playerPoint == bankerPoint)
		{
			TextWinner.text = "Tie";
			GetComponent<AudioSource>().PlayOneShot(AudioTie);
		}
		else
		{
			TextWinner.text = "Banker\nWIN";
			GetComponent<AudioSource>().PlayOneShot(AudioBankerWin);
		}
		// totalWin comes from the server's "winamt" and is not worked out from the points.
		TextTotalWin.text = totalWin.ToString("f2");
		yield return new WaitForSeconds(3.0f);	
		historyController.AssignResultHistory(history);
		// Adds the win to a credit that Deal already lowered by the stake, then clears the table
		// for the next round.
		ComputeBalance();
		Reset();

	}

	private void LastCardPhase()
	{
		
	}

	private int GenerateCardNumber()
	{
		// The integer Range leaves out its upper bound, so this yields 1 to 10.
		return UnityEngine.Random.Range(1,11);
	}
	private void ComputeBalance()
	{		
		playerCredit+=totalWin;
		TextCredit.text = playerCredit.ToString("f2");
	}


	/// <summary>
	/// Returns the codes used in the server's "result": 1 player, 2 tie, 3 banker.
	/// </summary>
	private int WinnerDecider()
	{
		if (playerPoint>bankerPoint)
		{
			return 1;
		}
		else if (playerPoint == bankerPoint)
		{
			return 2;
		}
		else
		{
			return 3;
		}
	}

	public static double GetCurrentChipValue()
	{
		// Works only after Awake has set instance.
		return Instance().currentChipValue;
	}

	void CreateCards()
	{
		PlayerCards = new BaccaratCard[3];
		BankerCards = new BaccaratCard[3];
		pCardPoint = new int[3];
		bCardPoint = new int[3];
		for(int i=0 ; i<PlayerCards.Length ; i++)
		{			
			GameObject go = Instantiate(CardPrefab);
			// Starts far off screen; z of 0, -1 and -2 gives each card of a side its own depth.
			go.transform.position = new Vector3(9999,0,-i);
			PlayerCards[i] = go.GetComponent<BaccaratCard>();						
			go.name = "PlayerCard "+ (i+1);
			GameObject go2 = Instantiate(CardPrefab);
			go2.transform.position = new Vector3(9999,0,-i);
			BankerCards[i] = go2.GetComponent<BaccaratCard>();						
			go2.name = "BankerCard "+ (i+1);
		}
	}

	/// <summary>
	/// Handles both the history request from Start and the replies to Deal and NextMatch, removing
	/// itself from the shared callback first so each reply is handled once.
	/// </summary>
	public void ReturnedResult(string s)
	{	
		print (s);
		DragonTigerApi.myCallback -= new DragonTigerApi.Callback(ReturnedResult);
		if (LoadingController.Instance ())
		{
			LoadingController.Instance().HideLoading();
		}
		// A failed connection is detected by this text before any JSON parsing.
		if (s.IndexOf("connectionfail") > -1)
		{	
			// After Deal (input is off), its stake goes back to the credit and the chips stay, so Deal
			// can send them again; the history request from Start took no stake.
			if (!EventSystem.activeSelf)
			{
				playerCredit += totalBet;
				CancelButton.SetActive (true);
				DealButton.SetActive (true);
			}
			EventSystem.SetActive(true);			
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}

		var jsonresult = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(s);
				
		if (jsonresult.ContainsKey("slotArcadeResult"))
		{
			print (jsonresult["slotArcadeResult"]);
			// The inner result is parsed again as a string-to-string dictionary.
			var slots = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(jsonresult["slotArcadeResult"].ToString());
			
			// "die" leaves for the game list at once; an "error" only shows a notice and reading
			// goes on.
			if (slots.ContainsKey("die") && slots["die"]!=null && int.Parse(slots["die"])==1)
			{
				print ("the game is dead!");
				ErrorNoticeController.Instance.DisplayError("Game is offline.");
				Application.LoadLevelAsync("GameContent");
				return;
			}
			
			else if (slots.ContainsKey("error") && slots["error"]!=null)
			{
				print (slots["error"]);
				ErrorNoticeController.Instance.DisplayError(slots["error"]);
			}
			
			// A kick goes to Login before any result, history or balance is read.
			if (slots.ContainsKey("kick") && slots["kick"]!=null && int.Parse(slots["kick"])==1)
			{
				print ("Kick!");
				if (slots["kickMsg"] !=null)
				{
					if (slots["kickMsg"].Length == 0)
					{
						ErrorNoticeController.Instance.DisplayError("You have been kicked. Kick reason not specify.");
					}
					else
					{
						ErrorNoticeController.Instance.DisplayError(slots["kickMsg"]);
					}
				}
				Application.LoadLevelAsync("Login");
				return;
			}
			bool NoResult = true;			
			if (slots.ContainsKey("result"))
			{				
				if (slots["result"]!=null)
				{			
					// An empty or null result leaves NoResult true, so no hand is dealt.
					if (slots["result"]==String.Empty)
					winner = -1;
					else
					{
						winner = int.Parse(slots["result"]);
						NoResult = false;
					}
					
				}
				else
				{
					winner = -1;
				}
			}
			else
			{
				print ("result not found");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}	
	
			if (!slots.ContainsKey("history"))
			{
				print ("I want to learn history!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}
			else
			{
				// A null history is stored as an empty string before it is passed to the history
				// controller.
				if (slots["history"]==null)
					history = String.Empty;		
				else
					history = slots["history"];
			}
						
			if (!slots.ContainsKey("playernewbalance"))
			{
				print ("I do have some money!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}
			else
			{
				// The server balance goes only to MainController; the local credit changes through
				// the stake and totalWin instead.
				MainController.Instance().balance = double.Parse(slots["playernewbalance"], System.Globalization.CultureInfo.InvariantCulture);
			}

			print ("history  "+NoResult);		

			if (!NoResult)
			{				
				if (!slots.ContainsKey("winamt"))
				{
					print ("Let me win some money!");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
				}
				else
				{
					totalWin = float.Parse(slots["winamt"], System.Globalization.CultureInfo.InvariantCulture);
				}
				// Only a reply with a result deals cards; totalWin keeps its earlier value when
				// "winamt" is missing.
				GenerateResult(winner);
			}
			else
			{							
				// No cards are dealt in this case, so the history is shown at once. After an error
				// reply to Deal (input is off), such as "Insufficient balance.", the stake goes back and
				// the table is free again; the history request from Start took no stake.
				historyController.AssignResultHistory(history);
				if (!EventSystem.activeSelf)
				{
					playerCredit += totalBet;
					EventSystem.SetActive (true);
					CancelButton.SetActive (true);
					DealButton.SetActive (true);
				}
			}
		}
		
		else
		{				
			// A reply with no "slotArcadeResult" gives the stake back and reopens the table for
			// another Deal.
			ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			playerCredit += totalBet;
			EventSystem.SetActive (true);
			CancelButton.SetActive (true);
			DealButton.SetActive (true);
		}
	}
}
