/*
 * Runs one slot machine screen: it sends each bet to the server through SlotMachineApiController,
 * reads the reply into the symbol grid, free-spin count, balance and winning lines, then plays the
 * spin. A reply drives a fixed chain: ServerResult calls Spin, which hands each reel its symbols
 * and starts StopSpin; ManualStop halts the reels one by one, CheckWin shows wins or free-spin
 * awards, and AfterEffect resets the buttons and, with auto-spin on, places the next bet. The
 * spinning flag spans that whole chain, so PlaceBet cannot overlap it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;
using System.Net.Sockets;

public class SlotMachineController : MonoBehaviour {
	/// <summary>
	/// Sent as the slot id in every result request.
	/// </summary>
	public const string SLOTID = "17";
	
	/// <summary>
	/// Passed to the server when leaving the game.
	/// </summary>
	public const int GameID = 3;
	
	/// <summary>
	/// Set in Start; SlotMachineEffect reaches the controller through it to call AfterEffect.
	/// </summary>
	public static SlotMachineController instance;

	[Header("Settings")]
	public float StopSpinTimer = 1.5f;
	
		public int TotalReel = 5;
	public int TotalRow = 3;
	public int MaxLine = 30;
	public float MaxReelSpinSpeed = -1000;
	public float AnimationInterval = 0.5f;
	
	[Header("UI")]
	public GameObject EventSystem;
	public GameObject EffectController;
	public SlotMachineLineManager LineManager;
	public SlotMachinePayLineController PayLineController;
	public InfoDisplayController InfoController;

		public TextMeshProUGUI TextTotalBet;
	public TextMeshProUGUI TextTotalLine;
	public TextMeshProUGUI TextBet;
	public TextMeshProUGUI TextBalance;
		public TextMeshProUGUI TextCash;
	public TextMeshProUGUI TextRegister;

	public TextMeshProUGUI TextWin;
	public TextMeshProUGUI TextChipWin;
	public TextMeshProUGUI TextCashWin;
	public TextMeshProUGUI TextRegisterWin;
	public TextMeshProUGUI TextInfo;
		public TextMeshProUGUI TextJackpot;

	public TextMeshProUGUI TextTotalFreeSpin;

	public GameObject ButtonSpin;
	public GameObject ButtonStopSpin;
	public GameObject ButtonFreeSpin;
	public GameObject ButtonAutoSpin;

	public GameObject PayTable;

	public AudioClip AddLineClip;
	public AudioClip RemoveLineClip;
	public AudioClip AddBetClip;
	public AudioClip RemoveBetClip;

	public AudioClip SpinningClip;
	public AudioClip ViewPayClip;

	public AudioClip WinClip;
	public AudioClip WinFreeSpinClip;
	public AudioClip JackpotClip;
	public AudioClip[] WinSequenceClip;

	public AudioSource SourceSpin;

	public RectTransform BackgroundCanvas;

	public float MaxBetPerLine;
	public float MinBetPerLine;
	
	//reel engine
	public float StopInterval;
	
	public GameObject ReelHolder;
	public GameObject ReelPrefab;
	private List<GameObject> ReelList;
	private GameObject[] valueMods;

	//private variable
	
	private bool spinning;
	private bool stopping;

	/// <summary>
	/// Free spins left, as last reported by the server; a positive value marks the next request as
	/// a free spin and, while ButtonFreeSpin is hidden, is read by CheckWin as a fresh award.
	/// </summary>
	private int freeSpin;
	private int currentLine;
	private float currentBet;
	/// <summary>
	/// Comma-separated symbol codes from the server, row by row across the reels; Spin reads it and
	/// ConvertToNum maps each code.
	/// </summary>
	private string result;
	private float winAmount;
	private float chipWinAmount;
	private float registerWinAmount;
	private float cashWinAmount;
	/// <summary>
	/// Comma-separated 1-based line numbers that won, split into lineResult by CheckWin.
	/// </summary>
	private string winRow;

	/// <summary>
	/// When true, AfterEffect places a new bet after each finished spin, and AddLine, AddBet and
	/// MaxBet do nothing.
	/// </summary>
	private bool autoSpin;
	private bool middleEnable;

	private List<GameObject> reels;

	void Start () {
		instance = this;
		PayTable.SetActive(false);
		// EventSystem stays off until ServerResult takes its history branch, the only place that
		// turns it back on, so input waits for the first reply.
		EventSystem.SetActive(false);
		InitReel();
		InitValue();
		SlotMachineApiController.myCallback += ServerResult;
		// The opening request carries zero lines and zero bet; ServerResult handles its reply, and
		// if that reply has a displayresult it goes on to Spin like any bet.
		SlotMachineApiController.Instance().GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 1, SLOTID, freeSpin>0?1:0, MainController.GenerateRequestID(), MainController.Instance().gameid ,0, 0);
    }
	/// <summary>
	/// Starts at all lines and the lowest bet per line; ComputeTotalBet draws them before
	/// HideBetLine clears the drawn lines.
	/// </summary>
	private void InitValue(){
		InfoController.ChangeText("~Welcome~");
		// FindGameObjectsWithTag returns only active objects, so a ValueMod object inactive at
		// this point is never toggled by FreeSpinMode.
		valueMods = GameObject.FindGameObjectsWithTag("ValueMod");
		TextBalance.text = MainController.Instance().balance.ToString("f2");
		TextWin.text = "0.00";

		currentLine = MaxLine;
		currentBet = MinBetPerLine;
		ComputeTotalBet();
		PayLineController.HideBetLine();
	}
		
	/// <summary>
	/// Ignored while a spin is in progress; spinning stays true until CheckWin finishes or a
	/// connection failure or a reply without a result resets it.
	/// </summary>
	public void PlaceBet(){
		if(spinning){
			return;
		}
		// Stops any running balance tween and shows the stored balance with the win reset before
		// the new bet goes out.
		if(EffectController != null){
			EffectController.SendMessage("AnimateBalanceEnd");
			TextBalance.text = MainController.Instance().balance.ToString("f2");
			TextWin.text = "0.00";
		}
		
		spinning = true;
		middleEnable = false;

		// ServerResult removes itself from myCallback when a reply arrives, so each bet subscribes
		// again. The stake sent is currentLine*currentBet, e.g. 30 lines at 0.5 gives 15.
		SlotMachineApiController.myCallback += ServerResult;
		SlotMachineApiController.Instance().GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 1, SLOTID, freeSpin>0?1:0, MainController.GenerateRequestID(), MainController.Instance().gameid ,currentLine, currentLine*currentBet);
	}
	private void UpdateWinTransparent(float value){
		TextChipWin.color = new Color(TextChipWin.color.r, TextChipWin.color.g, TextChipWin.color.b, value);
	}

    /// <summary>
    /// Turning auto-spin on places a bet at once; PlaceBet ignores it if a spin is running, and the
    /// loop continues from AfterEffect. Turning it off lets the current spin finish without
    /// starting another.
    /// </summary>
    public void ToggleAutoSpin()
    {	
    	autoSpin = !autoSpin;
    	if(autoSpin){
    		if(EffectController != null){
    			EffectController.SendMessage("ToggleAutoSpin", true);
    		}	
    		PlaceBet();
    	}else{
    		if(EffectController != null){
    			EffectController.SendMessage("ToggleAutoSpin", false);
    		}
    	}
    }

    public void MiddlePressed()
    {
    }
	
	/// <summary>
	/// Called from ServerResult once result, winAmount and winRow hold the new reply.
	/// </summary>
	public void Spin(){
		if(EffectController != null){
			EffectController.SendMessage("HideInfo", true);
		}
		
		// A win-line cycle left from the previous spin is stopped before the new reels come in.
		if(IsInvoking("ShowWinLine")){
			CancelInvoke("ShowWinLine");
		}
		for( int r = 0 ; r < TotalReel ; r++ ){
			reels[r].SendMessage("StopAnimation");
		}
		
		if(freeSpin>0){
			InfoController.ChangeText(freeSpin + " Free Spin remaining.");
		}else{
			InfoController.ChangeText("~Good Luck~");
		}
		
		if(SourceSpin != null){
			SourceSpin.volume = 1;
			SourceSpin.Play();
		}

		// In free-spin mode ButtonFreeSpin is shown and no stake is taken; otherwise the shown
		// balance drops by lines times bet until AfterEffect writes the server's balance.
		if(!ButtonFreeSpin.activeSelf){
			TextFadeIn();
			TextBalance.text = (double.Parse(TextBalance.text) - (currentLine * currentBet)).ToString("f2");
		}
		
		// Leaves free-spin mode once the server reports none left.
		if(freeSpin==0){
			FreeSpinMode(false);
		}
		
		PayLineController.ShowBetLine(currentLine);
		PayLineController.HideBetLine();
		
		int i;
		int row = 0;
		// result must hold at least TotalReel*TotalRow codes, laid out row by row.
		string[] resultArray = result.Split(',');
		List<int> iconResult;
		for( i = 0 ; i < TotalReel ; i++ ){
			iconResult = new List<int>();
			
			row = 0;
			while(row < TotalRow){				
				// Reel i, row r sits at index i + TotalReel*r; with 5 reels and 3 rows, reel 2
				// takes indices 2, 7 and 12.
				int index = i + (TotalReel*row);
				// Inserting at the front reverses the order, so each reel's list holds the last
				// row first.
				iconResult.Insert(0, ConvertToNum( resultArray[index] ) );
				
				row++;
			}

			reels[i].GetComponent<SlotMachineReelControllerv2>().AssignResult(i, iconResult);
		}

		spinning = true;
		// Starts the timed stop chain; the result is already assigned, so the reels can stop on
		// it.
		StartCoroutine("StopSpin");
	}
	/// <summary>
	/// Keeps the reels spinning for StopSpinTimer seconds before ManualStop begins halting them.
	/// </summary>
	private IEnumerator StopSpin(){
		yield return new WaitForSeconds(StopSpinTimer);
		StartCoroutine(ManualStop());
	}
	
	/// <summary>
	/// Fades the spin sound out, then halts the reels left to right, waiting StopInterval seconds
	/// after each and half a second more before CheckWin.
	/// </summary>
	private IEnumerator ManualStop(){
		middleEnable = false;
		ButtonStopSpin.SetActive(false);

		iTween.AudioTo(gameObject, iTween.Hash("audiosource", SourceSpin, "volume", 0, "easetype", "linear"));

        for (int i = 0; i < TotalReel; i++)
        {
            reels[i].GetComponent<SlotMachineReelControllerv2>().StopReelSpin();
			yield return new WaitForSeconds (StopInterval);
		}

		yield return new WaitForSeconds (0.5f);
		
		StartCoroutine(CheckWin());
	}

	/// <summary>
	/// A cash win takes the first branch; otherwise a free-spin count that appears while
	/// ButtonFreeSpin is still hidden counts as a new award. Both paths end in AfterEffect, after
	/// spinning is cleared.
	/// </summary>
	private IEnumerator CheckWin(){
		
		yield return new WaitForSeconds (0.25f);
		
		//open line effect
		if(winAmount>0 || (freeSpin>0 && !ButtonFreeSpin.activeSelf)){
			// With free spins but no win, winRow is whatever the last reply that carried it set.
			lineResult = winRow.Split(',');
			PayLineController.HideBetLineWithNumber();
			currentLineIndex = 0;
		}
		
		if(winAmount>0){
			print("Win "+winAmount);
			if(EffectController != null){
				// The count-up lasts 0.8 s per winning line, e.g. 3 lines gives 2.4 s.
				EffectController.SendMessage("WinCredit", new object[]{winAmount, lineResult.Length*0.8f});
			}	
		
			yield return new WaitForSeconds (0.1f);

			print("win amount : "+ winAmount);
            TextWin.text = winAmount.ToString("f2");
            currentLineIndex = 0;

			// ShowWinLine repeats every AnimationInterval seconds until Spin or AddLine cancels
			// it.
			InvokeRepeating("ShowWinLine", 0, AnimationInterval);
			yield return new WaitForSeconds(0.5f);			
			
			if(EffectController != null){
				EffectController.SendMessage("AnimateBalance");
			}
		}else if(freeSpin>0 && !ButtonFreeSpin.activeSelf){
			print("win free spin");

			if(WinFreeSpinClip != null){
				GetComponent<AudioSource>().PlayOneShot(WinFreeSpinClip);
			}
			
			if(EffectController != null){
				EffectController.SetActive(true);
				EffectController.SendMessage("WinFreeSpin");
			}
			
			yield return new WaitForSeconds(2);
			
			if(EffectController != null){
				EffectController.SendMessage("HideFreeSpin");
			}
		}
		
		// Clearing spinning here, after the effects, is what lets PlaceBet accept the next bet.
		spinning = false;
		middleEnable = true;

		AfterEffect();

		if(EffectController != null){
			EffectController.SendMessage("HideInfo", false);
		}
		
	}
	
	/// <summary>
	/// Entering free-spin mode here shows ButtonFreeSpin, so CheckWin will not treat the remaining
	/// free spins as new awards. With auto-spin on it loops straight into PlaceBet.
	/// </summary>
	public void AfterEffect(){
		string text = string.Empty;
		if(winAmount > 0){
			text +=  "Win Line : "+winRow +". \n Win Amount : " + winAmount + " .";
		}
		if(freeSpin > 0 && !ButtonFreeSpin.activeSelf){
			FreeSpinMode(true);
		}

		InfoController.ChangeText(text);
		ButtonSpin.SetActive(true);
		ButtonStopSpin.SetActive(false);

		// Replaces the balance lowered in Spin with the value the server returned.
		TextBalance.text = MainController.Instance().balance.ToString("f2");

		if(autoSpin){

			PlaceBet();
		}
	}

	/// <summary>
	/// Fades 0 to 1 over 0.2 s, then TextFadeOut waits 2 s and fades back over 0.5 s; both steps
	/// report each value to TextAlpha.
	/// </summary>
	void TextFadeIn(){
		iTween.ValueTo(gameObject,iTween.Hash(
									"from",0,
									"to",1,
									"time",0.2f,
									"easetype","linear",
									"onupdate",
									"TextAlpha",
									"oncomplete",
									"TextFadeOut"
									));
	}
	void TextFadeOut(){
		iTween.ValueTo(gameObject,iTween.Hash(
									"delay", 2,
									"from",1,
									"to",0,
									"time",0.5f,
									"easetype","linear",
									"onupdate",
									"TextAlpha"
									));
	}
	void TextAlpha(float v){
	}

    private void GotWin(){
    }
	private int currentLineIndex;
	private string[] lineResult;

	/// <summary>
	/// Steps through lineResult one line per call and wraps after the last; with lines "3,7" it
	/// shows 3, 7, 3 and so on. Each call lights the pay line and animates its matching icons.
	/// </summary>
	void ShowWinLine(){
        if (currentLineIndex == lineResult.Length)
        {
            currentLineIndex = 0;
        }

        PayLineController.ShowWinLine (int.Parse( lineResult[currentLineIndex] ));
		CheckWinRow(int.Parse( lineResult[currentLineIndex] ));

		currentLineIndex++;
	}

	public void ManualStopTest(){
	}
    private void Update()
    {
        // Escape leaves the game only in the Windows player.
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ExitGame();
            }
        }

    }
	/// <summary>
	/// ExitResult loads the GameContent scene whatever the reply holds.
	/// </summary>
	public void ExitGame(){
		if(LoadingController.Instance()){
			LoadingController.Instance().ShowLoading();
		}

		SlotMachineApiController.myCallback += ExitResult;
		SlotMachineApiController.ExitGame(MainController.Instance().ssid, MainController.Instance().username, GameID);
	}

	/// <summary>
	/// Opening the pay table turns auto-spin off, so the current spin ends without placing another.
	/// </summary>
	public void DisplayPayTable(bool open){
		PayTable.SetActive(open);
		if(open){
			PayTable.SendMessage("Open");
			if(autoSpin){
				autoSpin = false;
			}
		}
	}

	/// <summary>
	/// The line count is clamped to 1..MaxLine: with MaxLine 30 and 28 lines, +5 gives 30; with 2
	/// lines, -5 gives 1.
	/// </summary>
	public void AddLine(int i){
		if(autoSpin){
			return;
		}
		// Stops the win-line cycle before ComputeTotalBet draws the bet lines.
		if(IsInvoking("ShowWinLine")){
			CancelInvoke("ShowWinLine");
		}

		if(i>0){
			if(AddLineClip != null){
				GetComponent<AudioSource>().PlayOneShot(AddLineClip);
			}
		}else{
			if(RemoveLineClip != null){
				GetComponent<AudioSource>().PlayOneShot(RemoveLineClip);
			}
		}
		
		if(currentLine + i >= MaxLine){
			currentLine = MaxLine;
		}else if(currentLine + i <= 1){
			currentLine = 1;
		}else{
			currentLine += i;
		}
		ComputeTotalBet();
	}

	/// <summary>
	/// Clamps the bet per line between MinBetPerLine and MaxBetPerLine the same way AddLine clamps
	/// lines.
	/// </summary>
	public void AddBet(float i){
		if(autoSpin){
			return;
		}
		if(i>0){
			if(AddBetClip != null){
				GetComponent<AudioSource>().PlayOneShot(AddBetClip);
			}
		}else{
			if(RemoveBetClip != null){
				GetComponent<AudioSource>().PlayOneShot(RemoveBetClip);
			}
		}

		if(currentBet + i >= MaxBetPerLine){
			currentBet = MaxBetPerLine;
		}else if(currentBet + i <= MinBetPerLine){
			currentBet = MinBetPerLine;
		}else{
			currentBet += i;
		}

		ComputeTotalBet();	
	}

	/// <summary>
	/// Does nothing during free spins, so the lines and bet of that round stay as they are.
	/// </summary>
	public void MaxBet(){
		if(autoSpin){
			return;
		}
		if(freeSpin==0){
			currentBet = MaxBetPerLine;
			currentLine = MaxLine;
			ComputeTotalBet();	
		}
	}
	
	/// <summary>
	/// Handles every result reply, from Start and from PlaceBet, and unsubscribes itself first, so
	/// a later reply reaches it only after a new subscription.
	/// </summary>
	public void ServerResult(string r){
		if(LoadingController.Instance() != null){
			LoadingController.Instance().HideLoading();
		}
		SlotMachineApiController.myCallback -= ServerResult;
		// A reply containing "connectionfail" clears the spin state so the player can bet again.
		if(r.IndexOf("connectionfail")>-1){
			spinning = false;
			middleEnable = true;
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;	
		}
		var success = true;
		var getHistory = false;
		Dictionary<string, object> json = JsonConvert.DeserializeObject<Dictionary<string, object>>(r);
		
		if(json.ContainsKey("slotArcadeResult")){
			print(json["slotArcadeResult"]);
			// slotArcadeResult holds a second JSON object, parsed again into string pairs.
			Dictionary<string, string> res = JsonConvert.DeserializeObject<Dictionary<string, string>>(json["slotArcadeResult"].ToString());

			// die equal to 1 loads GameContent, and kick equal to 1 below loads Login; both return
			// before any later field is read.
			if (res ["die"] != null && int.Parse (res ["die"]) == 1) {
				print ("the game is dead!");
				ErrorNoticeController.Instance.DisplayError ("Game is offline.");
				Application.LoadLevelAsync ("GameContent");
				return;
			}

			// An error is shown, but handling goes on with the remaining fields.
			if (res.ContainsKey ("error") && res ["error"] != null) {
				print (res["error"]);
				ErrorNoticeController.Instance.DisplayError (res["error"]);
				success = false;
			}

			if (res ["kick"] != null && int.Parse (res ["kick"]) == 1) {
				print ("Kick!");
				if (res ["kickMsg"] != null) {
					if (res ["kickMsg"].Length == 0) {
						ErrorNoticeController.Instance.DisplayError ("You have been kicked. Kick reason not specify.");
					} else {
						ErrorNoticeController.Instance.DisplayError (res ["kickMsg"]);
					}
				}
				Application.LoadLevelAsync ("Login");
				return;
			}
			
			// A missing or null displayresult keeps the old result and sends the reply to the
			// history branch instead of Spin.
			if(res.ContainsKey("displayresult")){
				if(res["displayresult"] != null){
					result = res["displayresult"];
				}else{
					getHistory = true;
				}
			}else{
				getHistory = true;
				print("result not found!");
			}
			

			if(res.ContainsKey("freespin")){
				if(res["freespin"] != null){
					freeSpin = int.Parse(res["freespin"]);
				}else{
					freeSpin = 0;
				}
			}else{
				print("freespin not found!");
				freeSpin = 0;
			}

			if(res["playernewbalance"] != null){
				// The invariant culture makes a dot decimal point read the same under every device
				// locale.
				MainController.Instance().balance = double.Parse(res["playernewbalance"], System.Globalization.CultureInfo.InvariantCulture);
			}else{
				print("playernewbalance not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
			}
			
			// A different request id is only logged; the reply is still used.
			if(res["requestid"] != null && !MainController.IsSameRequestID(res["requestid"])){
				print("different request id");
			}
			if(res["jackpot"] != null){
				TextJackpot.text = res["jackpot"];
			}else{
				print("jackpot not found!");
				TextJackpot.text = "0";
			}
			
			
			// History branch: restores free-spin mode and its line count from the server,
			// re-enables input and clears spinning without moving the reels.
			if(getHistory){
				EventSystem.SetActive(true);
				if(freeSpin>0){
					if(res["betlines"] != null){
						currentLine = int.Parse(res["betlines"]);
					}else{
						print("betlines not found!");
						ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
					}
					
					InfoController.ChangeText("You have "+freeSpin+" Free Spin remaining.");
					FreeSpinMode(true);
					
					
					TextBalance.text = MainController.Instance().balance.ToString("f2");
				}else{
					FreeSpinMode(false);
				}
								
				print("get history completed");
				if(LoadingController.Instance()){
					LoadingController.Instance().HideLoading();
				}

				if(EffectController != null){
					EffectController.SendMessage("HideInfo", false);
				}
				middleEnable = true;
				spinning = false;

			}else{
				// Spin branch: stores the win amount and winning lines that CheckWin will show,
				// then plays the reels; a null winamt or winrow leaves the previous value in
				// place.
				if(res["winamt"] != null){
					winAmount = float.Parse(res["winamt"], System.Globalization.CultureInfo.InvariantCulture);
				}else{
					print("winamt not found!");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
				}
				if(res["winrow"] != null){
					winRow = res["winrow"];
				}else{
					print("winrow not found!");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
				}
				Spin();
			}
			
		}
	}
	
	/// <summary>
	/// true swaps Spin for FreeSpin and hides every cached ValueMod object; false restores both.
	/// </summary>
	private void FreeSpinMode(bool free){
		if(free){
			ButtonSpin.SetActive(false);
			ButtonFreeSpin.SetActive(true);
			
			foreach(GameObject g in valueMods){
				g.SetActive(false);	
			}
		}else{
			ButtonSpin.SetActive(true);
			ButtonFreeSpin.SetActive(false);
			
			foreach(GameObject g in valueMods){
				g.SetActive(true);	
			}
		}
	}
	
	private IEnumerator DelayStopAfterSpin(){
		yield return new WaitForSeconds (2.5f);
		
		DisplayResult();
	}
	
	public void DisplayResult(){
	}
	
	/// <summary>
	/// The total is bet per line times lines, e.g. 0.5 × 30 shows 15.00; the bet itself shows one
	/// decimal.
	/// </summary>
	private void ComputeTotalBet(){
		PayLineController.ShowBetLine(currentLine);
		
		TextTotalLine.text = currentLine.ToString();
		TextBet.text = currentBet.ToString("f1");
		TextTotalBet.text = (currentBet * currentLine).ToString("f2");
	}
	
	//===========  ASSISTANCE FUNCTION ===========
	public void ExitResult(string s){
		// Unsubscribes first, so later replies are not handled as exit replies.
		SlotMachineApiController.myCallback -= ExitResult;
		Application.LoadLevelAsync("GameContent");
	}

	/// <summary>
	/// Builds TotalReel reels from ReelPrefab under ReelHolder in order, so reels[i] is column i of
	/// the result grid.
	/// </summary>
	private void InitReel(){

		reels = new List<GameObject> ();
		for (int i = 0; i < TotalReel; i++)
		{
			GameObject o = Instantiate (ReelPrefab);
			reels.Add(o);
			reels [i].transform.SetParent (ReelHolder.transform);
			// SetParent keeps the world transform by default, which can change the local scale, so
			// it is reset to 1.
			reels [i].transform.localScale = new Vector3 (1, 1, 1);
		}
	}
	/// <summary>
	/// Maps a symbol code from result to its icon index 0 to 11; an unknown code gives -1.
	/// </summary>
	public int ConvertToNum(string s){
		int i = -1;
		switch (s) {
		case "E":
			i = 0;
			break;
		case "F":
			i = 1;
			break;
		case "I":
			i = 2;
			break;
		case "J":
			i = 3;
			break;
		case "C":
			i = 4;
			break;
		case "D":
			i = 5;
			break;
		case "G":
			i = 6;
			break;
		case "H":
			i = 7;
			break;
		case "A":
			i = 8;
			break;
		case "B":
			i = 9;
			break;
		case "Scatter":
			i = 10;
			break;
		case "Wild":
			i = 11;
			break;
		}

		return i;
	}
	/// <summary>
	/// Inverse of ConvertToNum; an index outside 0 to 11 gives an empty string.
	/// </summary>
	public string ConvertToString(int i){
		string s = string.Empty;
		switch (i) {
		case 0:
			s = "E";
			break;
		case 1:
			s = "F";
			break;
		case 2:
			s = "I";
			break;
		case 3:
			s = "J";
			break;
		case 4:
			s = "C";
			break;
		case 5:
			s = "D";
			break;
		case 6:
			s = "G";
			break;
		case 7:
			s = "H";
			break;
		case 8:
			s = "A";
			break;
		case 9:
			s = "B";	
			break;
		case 10:
			s = "Scatter";	
			break;
		case 11:
			s = "Wild";	
			break;
		}

		return s;
	}

	/// <summary>
	/// Fewest icons a line needs for a symbol to count, wilds included; Wild (11) and unknown
	/// indices have no case and give -1.
	/// </summary>
	public int MinIconToWin(int i){
		int value = -1;
		switch (i) {
		case 0:	//E
			value = 2;
			break;
		case 1:	//F
			value = 3;
			break;
		case 2:	//I
			value = 3;
			break;
		case 3:	//J
			value = 3;
			break;
		case 4:	//C
			value = 2;
			break;
		case 5:	//D
			value = 3;
			break;
		case 6:	//G
			value = 3;
			break;
		case 7:	//H
			value = 3;
			break;
		case 8:	//A
			value = 2;
			break;
		case 9:	//B	
			value = 3;	
			break;
		case 10:	//Scatter
			value = 3;
			break;
		}

		return value;
	}


	/// <summary>
	/// Takes a 1-based line number, turns it into an index into LineManager.SlotLine, and reads
	/// that line's row for each reel from PositionLine.
	/// </summary>
	void CheckWinRow(int i){
		i--;
		Dictionary<int, int> iconCounts = new Dictionary<int, int>();

		string[] positionArray = LineManager.SlotLine [i].PositionLine.Split(',');
		int iconType;
		List<SlotMachineIconController> iconRef;
		SlotMachineReelControllerv2 refController;

		int wildCount = 0;
		
		for (int j = 0; j < positionArray.Length; j++)
		{			
			refController = reels[j].GetComponent<SlotMachineReelControllerv2>();
			// With positions "1,1,1,1,1" every reel reads its row 1 symbol.
			iconType = refController.result[int.Parse(positionArray[j])];
			if(iconCounts.ContainsKey(iconType)){
				iconCounts[iconType] = iconCounts[iconType] + 1;
			}else{
				iconCounts[iconType] = 1;
			}

			// Wilds are counted apart and added to every symbol's count below.
			if(iconType == 11){
				wildCount++;
			}

			refController.StopAnimation();
		}

		foreach (KeyValuePair<int, int> pair in iconCounts){
			// A symbol wins when its count plus the wilds reaches its minimum, e.g. two A plus one
			// Wild gives 3 against 2. Wild gets -1 from MinIconToWin, so any wild on the line is
			// animated.
			if (MinIconToWin (pair.Key) <= (pair.Value + wildCount)) {
				for (int j = 0; j < positionArray.Length; j++)
				{
					refController = reels[j].GetComponent<SlotMachineReelControllerv2>();
					if(refController.result[int.Parse(positionArray[j])] == pair.Key || refController.result[int.Parse(positionArray[j])] == 11){
						iconRef = refController.ReelIconRef;
						// ReelIconRef is read at row + 1, one slot past the matching index in
						// result.
						iconRef[(int.Parse(positionArray[j])+1)].PlayAnimation ();
					}
				}
			}
		}

	}

}
