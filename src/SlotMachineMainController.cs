/*
 * Drives one slot machine screen: it lays out the reels, keeps the player's line count and
 * per-line bet, and runs each spin as a round trip to the server. A spin goes from Spin to
 * GetResultFromServer, then to ServerResult when the reply arrives; ServerResult rolls the reels
 * and starts DelayStopAfterSpin. That coroutine, or ManualStopSpin, calls DisplayResult to hand
 * the symbols to the reels, and SpinDone starts ComputeResult to show wins and free spins and to
 * chain auto-spins. The spinning flag, currentLine and currentBet are shared by all these steps.
 * Balance and session values live on MainController and are overwritten from server replies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using Newtonsoft.Json;


public class SlotMachineMainController : MonoBehaviour {

	/// <summary>
	/// Set in Awake so other components, and DisplayResult itself, reach this controller through
	/// Instance().
	/// </summary>
	private static SlotMachineMainController instance;

	/// <summary>
	/// Sent as the slot identifier in every GetResult request.
	/// </summary>
	public const string SLOTID = "17";

	public int GameID;

	/// <summary>
	/// Grid size; DisplayResult expects the server's symbol list to hold TotalReel × TotalRow
	/// entries, which is 15 with these defaults.
	/// </summary>
	public int TotalReel = 5;
	public int TotalRow = 3;
	public int MaxIcon = 8;

	/// <summary>
	/// Upper limits enforced by AddLine, AddBet and MaxBet; Reset starts the player at both
	/// maximums, a stake of 15 × 10 = 150 with the defaults.
	/// </summary>
	public int MaxLine = 15;
    public int MaxBetPerLine = 10;

	public float MaxReelSpinSpeed = 1000;
	public float MinReelSpinSpeed = 300;

	public GameObject EffectController;

	public Text TextTotalBet;
	public Text TextTotalLine;
	public Text TextBet;
	public Text TextBalance;
	public Text TextWin;
	public Text TextInfo;
    public Text TextJackpot;
    public Text TextTotalFreeSpin;

	public GameObject ButtonSpin;
	public GameObject ButtonStopSpin;
    public GameObject ButtonFreeSpin;
	public GameObject ButtonAutoSpin;
	public GameObject ButtonCenter;
	public GameObject PayTable;

	public AudioClip BGM;
	public AudioClip AddLineClip;
	public AudioClip RemoveLineClip;
	public AudioClip AddBetClip;
	public AudioClip RemoveBetClip;
	public AudioClip SpinningClip;
	public AudioClip ViewPayClip;
	public AudioClip WinClip;
    public AudioClip WinFreeSpinClip;
    public AudioClip JackpotClip;

	public RectTransform BackgroundCanvas;

	public GameObject ReelHolder;
	public GameObject ReelPrefab;
	public GameObject ReelIconPrefab;

	public SlotMachineLineController LineController;

	/// <summary>
	/// One reel per column, filled left to right by AddReel; the list index is also the reel number
	/// passed to Roll and SetReelResult.
	/// </summary>
	List<GameObject> ReelList;

    /// <summary>
    /// Objects tagged ValueMod, found once in Start and hidden by FreeSpinMode while free spins
    /// remain.
    /// </summary>
    private GameObject[] valueMods;

	/// <summary>
	/// True from Spin until the result is shown or the request fails; while it is set, AddLine,
	/// AddBet and MaxBet do nothing and a centre-button press stops the reels instead of spinning.
	/// </summary>
	bool spinning;
	bool autoSpin;

    /// <summary>
    /// Free spins left, as reported by the server; while above zero, requests are flagged as free
    /// and send no stake.
    /// </summary>
    int freeSpin;
	int currentLine;
	int currentBet;

	/// <summary>
	/// Comma-separated symbol codes from the last reply's displayresult, laid out row by row.
	/// </summary>
	string result;

    float winAmount;
    /// <summary>
    /// Comma-separated winning line numbers from the last spin; an empty string means no win.
    /// </summary>
    string winRow;

    float jackpot;

	AudioSource SpinAudioSource;

	/// <summary>
	/// Win lines being cycled by ShowWinLine, and the position reached in that cycle.
	/// </summary>
	string[] lineResult;
	int currentLineIndex;

	public static SlotMachineMainController Instance()
	{
		return instance;
	}

	/// <summary>
	/// Awake runs before any Start, so Instance() is ready for objects that look it up during their
	/// own Start.
	/// </summary>
	void Awake(){
		instance = this;
	}
	// Use this for initialization
	void Start () {

		spinning = false;
		autoSpin = false;


		ReelList = new List<GameObject>();

		// Reels must exist before anything reads ReelList; Reset then writes the starting line
		// count and bet to the labels.
		AddReel();
		Reset();

        valueMods = GameObject.FindGameObjectsWithTag("ValueMod");

		ButtonSpin.SetActive(true);
		ButtonStopSpin.SetActive(false);
        ButtonFreeSpin.SetActive(false);

        // Shows every payline to match the maximum line count that Reset has just set.
        for (int i = 1; i <= MaxLine; i++)
        {
			LineController.ShowLine(true,i);
		}

		SetAutoSpin(false);


		PayTable.SetActive(false);

		TextWin.text = "0"; 
		TextInfo.text = "Welcome!";

		// A separate source, so ManualStopSpin can fade the spin loop without touching the
		// one-shot effects played on this object's own AudioSource.
		SpinAudioSource = new GameObject("SpinAudioSource").AddComponent<AudioSource>();
		SpinAudioSource.playOnAwake = false;
		SpinAudioSource.clip = SpinningClip;

		// The first request sends zero lines and zero stake; if its reply carries no
		// displayresult, ServerResult only rebuilds free-spin state and re-enables the button
		// rather than rolling.
		SlotMachineApiController.myCallback += new SlotMachineApiController.Callback (ServerResult);
        SlotMachineApiController.Instance()
			.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 1, SLOTID,
              	freeSpin > 0 ?1:0,
				MainController.GenerateRequestID (), MainController.Instance().gameid, 0, 0f);

	}

	/// <summary>
	/// One button both starts a spin and, while the reels turn, cuts the timed wait short.
	/// </summary>
	public void ButtonCenterPressed()
	{
		if (!spinning) 
		{
			Spin ();
		}
		else
		{
			ManualStopSpin ();
		}
	}

	public void ExitGame()
	{
		if(LoadingController.Instance())
		{
			LoadingController.Instance().ShowLoading();
		}

		if(LoadingController.Instance())
			LoadingController.Instance().ShowLoading();

		// ExitResult removes this subscription when the reply comes, then loads Login for a kicked
		// player and GameContent otherwise.
		SlotMachineApiController.myCallback += new SlotMachineApiController.Callback (ExitResult);
        SlotMachineApiController.ExitGame(MainController.Instance().ssid, MainController.Instance().username,GameID);

	}

	/// <summary>
	/// Passing true toggles auto-spin and passing false always turns it off; turning it on starts a
	/// spin at once.
	/// </summary>
	public void SetAutoSpin(bool auto)
	{
		if (auto)
			autoSpin = !autoSpin;
		else
			autoSpin = auto;

		if (autoSpin)
		{
			Spin();
			// Spin switches auto-spin off itself when credit is short, and that nested call has
			// already greyed the button and stopped the effect, so nothing more is done here.
			if (!autoSpin)
				return;
			if(ButtonAutoSpin.GetComponent<Image>())
				ButtonAutoSpin.GetComponent<Image>().color = new Color(1,1,1);
			if (EffectController != null)
				EffectController.SendMessage("AutoSpinAnimate",true);
		}
		else
		{
			if(ButtonAutoSpin.GetComponent<Image>())
				ButtonAutoSpin.GetComponent<Image>().color = new Color(0.5f,0.5f,0.5f);

			if (EffectController != null)
				EffectController.SendMessage("AutoSpinAnimate",false);
		}
	}

	public void DisplayPayTable(bool open)
	{
		PayTable.SetActive(open);

		// Opening the pay table also stops auto-spin, so no new spin starts behind it.
		if (open){
			if (autoSpin) 
			{
				SetAutoSpin(false);
			}

			GetComponent<AudioSource>().PlayOneShot(ViewPayClip);
			PayTable.GetComponent<SlotMachineGuideController>().Open();
		}
	}

	#region ExitResult
	public void ExitResult(string s){

		// The handler removes itself first, so a later reply is not also routed here.
		SlotMachineApiController.myCallback -= new SlotMachineApiController.Callback (ExitResult);
		// On a connection failure the player still leaves to GameContent, with an error shown.
		if (s.IndexOf("connectionfail") > -1)
		{
			Application.LoadLevelAsync("GameContent");
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}

		Dictionary<string, object> json = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);

		#region auth
		if (json.ContainsKey("auth"))
		{
			print (json["auth"]);
			Dictionary<string, string> auth = JsonConvert.DeserializeObject<Dictionary<string, string>>(json["auth"].ToString());


			// A kicked player goes to Login with the server's message, or a default one when
			// kickMsg is empty; a kick value that is not numeric makes int.Parse throw.
			if (auth.ContainsKey("kick") && (int.Parse(auth["kick"]) == 1))
			{
				if (auth["kickMsg"] == null || auth["kickMsg"] == "")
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

			// The die and error entries only show a message; the exit still continues.
			if (auth.ContainsKey("die") && auth["die"] != null && auth["die"] != "")
			{
				if (int.Parse(auth["die"]) == 1)
				{
					print ("Game is dead!");
					ErrorNoticeController.Instance.DisplayError("Game is offline");
				}
			}

			if (auth.ContainsKey("error") && auth["error"] != null)
			{
				print (auth["error"]);
				ErrorNoticeController.Instance.DisplayError(auth["error"]);
			}


			// Session values are copied into MainController for later requests; each missing one
			// shows a server error, but the scene change still happens.
			if (auth.ContainsKey("playerid")){
				MainController.Instance().playerid = auth["playerid"];
			}
			else{
				print ("player id not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}

			if (auth.ContainsKey("ucurrency")){
				MainController.Instance().ucurrency = auth["ucurrency"];
			}
			else{
				print ("currency not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}

			if (auth.ContainsKey("username")){
				MainController.Instance().username = auth["username"];
			}
			else{
				print ("username not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}
		}
		#endregion

		Application.LoadLevelAsync("GameContent");

	}
	#endregion
	
	public void AddLine(int i)
	{
		// Any running win-line cycle stops, even if the change is then refused, so its timer does
		// not keep toggling lines that this method redraws.
		if(IsInvoking("ShowWinLine"))
		{
			CancelInvoke ("ShowWinLine");
		}

		if (!spinning) 
		{
			// The new count must stay within 1..MaxLine and the new stake strictly below the
			// balance; with a balance of 100 and a bet of 10, going from 9 to 10 lines (stake 100)
			// is refused.
			if (currentLine + i > 0 && currentLine + i <= MaxLine && currentBet * (currentLine + i) < MainController.Instance().balance) 
			{
				if(i > 0)
					GetComponent<AudioSource>().PlayOneShot(AddLineClip);
				else
					GetComponent<AudioSource>().PlayOneShot(RemoveLineClip);

				for (int j = 1; j <= MaxLine; j++)
				{
					if( j <= (currentLine+i))
					{
						LineController.ShowLine(true,j);
					}
					else
					{
						LineController.ShowLine(false,j);
					}
					
				}

				if(autoSpin){
					SetAutoSpin(false);
				}

				currentLine += i;
				ComputeTotalBet ();
			}
		}
	}

	public void AddBet(int i)
	{
		if (!spinning) 
		{
			// Same rule as AddLine: the bet stays within 1..MaxBetPerLine and the stake strictly
			// below the balance.
			if (currentBet + i > 0 && currentBet + i <= MaxBetPerLine && (currentBet + i) * currentLine < MainController.Instance().balance) 
			{
				currentBet += i;

				if (autoSpin){
					SetAutoSpin(false);
				}

				if(i > 0)
					GetComponent<AudioSource>().PlayOneShot(AddBetClip);
				else
					GetComponent<AudioSource>().PlayOneShot(RemoveBetClip);

				ComputeTotalBet ();
			}
		}
	}
	
	public void MaxBet()
	{
		if(IsInvoking("ShowWinLine"))
		{
			CancelInvoke ("ShowWinLine");
		}

		if (!spinning) 
		{
			// Unlike AddLine and AddBet, this accepts a stake equal to the balance; with the
			// defaults it needs at least 150. Auto-spin keeps running and no sound plays.
			if ((MainController.Instance().balance - (MaxLine * MaxBetPerLine)) >= 0)
			{
				for (int i = 1; i <= MaxLine; i++)
				{
					LineController.ShowLine(true,i);
				}
				currentBet = MaxBetPerLine;
				currentLine = MaxLine;
				
				ComputeTotalBet ();
			}

		}
	}

	public void DisplayResult()
	{
		// Stopping the timed stop here means a manual stop and the timer cannot both show the
		// result.
		StopCoroutine ("DelayStopAfterSpin");
		// Symbols come row by row, so reel i on row j is entry i + TotalReel × j; with 5 reels,
		// reel 1 reads entries 1, 6 and 11. Each one is inserted at the front, so the reel
		// receives the last row first. The string must hold at least TotalReel × TotalRow entries,
		// and unknown codes become -1.
		string[] symbols = result.Split (new char[] { ',' });

		for (int i = 0; i < TotalReel; i++)
		{
			List<int> reelIcons = new List<int>();
			for (int j = 0; j < TotalRow; j++)
			{
				int id = i + TotalReel * j;
				reelIcons.Insert(0,Instance().ConvertToNum(symbols[id]));
			}
			ReelList[i].GetComponent<SlotMachineReelController>().SetReelResult(reelIcons,i);
		}
	}

	public void Spin()
	{
		if (!spinning) 
		{
			// Set before the credit check so a repeated call during the request is ignored; it is
			// cleared again if the spin is refused.
			spinning = true;
			CancelInvoke("ShowWinLine");
			
			// The balance must cover the full stake, currentBet × currentLine; a refusal also ends
			// auto-spin.
			if(MainController.Instance().balance < (currentBet * currentLine))
			{
                ErrorNoticeController.Instance.DisplayError("You don't have enough credit to play.");

				if (autoSpin)
				{
					SetAutoSpin(false);
				}

				spinning = false;
				return;
			}

			for (int i = 1; i <= currentLine;i++)
			{
				LineController.ShowLine(true,i);
			}

			for (int i = 1; i <= MaxLine;i++)
			{
				LineController.ShowOnlyLine(false,i);
			}

			// The centre button stays disabled until the reply arrives; DelayStopAfterSpin
			// re-enables it so the reels can be stopped early.
			ButtonCenter.GetComponent<Button>().interactable = false;

			GetResultFromServer ();

		}
	}



	void ShowWinLine()
	{ 
		// After the last win line the cycle wraps to the start; under auto-spin the cycle ends
		// there and the next spin begins, so each win line is shown once first.
		if(currentLineIndex == lineResult.Length)
		{
			currentLineIndex = 0;

			if(autoSpin)
			{
				CancelInvoke ("ShowWinLine");
				Spin();
				return;
			}
		}

		// This hides the line shown on the previous tick, which at position 0 is the last entry.
		// With winRow "3,7" the ticks show 3, then 7, then hide 7 and show 3 again.
		if(currentLineIndex == 0)
		{
			LineController.ShowLine(false,int.Parse(lineResult[(lineResult.Length)-1]));		
		}
		else
		{
			LineController.ShowLine(false,int.Parse(lineResult[currentLineIndex-1]));		
		}


		LineController.ShowLine(true,int.Parse(lineResult[currentLineIndex]));	
		
		currentLineIndex++;
	}

	public void SpinDone()
	{
		// The result handling needs waits, so it runs as a coroutine.
		StartCoroutine (ComputeResult());
	}

	IEnumerator ComputeResult()
	{
        yield return new WaitForSeconds(1);

        // Shows the balance the server returned, replacing the preview with the stake deducted
        // that ComputeTotalBet displayed.
        TextBalance.text = MainController.Instance().balance.ToString("f2");

        spinning = false;

        // An inactive free spin button means the free spins were won on this spin rather than
        // carried over, so the announcement and its two-second pause happen once.
        if (freeSpin > 0 && !ButtonFreeSpin.activeSelf)
        {
            GetComponent<AudioSource>().PlayOneShot(WinFreeSpinClip);
            TextInfo.text = "Congratulation! You have win " + freeSpin + " free spin!";

            FreeSpinMode(true);

            if (EffectController != null)
                EffectController.SendMessage("WinFreeSpin");

            yield return new WaitForSeconds(2);

        }

		// On a win the bet lines are hidden and ShowWinLine starts at once, repeating every half
		// second until Spin, AddLine or MaxBet cancels it.
		if(winRow.Length > 0)
		{
			print(winRow);
            TextWin.text = winAmount.ToString();

			lineResult = winRow.Split(new char[]{','});
			currentLineIndex = 0;

			for (int i = 1; i <= currentLine; i++)
			{
				LineController.ShowLine(false,i);

			}

			GetComponent<AudioSource>().PlayOneShot(WinClip);
			
			TextInfo.text = "Win Line : " + winRow;


			if (EffectController != null)
				EffectController.SendMessage("WinCredit",winAmount);


			InvokeRepeating("ShowWinLine",0f,0.5f);


            yield return new WaitForSeconds(1);

		}
		else
		{
			// With no win there is no cycle to chain from, so auto-spin starts the next spin
			// directly here.
			for (int i = 1; i <= currentLine; i++)
			{
				LineController.ShowOnlyNumber(true,i);
			}

			TextInfo.text = "Better luck next time  : )";

			if (autoSpin){
				Spin();
			}

		}

        // Once free spins are over, the normal controls return. If one more stake would leave
        // under 1, the bet drops to 1 line × 1 and auto-spin stops: a balance of 120 against 15 ×
        // 10 = 150 gives -30, so it resets.
        if (freeSpin == 0)
        {
            FreeSpinMode(false);

			if ((MainController.Instance().balance - (currentLine * currentBet) < 1)) // if balance so low reset to minimum bet
			{
				currentLine = 1;
				currentBet = 1;
				SetAutoSpin(false);
			}

			ComputeTotalBet();
        }

		// Re-enabled last, after every wait in this coroutine.
		ButtonCenter.GetComponent<Button>().interactable = true;
	}

    public void GetResultFromServer()
    {
		// The flag marks a free spin, which sends a stake of 0; otherwise the stake is currentBet
		// × currentLine, such as 10 × 15 = 150.
		SlotMachineApiController.Instance().GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 1, SLOTID,
                                               		  freeSpin > 0 ?1:0, 
			MainController.GenerateRequestID (), MainController.Instance().gameid, currentLine, freeSpin>0?0:currentBet*currentLine);
		// ServerResult removes this subscription when the reply arrives, so each request adds one.
		SlotMachineApiController.myCallback += new SlotMachineApiController.Callback (ServerResult);
    }

	#region ServerResult
	public void ServerResult(string r)
	{
		if(LoadingController.Instance())
			LoadingController.Instance().HideLoading();
		SlotMachineApiController.myCallback -= new SlotMachineApiController.Callback (ServerResult);

		// On a connection failure the spin is undone and the button returned; the reels were never
		// rolled.
		if (r.IndexOf ("connectionfail") > -1) 
		{
			spinning = false;
			ButtonCenter.GetComponent<Button>().interactable = true;
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}

		// isNotError stops the reels from rolling after a server error; retrieveHistory marks a
		// reply without displayresult.
		bool isNotError = true;
		bool retrieveHistory = false;

		Dictionary<string, object> json = JsonConvert.DeserializeObject<Dictionary<string, object>>(r);

		#region Get slotResult

		#region slotArcadeResult
		if (json.ContainsKey("slotArcadeResult"))
		{
			print (json["slotArcadeResult"]);
			// Most fields below are read with the indexer, which throws for a missing key, so the
			// reply must carry them, even if only with null values.
			Dictionary<string, string> arcadeResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(json["slotArcadeResult"].ToString());

			#region check die
			// An offline game leaves the scene before anything else is applied.
			if (arcadeResult["die"] != null){
				if (int.Parse(arcadeResult["die"]) == 1)
				{
					print ("the game is dead!");
					ErrorNoticeController.Instance.DisplayError("Game is offline.");
					Application.LoadLevelAsync("GameContent");
					return;
				}
			}
			#endregion

			#region check error
			// An error does not end parsing: free spins, jackpot and balance are still taken from
			// the reply, but the reels will not roll.
			if (arcadeResult.ContainsKey("error") && arcadeResult["error"] != null)
			{
				print (arcadeResult["error"]);
				ErrorNoticeController.Instance.DisplayError(arcadeResult["error"]);
				isNotError = false;
			}
			#endregion

			#region check if kick
			// A kick with a null kickMsg goes to Login without any message.
			if (arcadeResult["kick"] != null){
				if (int.Parse(arcadeResult["kick"]) == 1){
					print("Kick!");
					if (arcadeResult["kickMsg"] != null)
					{
						if (arcadeResult["kickMsg"].Length == 0)
						{
							ErrorNoticeController.Instance.DisplayError("You have been kicked. Kick reason not specify.");
						}
						else{
							ErrorNoticeController.Instance.DisplayError(arcadeResult["kickMsg"]);
						}
					}

					Application.LoadLevelAsync("Login");
					return;
				}
			}
			#endregion

			#region get result
			// Without a displayresult the reply is a state restore or a refused spin, not a spin;
			// reels are not rolled and only free-spin state is rebuilt.
			if (arcadeResult["displayresult"] != null){
				result = arcadeResult["displayresult"];
			}else{
				retrieveHistory = true;
			}
			#endregion

			#region get free spin
			if (arcadeResult["freespin"] != null){
				freeSpin = int.Parse(arcadeResult["freespin"]);
			}else{
				freeSpin = 0;
			}
			#endregion

			#region get jackpot
			if (arcadeResult["jackpot"] != null){
				TextJackpot.text = "$ " + arcadeResult["jackpot"].ToString();
			}   
			else{
				print ("jackpot not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
			}
			#endregion

			if (retrieveHistory)
			{
                #region betline
                // Only a restore that has free spins left changes the screen: it takes the line
                // count the server recorded, shows those lines and switches to free-spin mode.
                if (freeSpin > 0) //yes retrieve history betline
                {

                    if (arcadeResult["betlines"] != null){//get betline in history
                        currentLine = int.Parse(arcadeResult["betlines"]);
                    }
                    else{
                        print("betlines not found!");
                        ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
                    }

                    for (int n = 1; n <= currentLine; n++) {//show paylines
                        LineController.ShowLine(true, n);
                    }
                    TextInfo.text = TextInfo.text + " You have " + freeSpin + " free spin remaining.";
                    FreeSpinMode(true);

                    TextBalance.text = MainController.Instance().balance.ToString("f2");
                }
                #endregion
            }
			else // if no history retrieval
			{
				#region winamt
				if (arcadeResult["winamt"] != null){
					// The invariant culture parses "12.50" the same way whatever the device's
					// locale.
					winAmount = float.Parse(arcadeResult["winamt"], System.Globalization.CultureInfo.InvariantCulture);
				}
				else{
					print ("winamt not found!");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");

				}
				#endregion

				#region get winrow
				if (arcadeResult["winrow"] != null){
					winRow = arcadeResult["winrow"];
				}
				else{
					print ("winrow not found!");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
				}
				#endregion
			}

			#region playnewbalance
			if (arcadeResult["playernewbalance"] != null){
				MainController.Instance().balance = float.Parse(arcadeResult["playernewbalance"], System.Globalization.CultureInfo.InvariantCulture);
			}
			else{
				print ("playernewbalance not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
			}
			#endregion

			#region check request id
			if (arcadeResult["requestid"] != null)
			{
				// A mismatched request id is only logged; the reply is still applied.
				if (!MainController.IsSameRequestID(arcadeResult["requestid"]))
				{
					print ("different request id");
				}
			}
			#endregion
		}
		#endregion

		#endregion

		
		// A restore only re-enables play, a normal reply rolls every reel and starts the timed
		// stop, and an error reply just re-enables play.
		if(retrieveHistory)
		{
			print ("history retrieved!");
			spinning = false;
			ButtonCenter.GetComponent<Button>().interactable = true;
		}
		else if(isNotError)
		{
            TextInfo.text = "~ Good Luck ~";
            spinning = true;

			for (int i = 0; i < ReelList.Count; i++)
			{
                ReelList[i].GetComponent<SlotMachineReelController>().Roll(i);
			}
			
			TextWin.text = "0";

			// Started by name, because DisplayResult and ManualStopSpin stop it by name, which
			// only works for a coroutine started this way.
			StartCoroutine("DelayStopAfterSpin");
		}
		else
		{
			spinning = false;
			ButtonCenter.GetComponent<Button>().interactable = true;
		}	
		
	}
	#endregion

	/// <summary>
	/// Swaps the spin and free spin buttons and hides the ValueMod objects while free spins are
	/// active, restoring both when they end.
	/// </summary>
	void FreeSpinMode(bool free)
	{
        if (free)
        {
            ButtonFreeSpin.SetActive(true);
			ButtonSpin.SetActive(false);
            foreach (GameObject x in valueMods)
            {
				x.SetActive(false);
			}
        }
        else
        {
            ButtonFreeSpin.SetActive(false);
			ButtonSpin.SetActive(true);
			foreach (GameObject x in valueMods)
			{
				x.SetActive(true);
			}
        }
    }
    
	IEnumerator DelayStopAfterSpin()
	{
		// The volume goes back to 1 because ManualStopSpin fades it to 0.
		SpinAudioSource.volume = 1;
		SpinAudioSource.Play();		
        // Re-enabled here so a press during the spin calls ManualStopSpin.
        ButtonCenter.GetComponent<Button>().interactable = true;

		if (EffectController != null)
        {
            if (ButtonFreeSpin.activeSelf)
            {
                EffectController.SendMessage("AnimateFreeSpinButton");
            }
            else
            {
                EffectController.SendMessage("AnimateNormalSpinButton");
            }
        }

		// The stop button appears after 0.25 s and stays for 2 s, so the result shows 2.25 s after
		// rolling unless the player stops it first.
		yield return new WaitForSeconds (0.25f);
		ButtonStopSpin.SetActive(true);
		yield return new WaitForSeconds (2.0f);
		ButtonStopSpin.SetActive(false);
		DisplayResult ();
	}
	
	public void ManualStopSpin()
	{
		// Disabled so a second press cannot reach this again before ComputeResult re-enables it.
		ButtonCenter.GetComponent<Button>().interactable = false;

		// The spin loop fades out over one second instead of cutting off.
		iTween.AudioTo(gameObject, iTween.Hash("audiosource", SpinAudioSource,"volume",0, "time",1));
		StopCoroutine ("DelayStopAfterSpin");
		ButtonStopSpin.SetActive(false); 
		DisplayResult ();
	}
	
	
	
	private void Reset()
	{
		// The player starts at the maximum line count and bet.
		currentLine = MaxLine;
		currentBet = MaxBetPerLine;
		
		ComputeTotalBet ();
	}
	
	private void ComputeTotalBet()
	{
		TextTotalLine.text = currentLine.ToString();
		TextBet.text = currentBet.ToString();
		TextTotalBet.text = (currentBet*currentLine).ToString();
		
		// A preview that deducts the stake: a balance of 200 with 15 × 10 shows 50.00.
		// ComputeResult later writes the server's real balance.
		TextBalance.text = (MainController.Instance().balance - currentBet*currentLine).ToString("f2");
	}

	private void AddReel()
	{
		// Centres the reels on the holder: with 5 reels offSetX is 2, so the columns sit at -2,
		// -1, 0, 1 and 2 widths, each width being the holder width divided by TotalReel.
		float offSetX = (TotalReel-1)*0.5f;
		float width = ReelHolder.GetComponent<RectTransform>().rect.width / TotalReel;
		for (int i = 0; i < TotalReel; i++)
		{
			GameObject g = Instantiate(ReelPrefab);
			g.transform.SetParent(ReelHolder.transform);
			g.transform.localScale = new Vector3(1,1,1);
			g.GetComponent<RectTransform>().anchoredPosition = new Vector2((i-offSetX)*width,0);
			g.name = "Reel " + (1+i);
			ReelList.Add(g);
			
			// Only the last reel is marked.
			if(i == TotalReel-1)
			{
				ReelList[i].GetComponent<SlotMachineReelController>().MarkLastReel();
			}
		}
	}	
	
	List<List<int>> GenerateResult()
	{
		List<List<int>> result = new List<List<int>>();
		
		for (int i = 0; i < TotalReel; i++)
		{
			List<int> icon = new List<int>();
			
			for (int j = 0; j < TotalRow; j++)
			{
				// The integer overload of Random.Range excludes its maximum, so icons fall in
				// 0..MaxIcon-1.
				icon.Add(UnityEngine.Random.Range(0,MaxIcon));
			}
			
			result.Add(icon);
		}
		
		return result;
	}

	public int ConvertToNum(string s)
	{
		// Maps the server's symbol codes to icon indices 0 to 11; any other string gives -1.
		int temp = -1;

		switch(s)
		{
			case "E":
				temp = 0;
				break;
			
			case "F":
				temp = 1;
				break;
			
			case "I":
				temp = 2;
				break;
			
			case "J":
				temp = 3;
				break;
			
			case "C":
				temp = 4;
				break;

			case "D":
				temp = 5;
				break;

			case "G":
				temp = 6;
				break;

			case "H":
				temp = 7;
				break;

			case "A":
				temp = 8;
				break;

			case "B":
				temp = 9;
				break;

            case "Scatter":
                temp = 10;
                break;

            case "Wild":
                temp = 11;
                break;
		}

		return temp;
	}

    public string ConvertToString(int i)
    {
        // The reverse of ConvertToNum for indices 0 to 11, so "A" gives 8 and 8 gives "A" again.
        string temp = "";

        switch (i)
        {
            case 0:
                temp = "E";
                break;

            case 1:
                temp = "F";
                break;

            case 2:
                temp = "I";
                break;

            case 3:
                temp = "J";
                break;

            case 4:
                temp = "C";
                break;

            case 5:
                temp = "D";
                break;

            case 6:
                temp = "G";
                break;

            case 7:
                temp = "H";
                break;

            case 8:
                temp = "A";
                break;

            case 9:
                temp = "B";
                break;

            case 10:
                temp = "Scatter";
                break;

            case 11:
                temp = "Wild";
                break;
        }

        return temp;
    }

}
