/*
 * Runs one round of a wheel-style betting game: it fetches history from the server, lets the
 * player place chips on bet buttons, sends the bets, animates a highlight running around the
 * symbol icons and a separate three-way icon, then announces and pays the result. Control starts
 * in Start with LoadHistory, and both that request and PlaceBet reply through LoadHistoryResult. A
 * reply without a result opens the bet screen; a reply with one runs ShowSpinningScreen, then
 * StopSpin, EndSpin, ShowResultScreen and finally ShowBetScreen again. Each server callback is
 * subscribed just before its request and removed inside its handler. The `result`, `totalBet`,
 * `totalWin`, `betString` and highlight-index fields carry state between these steps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

public class WukongMainController : MonoBehaviour {
	/// <summary>
	/// Passed as the game identifier on every server call in this class: both GetResult requests
	/// and ExitGame.
	/// </summary>
	public const int GameID = 8;

	/// <summary>
	/// Assigned in Awake, so whichever instance awoke last is the one other scripts reach.
	/// </summary>
	public static WukongMainController Instance;
	
	public Sprite[] 												Icons;						
	public Sprite[] 												ColorBackground;						
	public Sprite[] 												PBTIcons;						
	public Sprite[] 												CircleBackground;						
	public Sprite[] 												SpinCircleWinBackground;						
	public Sprite[] 												BetTextBackground;						
	
	/// <summary>
	/// Only used to play two decorative reel stops in StopSpin; the values they get are random and
	/// not taken from the server result.
	/// </summary>
	public WukongJackpotReelController[] 							WukongReel;	
	public float												CurrentChipValue;
	public float												MaximumBet;
	public float												MaxBetPerSlot;
	public GameObject[] 										BetButtons;
	public GameObject[] 										SpinIcons;
	public GameObject											PBTIcon;
	/// <summary>
	/// Null until the first PlaceBet creates it. Only `result[0]` is read, as three ints: the first
	/// two form a grid index `a*3+b` into BetButtons and SpinIcons, and the third picks one of the
	/// last three BetButtons.
	/// </summary>
	List<int[]> result = null;
	public GameObject											GameObjectBetScreen;
	public GameObject											TextResult;
	public GameObject											GameObjectHistory;
	public GameObject											GameObjectWinAnimation;
	public Text													TextWinAmount;
	public Text													TextTotalBet;
	public Text													TextBalance;
	public Button 												ButtonBet;
	public Button												ButtonSkip;
	public Button												ButtonRebet;
	public Button												ButtonBetValue;
	public Button												ButtonClearBet;
	public GameObject 											EventSystem;
	public GameObject    										EffectController;
	private float												totalBet = 0;
	private float												currentCredit = 0;
	/// <summary>
	/// Set from the server's winamt, then replaced in ShowResultScreen by the sum of the two
	/// winning buttons' GetWin values.
	/// </summary>
	private float												totalWin = 0;
	/// <summary>
	/// Per-button bets joined with '_' in BetButtons order, rebuilt by PlaceBet and replayed by
	/// Rebet.
	/// </summary>
	private string                                  			betString = string.Empty;
	private string                                  			history = string.Empty;

	/// <summary>
	/// Last whole tween value acted on by StopSpinPBTUpdate; StopSpin resets it and stopIndex to 0
	/// before each slowdown tween.
	/// </summary>
	private int stopPBTIndex = 0;
	private int stopIndex = 0;
	/// <summary>
	/// Index of the next SpinIcon that NextIcon will reveal; it carries over between rounds and so
	/// feeds the landing distance in StopSpin.
	/// </summary>
	private int currentIndex = 0;
	private int currentPBTIndex = 0;
	
	void Awake() {	
		Instance = this;
	}
	
	// Use this for initialization
	void Start () {	
		LoadHistory();
	}

	private void LoadHistory() {
		// Sends "0" for both the pay-rate and bet strings, so the server reply normally carries
		// history but no result.
		LoadingController.Instance().ShowLoading();
		MonkeyApiController.myCallback += new MonkeyApiController.Callback(LoadHistoryResult);
		MonkeyApiController.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 0, GameID, 0, MainController.GenerateRequestID(), "0", "0");
	}	
	
	void ShowBetScreen(bool b) {		
		if (b) {
			GameObjectBetScreen.SetActive(true);

			// Re-enables the betting controls that ShowSpinningScreen disabled for the spin.
			ButtonBet.interactable = ButtonClearBet.interactable = ButtonBetValue.interactable = ButtonRebet.interactable = true;
			
			foreach (GameObject o in BetButtons) {
				o.GetComponent<WuKongBetButton>().BetScreen();
			}
			
			UpdateHistory();
			TextResult.SetActive(false);
			GameObjectHistory.SetActive(true);
			UpdateTotalBet(0);
			GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("start_bet"));
			
			TextWinAmount.text = "0";
			currentCredit += totalWin;
		}else
			GameObjectBetScreen.SetActive(false);
		
		// Runs in both branches: with no chips on the table there is nothing to submit, so Bet
		// stays disabled until UpdateTotalBet adds a chip.
		ButtonBet.interactable = false;
	}
	
	void ShowResultScreen(bool b) {
		if (b) {			
			// resolve result
			foreach (GameObject o in BetButtons) {
				o.GetComponent<WuKongBetButton>().ResultScreen();
			}
			// Example: result {2,1,0} with 15 bet buttons selects symbol button 2*3+1 = 7 and side
			// button 15-3+0 = 12.
			print((result[0][0] * 3 + result[0][1]) + "   " + (BetButtons.Length - 3 + result[0][2]));
			BetButtons[result[0][0] * 3 + result[0][1]].GetComponent<WuKongBetButton>().Win();
			BetButtons[BetButtons.Length - 3 + result[0][2]].GetComponent<WuKongBetButton>().Win();
			
			float symbolWin = BetButtons[result[0][0] * 3 + result[0][1]].GetComponent<WuKongBetButton>().GetWin();
			float pbtWin = BetButtons[BetButtons.Length - 3 + result[0][2]].GetComponent<WuKongBetButton>().GetWin();
			
			// The win shown comes from the buttons' own GetWin values, not from the server's
			// winamt read earlier.
			totalWin = symbolWin + pbtWin;
			TextWinAmount.text = totalWin.ToString();

			GameObjectBetScreen.SetActive(true);
		
			TextResult.SetActive(true);

			GameObjectHistory.SetActive(false);
		}else {
			GameObjectBetScreen.SetActive(false);
		}
	}
	
	void ShowSpinningScreen() {		
		foreach (GameObject o in SpinIcons)
			o.GetComponent<WuKongSpinIcon>().Reset();
		
		GameObjectWinAnimation.SetActive(false);
		
		// Hiding the bet screen also disables Bet; the extra line below locks the remaining
		// controls for the length of the spin.
		ShowBetScreen(false);

		ButtonBet.interactable = 
				ButtonClearBet.interactable = 
				ButtonBetValue.interactable = 
				ButtonRebet.interactable = false;
		
		StartCoroutine(StopSpin());
	}
	
	/// <summary>
	/// Replays the previous round's bets. Slot i of betString matches BetButtons[i] because
	/// PlaceBet wrote them in that order. Example: "0_10_0_5" totals 15, which is checked against
	/// the balance before anything is cleared.
	/// </summary>
	public void Rebet() {
		if(betString == string.Empty)
			return;
		string[] betPerSlot = betString.Split('_');
		int currentBet = 0;
		int length = betPerSlot.Length;
		for(int i = 0; i < length; i++) {
			currentBet += int.Parse(betPerSlot[i]);
		}
		if(currentBet <= MainController.Instance().balance) {
			// Clears the existing chips first, so the rebet replaces the table rather than adding
			// to it.
			CancelBet();
			for(int i = 0; i < length; i++) {
				if(float.Parse(betPerSlot[i]) > 0) {
					BetButtons[i].SendMessage("Rebet", float.Parse(betPerSlot[i]));
				}
			}
			// Example: currentBet 15 and chip 5 give 10 here; UpdateTotalBet then adds 5, so the
			// total shows 15.
			totalBet = currentBet - CurrentChipValue; // UpdateTotalBet adds one chip
			UpdateTotalBet(currentBet);
			ButtonBet.interactable = true;
		}
		else {
			ErrorNoticeController.Instance.DisplayError("You don't have enough credit to rebet.");
		}
	}
	
	public void CancelBet() {
		foreach (GameObject o in BetButtons) {
			o.GetComponent<WuKongBetButton>().ClearBet();
		}
		totalBet = 0;
		UpdateTotalBet(0);
	}
	
	/// <summary>
	/// Timeline: slow stepping every 0.3 s (symbols) and 0.2 s (three-way icon) for 2 s, with a
	/// shout and background speed-up after 1 s. Then fast 0.05 s stepping runs for 2.5 s, followed
	/// by an eased slowdown of 5 to 7 s and a 0.5 s pause before EndSpin.
	/// </summary>
	public IEnumerator StopSpin() {
		InvokeRepeating("NextIcon", 0, 0.3f);

		InvokeRepeating("NextPBTIcon", 0.5f, 0.2f);

		// The int overload excludes the upper bound, so both values fall in 1..4; the loop makes
		// the two reels differ.
		int randomIndex1 = UnityEngine.Random.Range(1,5);
		int randomIndex2;

		do{
			randomIndex2 = UnityEngine.Random.Range(1,5);
		}while(randomIndex2 == randomIndex1);

		WukongReel[0].AssignResult (randomIndex1, 1.5f);
		WukongReel[1].AssignResult (randomIndex2, 2.0f);
		
		yield return new WaitForSeconds(1);
		
		GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("shout_spin"));

		if (EffectController != null)
			EffectController.SendMessage("BackgroundSpeedUp", 3);
			
		yield return new WaitForSeconds(1);
		
		CancelInvoke("NextIcon");
		
		InvokeRepeating("NextIcon", 0, 0.05f);

		CancelInvoke("NextPBTIcon");
		
		InvokeRepeating("NextPBTIcon", 0, 0.05f);
		
		yield return new WaitForSeconds(2.5f);
		
		CancelInvoke("NextIcon");

		CancelInvoke("NextPBTIcon");
		
		stopIndex = 0;
		stopPBTIndex = 0;
		
		// The int overload is used, so the slowdown lasts a whole 5, 6 or 7 seconds.
		float time = UnityEngine.Random.Range(5, 8);
		
		// slowing down the spin
		if (EffectController != null)
			EffectController.SendMessage("BackgroundSpeedUp", -3);
				
		// Tween distance is the target grid index minus the current highlight position, plus 25
		// steps of run-off. easeOutSine makes the steps space out as it nears the end;
		// StopSpinUpdate turns the tween's values into NextIcon steps.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", result[0][0] * 3 + result[0][1] - currentIndex + 25, "time", time, "easetype", iTween.EaseType.easeOutSine, "onupdate", "StopSpinUpdate"));
		// Same scheme for the three-way icon, using result[0][2] and currentPBTIndex.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", result[0][2] - currentPBTIndex + 25, "time", time, "easetype", iTween.EaseType.easeOutSine, "onupdate", "StopSpinPBTUpdate"));
		
		yield return new WaitForSeconds(time + 0.5f);
		
		StartCoroutine(EndSpin());		
	}

	
	/// <summary>
	/// Steps once whenever the tween passes another whole unit. If a frame jumps more than one
	/// unit, only one step runs and stopPBTIndex skips to the truncated value.
	/// </summary>
	public void StopSpinPBTUpdate(float v) {
		if(v - stopPBTIndex >= 1) {
			stopPBTIndex = (int)v;
			NextPBTIcon();
		}
	}
	
	/// <summary>
	/// Same whole-unit stepping as StopSpinPBTUpdate, playing a tick sound on each step.
	/// </summary>
	public void StopSpinUpdate(float v) {
		if(v - stopIndex >= 1) {
			stopIndex = (int)v;
			GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("spin_slow"));
			NextIcon();
		}
	}
	
	/// <summary>
	/// Marks the landed icon and starts the win animation. It then announces result[0][2],
	/// result[0][1] and result[0][0] in turn with pauses, shows the result screen after about 6.75
	/// s, and returns to betting about 4 s later.
	/// </summary>
	public IEnumerator EndSpin() {
		print(result[0][0] + "   " + result[0][1] + "   " + result[0][2]);
		
		// Marks the server's target icon directly, whatever position the stepping animation
		// stopped on.
		SpinIcons[result[0][0]*3 + result[0][1]].SendMessage("IsResult", 1);
		
		GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("spin_done"));
		
		GameObjectWinAnimation.SetActive(true);
		GameObjectWinAnimation.SendMessage("SetWinProperties", new string[]{result[0][0].ToString(), result[0][1].ToString(), BetButtons[result[0][0]*3 + result[0][1]].GetComponent<WuKongBetButton>().PayRate.text});
		
		yield return new WaitForSeconds(1);

		// Values 0, 1 and 2 each have a clip; any other value plays nothing.
		switch(result [0][2]) {
		case(0):
			GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("banker"));
			break;
		case(1):
			GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("tie"));
			break;
		case(2):
			GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("player"));
			break;
		}
		
		yield return new WaitForSeconds(1);

		switch(result[0][1]) {
		case(0):
			GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("red"));
			break;
		case(1):
			GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("green"));
			break;
		case(2):
			GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("yellow"));
			break;
		}
		
		yield return new WaitForSeconds(0.75f);

		// Four cases here, so this first index ranges 0..3, compared with 0..2 for the other two.
		switch(result[0][0]) {
		case(0):
			GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("wukong"));
			break;
		case(1):
			GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("honghaier"));
			break;
		case(2):
			GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("shawujing"));
			break;
		case(3):
			GetComponent<AudioSource>().PlayOneShot(AudioDatabase.Instance.GetAudioClip("niumowang"));
			break;
		}

		yield return new WaitForSeconds(4);
		
		ShowResultScreen(true);
		
		yield return new WaitForSeconds(0.5f);
		
		if(totalWin > 0 && EffectController != null)
			EffectController.SendMessage("AnimateBalace", totalWin);
		
		yield return new WaitForSeconds(3.5f);
		
		ShowBetScreen(true);
		
	}
	
	public void Exit() {
		if (LoadingController.Instance())
			LoadingController.Instance().ShowLoading();
				
		// ExitResult handles the reply and always finishes by loading another scene.
		MonkeyApiController.myCallback += new MonkeyApiController.Callback (ExitResult);
		MonkeyApiController.ExitGame(MainController.Instance().ssid, MainController.Instance ().username, GameID);
	}
	
	public void Guide(bool open) {
	}
	
	
	
	/// <summary>
	/// True when one more chip still fits. Example: balance 20 and totalBet 15 allow a chip of 5
	/// (leaving 0) but not a chip of 10 (leaving -5).
	/// </summary>
	public bool EnoughCredit() {
		if(MainController.Instance().balance - totalBet - CurrentChipValue < 0)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// The argument only acts as a flag: 0 resets the total, and any other value adds one
	/// CurrentChipValue. The balance text shows the balance minus chips placed, to two decimals.
	/// </summary>
	public void UpdateTotalBet(int i) {
		if (i == 0) {
			totalBet = 0;
			ButtonBet.interactable = false;
		}
		else {
			totalBet += CurrentChipValue;
			ButtonBet.interactable = true;		
		}

		TextBalance.text = (MainController.Instance().balance - totalBet).ToString("f2");
		TextTotalBet.text = totalBet.ToString();
	}
	
	/// <summary>
	/// Builds '_'-joined pay-rate and bet strings over every button, with no trailing separator. It
	/// sends them with a new request ID and reuses LoadHistoryResult to handle the reply.
	/// </summary>
	public void PlaceBet() {
		if(result == null)
			result = new List<int[]>();
		// Removes the previous round's triple so that result[0] is the new one.
		result.Clear();

		string payRate = string.Empty;
		betString = string.Empty;

		for (int i = 0; i < BetButtons.Length; i++) {
			payRate += BetButtons[i].GetComponent<WuKongBetButton>().GetPayRate() + (i < BetButtons.Length - 1? "_": string.Empty);
			betString += BetButtons[i].GetComponent<WuKongBetButton>().GetBet() + (i < BetButtons.Length - 1? "_": string.Empty);
		}

		print(payRate);
		print (betString);

		MonkeyApiController.myCallback += new MonkeyApiController.Callback(LoadHistoryResult);
		MonkeyApiController.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 0, GameID, 0, MainController.GenerateRequestID(), payRate, betString);
	}


	private void UpdateHistory() {
		GameObjectHistory.GetComponent<WukongHistoryController>().UpdateHistory(history);
	}
		
	/// <summary>
	/// Reveals icon currentIndex and masks the one before it, wrapping so that index 0 masks the
	/// last icon. It then advances currentIndex modulo SpinIcons.Length.
	/// </summary>
	private void NextIcon() {
		
		int previousIndex = currentIndex - 1;
		if(previousIndex < 0)
			previousIndex += SpinIcons.Length;
		
		SpinIcons[previousIndex].SendMessage("HideMask", true);
		SpinIcons[currentIndex].SendMessage("HideMask", false);
		
		currentIndex ++;
		if(currentIndex == SpinIcons.Length)
			currentIndex = 0;
	}
	
	/// <summary>
	/// Cycles the shown index through PBTIcons.Length values, wrapping back to 0.
	/// </summary>
	private void NextPBTIcon() {
		PBTIcon.SendMessage("ChangePBTIcon", currentPBTIndex);
		currentPBTIndex ++;
		if(currentPBTIndex == PBTIcons.Length)
			currentPBTIndex = 0;
	}
	
	public float GetTotalBet() {
		return totalBet;
	}

	public void ExitResult(string s) {
		EventSystem.SetActive(true);

		LoadingController.Instance().ShowLoading();
	
		// Unsubscribing with a fresh delegate works because delegate equality compares target and
		// method.
		MonkeyApiController.myCallback -= new MonkeyApiController.Callback(ExitResult);

		// A connection failure is detected by substring before any JSON parsing, and the player
		// returns to the game list.
		if(s.IndexOf("connectionfail") > -1) {
			Application.LoadLevelAsync("GameContent");
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}
		
		var json = JsonConvert.DeserializeObject<Dictionary<string, object>> (s);

		if (json.ContainsKey ("auth")) {
			print (json["auth"]);
			var auth = JsonConvert.DeserializeObject<Dictionary<string, string>> (json ["auth"].ToString ());

			// A kick sends the player to Login. A "die" flag leads back to GameContent. Other
			// errors are only shown, and the player fields are copied before GameContent loads.
			if (auth.ContainsKey ("kick") && int.Parse (auth ["kick"]) == 1) {
				if(!auth.ContainsKey("kickMsg") || auth["kickMsg"] == null || auth["kickMsg"] == string.Empty) {
					print ("Kick reason not specify!");
					ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
				}
				else {
					print (auth ["kickMsg"]);	
					ErrorNoticeController.Instance.DisplayError(auth["kickMsg"]);
				}
				Application.LoadLevelAsync("Login");
				return;
			}
				
			if (auth.ContainsKey ("die") && auth ["die"] != null && auth ["die"] != string.Empty && int.Parse (auth ["die"]) == 1) {
				print ("Game is dead!");
				
				ErrorNoticeController.Instance.DisplayError("Game is offline");
				Application.LoadLevelAsync("GameContent");
				return;
			}
			
			if (auth.ContainsKey ("error") && auth ["error"] != null && auth ["error"] != string.Empty) {
				print (auth ["error"]);
				
				ErrorNoticeController.Instance.DisplayError(auth ["error"]);
			}
			
			if (auth.ContainsKey("playerid"))
				MainController.Instance().playerid = auth["playerid"];
			else{
				print("player id not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}
			
			if (auth.ContainsKey("ucurrency"))
				MainController.Instance().ucurrency = auth["ucurrency"];
			else{
				print("currency not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}
			
			if (auth.ContainsKey("username"))
				MainController.Instance().username = auth["username"];
			else{
				print("username not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}
	    }	

		Application.LoadLevelAsync ("GameContent");
	}
	
	/// <summary>
	/// Handles both the initial history load and bet replies. Steps run in order: request-ID check,
	/// die, error (shown but not fatal), kick, history, then result parsing. Missing winamt or
	/// balance aborts without changing screens.
	/// </summary>
	private void LoadHistoryResult(string reply) {
		EventSystem.SetActive(true);
		
		LoadingController.Instance().HideLoading();
        
		MonkeyApiController.myCallback -= new MonkeyApiController.Callback(LoadHistoryResult);

    	if(reply.IndexOf("connectionfail") > -1) {
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}

		print (reply);
		
		var json = JsonConvert.DeserializeObject<Dictionary<string, object>> (reply);
		if (json.ContainsKey ("slotArcadeResult")) {
			print (json["slotArcadeResult"]);
			var detail = JsonConvert.DeserializeObject<Dictionary<string, string>> (json["slotArcadeResult"].ToString());
			// The reply must echo the request ID last generated by MainController; a mismatch
			// stops processing.
			if(detail.ContainsKey("requestid") && !MainController.IsSameRequestID(detail["requestid"])) {
				print("Security breached, abondon ship!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
				return;
			}

			if (detail.ContainsKey("die") && detail["die"] != null && int.Parse (detail["die"]) == 1) {
				print ("Game is dead!");
				ErrorNoticeController.Instance.DisplayError("Game is offline");
				Application.LoadLevelAsync("GameContent");
				return;
			}
			
			if (detail.ContainsKey("error") && detail["error"] != null) {
				print (detail["error"]);
				
				ErrorNoticeController.Instance.DisplayError(detail["error"]);
			}
			
			if (detail.ContainsKey("kick") && int.Parse(detail["kick"]) == 1) {
				if(!detail.ContainsKey("kickMsg") || detail["kickMsg"] == string.Empty || detail["kickMsg"] == null) {
					print ("Kick reason not specify!");
					ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
				}
				else {
					print (detail["kickMsg"]);	
					ErrorNoticeController.Instance.DisplayError(detail["kickMsg"]);
				}
				Application.LoadLevelAsync("Login");
				return;
			}

			if (detail.ContainsKey ("history")) {
				history = detail["history"];
			}
			else {
				print ("There must be a history to tell!");
				history = string.Empty;
			}

			
			bool noResult = false;
			if (!detail.ContainsKey("result")) {
				noResult = true;
			}
			else if (detail["result"] == string.Empty) {
				noResult = true;
			}
			else {
				// The result arrives '#'-separated; for example, "2#1#0" becomes {2,1,0}.
				string[] parts = detail["result"].Split('#');
				result.Add(new int[]{int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2])});
			}
			if (!noResult) {
				if (detail.ContainsKey("winamt") == false) {
					print ("Time to pay back!");
					totalWin = 0;
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
					return;
				} 
				// Invariant culture keeps a '.' decimal point parsing the same on any device
				// locale.
				totalWin = float.Parse(detail["winamt"], System.Globalization.CultureInfo.InvariantCulture);
				if (detail.ContainsKey ("playernewbalance") == false) {
					print ("How are you going to play if you don have credit?");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
					return;
				}
				MainController.Instance().balance = float.Parse(detail["playernewbalance"], System.Globalization.CultureInfo.InvariantCulture);
			}

			if (noResult) {
				UpdateHistory();
				ShowBetScreen(true);

				// Rebet starts disabled on a reply that carries no result.
				ButtonRebet.interactable = false;

				TextBalance.text = MainController.Instance().balance.ToString("f2");
			}
			else {
				ShowSpinningScreen();
			}
		}
		else {
		ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
		}
	}
}
