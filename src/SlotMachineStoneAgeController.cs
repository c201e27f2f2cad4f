/*
 * Drives one slot game screen. It asks the server for a spin result, spins the reels into that
 * result, then plays the win and free-spin effects and refreshes the balance. Control runs from
 * PlaceBet to the reply in ServerResult, then Spin, StopSpin or ManualStop, CheckWin and
 * AfterEffect, which calls PlaceBet again while auto spin is on. The shared spinning and
 * middleEnable flags keep a new bet or a manual stop from starting at the wrong point. The first
 * request, sent from Start, carries zero lines and zero stake. Line and bet changes are clamped to
 * their limits and refused during auto spin.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft;
using Newtonsoft.Json;

public class SlotMachineStoneAgeController : MonoBehaviour 
{
    public const string SLOTID = "17";
    /// <summary>
    /// Sent as the game number in every result request and in the exit call.
    /// </summary>
    public const int GameID = 9;

    #region instance
    /// <summary>
    /// Assigned in Start; reel controllers read MaxReelSpinSpeed through it when they receive a
    /// result, so it has to be set before Spin runs.
    /// </summary>
    public static SlotMachineStoneAgeController instance;
    #endregion

    #region UI objects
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
    #endregion

    #region SFX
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
    #endregion

    #region config
    public RectTransform BackgroundCanvas;
    public int StopSpinTimer = 3;
    public int TotalReel = 5;
    public int TotalRow = 3;
    public int MaxBetPerLine;
    public int MinBetPerLine;
    public int MaxLine = 30;
    /// <summary>
    /// Negative, so reel icons move downward, which is the direction the reel controller wraps
    /// icons and fills in results on.
    /// </summary>
    public float MaxReelSpinSpeed = -1000f;
    /// <summary>
    /// Seconds between stopping one reel and the next in ManualStop.
    /// </summary>
    public float StopInterval;
    /// <summary>
    /// Seconds each winning line stays on screen in the ShowWinLine cycle.
    /// </summary>
    public float AnimationInterval = 0.5f;
    #endregion

    #region prefab
    public GameObject ReelHolder;
    public GameObject ReelPrefab;

    public SlotMachineLineController LineController;
    #endregion

    #region setting
    List<GameObject> ReelList;
    /// <summary>
    /// Controls tagged ValueMod; FreeSpinMode hides them so lines and bet can't be changed while
    /// free spins are played.
    /// </summary>
    GameObject[] valueMods;
    /// <summary>
    /// True from PlaceBet until CheckWin finishes (or a connection failure); PlaceBet ignores calls
    /// while it is set.
    /// </summary>
    bool spinning = false;
    bool stopping = false;
    /// <summary>
    /// Remaining free spins as last reported by the server; set to 0 when the reply omits the value
    /// or it is null.
    /// </summary>
    int freeSpin;
    int currentLine;
    float currentBet;
    /// <summary>
    /// Comma-separated symbol codes from displayresult, laid out row by row: with 5 reels, entries
    /// 0–4 are the first row and 5–9 the second.
    /// </summary>
    string result;

    [HideInInspector]
    public float winAmount;
    float chipWinAmount;
    float registerWinAmount;
    float cashWinAmount;
    /// <summary>
    /// Comma-separated 1-based pay line numbers from winrow; CheckWinRow subtracts one to index the
    /// line list.
    /// </summary>
    string winRow;
    bool autoSpin = false;
    /// <summary>
    /// Gates MiddlePressed; it is true only while a result is on the reels and can be stopped
    /// early, or while a new bet may be placed.
    /// </summary>
    bool middleEnable = false;
    #endregion

    List<GameObject> reels = null;
    /// <summary>
    /// winRow split into entries; currentLineIndex walks through them in ShowWinLine.
    /// </summary>
    string[] lineResult;
    int currentLineIndex;
    #region initialization
    void Start () 
    {
        instance = this;

        PayTable.SetActive(false);

        // No UI input is possible until ServerResult handles the first reply and re-enables this
        // in its new-game branch.
        EventSystem.SetActive(false);
        
        InitReel();

        InitValue();

        // ServerResult unsubscribes itself on every reply, so it has to be added again before each
        // request, as PlaceBet also does.
        SlotMachineApiController.myCallback += ServerResult;
        // The startup request sends 0 lines and 0 stake, and freeSpin is still 0 here, so the
        // free-spin flag sent is 0.
        SlotMachineApiController.Instance().GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 1, GameID.ToString(), freeSpin > 0 ? 1 : 0, MainController.GenerateRequestID(), MainController.Instance().gameid, 0, 0f);

        
    }

    /// <summary>
    /// Starts at the maximum line count and per-line bet, so with 30 lines and a maximum bet of 5
    /// the first total shown is 150.
    /// </summary>
    void InitValue()
    {
        InfoController.ChangeText("~Welcome~");

        valueMods = GameObject.FindGameObjectsWithTag("ValueMod");

        TextBalance.text = MainController.Instance().balance.ToString("f2");
        TextWin.text = "0";

        currentLine = MaxLine;
        currentBet = MaxBetPerLine;

        ComputeTotalBet();

        PayLineController.HideBetLine();
    }
    #endregion
    #region overlay effect

    /// <summary>
    /// Setting spinning before the request makes repeated presses do nothing until CheckWin clears
    /// it. middleEnable stays false until Spin, so the middle button can't stop reels before they
    /// have a result. The stake sent is currentLine × currentBet, e.g. 20 lines at 2 gives 40.
    /// </summary>
    public void PlaceBet()
    {
        if (spinning)
            return;

        if(EffectController != null)
        {
            EffectController.SendMessage("AnimateBalanceEnd");
            TextBalance.text = MainController.Instance().balance.ToString("f2");
            TextWin.text = "0";            
        }
        spinning = true;
        middleEnable = false;
        SlotMachineApiController.myCallback += ServerResult;
        SlotMachineApiController.Instance().GetResult(MainController.Instance().ssid, MainController.Instance().playerid, 1, GameID.ToString(), freeSpin > 0 ? 1 : 0, MainController.GenerateRequestID(), MainController.Instance().gameid, currentLine, currentLine * currentBet);
    }

    void UpdateWinTransparent(float value)
    {
        // Changes only the alpha of TextChipWin and keeps its colour.
        TextChipWin.color = new Color(TextChipWin.color.r, TextChipWin.color.g, TextChipWin.color.b, value);
    }

    public void ToggleAutoSpin(Toggle t)
    {
        // The flag is flipped and written back to the toggle below, so the toggle always shows the
        // controller's state; turning it on places a bet at once, which does nothing if a spin is
        // already running.
        autoSpin = !autoSpin;

        if (autoSpin)
        {
            if(EffectController != null)
            {
                EffectController.SendMessage("ToggleAutoSpin", true);
            }
            
            PlaceBet();
        }
        else
        {
            if(EffectController != null)
            {
                EffectController.SendMessage("ToggleAutoSpin", false);
            }
        }
        t.isOn = autoSpin;
    }
    
    public void MiddlePressed()
    {
        if (!middleEnable)
            return;

        // While reels spin, the timed stop is cancelled and they stop now; otherwise a new bet
        // starts. StopCoroutine by name works because Spin starts StopSpin by name.
        if (spinning)
        {
            StopCoroutine("StopSpin");
            StartCoroutine(ManualStop());          
        }
        else
        {            
            PlaceBet();
        }
    }
    #endregion
    #region portal to callback
    /// <summary>
    /// Called from ServerResult once result, winAmount and winRow are stored. It clears the
    /// previous round's win display and animations, then hands each reel its column of the result.
    /// </summary>
    public void Spin()
    {
        middleEnable = true;
        if(EffectController != null)
        {
            EffectController.SendMessage("AnimateEnd");
        }

        if (IsInvoking("ShowWinLine"))
        {
            CancelInvoke("ShowWinLine");
        }

        for (int a = 0; a < TotalReel; a++)
        {
            reels[a].SendMessage("StopAnimation");
        }

        InfoController.ChangeText("~Good Luck~");

        if (SourceSpin != null)
        {
            SourceSpin.volume = 1;
            SourceSpin.Play();
        }

        if (!ButtonFreeSpin.activeSelf)
        {
            TextFadeIn();
            // Deducts the stake from the shown balance at once, except in free-spin mode, where
            // the free-spin button is showing; AfterEffect later replaces this figure with the
            // server balance.
            TextBalance.text = (float.Parse(TextBalance.text) - (currentLine * currentBet)).ToString("f2");
        }

        // Leaves free-spin mode once the count returned by the server is zero.
        if (freeSpin == 0)
        {
            FreeSpinMode(false);
        }

        PayLineController.ShowBetLine(currentLine);
        PayLineController.HideBetLine();

        String[] symbols = result.Split(',');

        int j, i = 0;
        #region assign result to column
        for (j = 0; j < TotalReel; j++)
        {
            List<int> col = new List<int>();
            for (i = 0; i < TotalRow; i++)
            {
                // Column j takes one entry from each row: with 5 reels and 3 rows, reel 2 gets
                // entries 2, 7 and 12. Inserting at 0 reverses them, so col[0] holds entry 12 and
                // col[2] holds entry 2.
                int resultIndex = j + (TotalReel * i);
                col.Insert(0, ConvertToNum(symbols[resultIndex]));
            }
            reels[j].GetComponent<SlotMachineStoneReelController>().AssignResult(j, col);
        }
        #endregion

        spinning = true;

        

        // Started by name so MiddlePressed can cancel it with StopCoroutine("StopSpin").
        StartCoroutine("StopSpin");
    }

	/// <summary>
	/// Stops the reels automatically after StopSpinTimer seconds unless the player stops them
	/// first.
	/// </summary>
	IEnumerator StopSpin()
	{
		yield return new WaitForSeconds(StopSpinTimer);
		StartCoroutine(ManualStop());
    }

	IEnumerator ManualStop()
	{
        // Cleared first so another middle press can't start a second ManualStop over this one.
        middleEnable = false;
        // Fades the spin sound to silence while the reels come to rest.
        iTween.AudioTo(gameObject, iTween.Hash("audiosource", SourceSpin, "volume", 0, "easetype", "linear"));
		int i = 0;
        // Reels stop in index order, StopInterval seconds apart: 5 reels at 0.2 s take 1 s,
        // followed by the 0.5 s pause before CheckWin.
        for (i = 0; i < TotalReel; i++)
        {
            reels[i].GetComponent<SlotMachineStoneReelController>().StopReelSpin();
			yield return new WaitForSeconds(StopInterval);
		}
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(CheckWin());
	}

	IEnumerator CheckWin()
	{
		yield return new WaitForSeconds(0.25f);
        // Free spins count as newly won when freeSpin is positive but free-spin mode isn't showing
        // yet; both this and a cash win need the winning line list.
        if (winAmount > 0 || (freeSpin > 0 && !ButtonFreeSpin.activeSelf))
        {
            lineResult = winRow.Split(',');
            PayLineController.HideBetLineWithNumber();
            currentLineIndex = 0;
        }

        if (winAmount > 0)
        {              
			print("Win " + winAmount);
			yield return new WaitForSeconds(0.1f);
            // All winning lines are shown together for 2 seconds before the credit effect.
            PayLineController.ShowAllWinLine(lineResult);
            yield return new WaitForSeconds(2);
			if (WinClip != null)
			{
				GetComponent<AudioSource>().PlayOneShot(WinClip);
			}
			if(EffectController != null)
            {
                // Passes the win amount and a 2.5-second duration, which the wait below matches.
                EffectController.SendMessage("WinCredit", new object[] { winAmount, 2.5f });
            }
           
			yield return new WaitForSeconds(2.5f);

			if(EffectController != null)
            {
                EffectController.SendMessage("WinCreditEnd");
            }
			

			print("win amount : " + winAmount);
            TextWin.text = winAmount.ToString();

            currentLineIndex = 0;
            PayLineController.HideBetLineWithNumber();
            // Cycles the winning lines one by one until Spin or AddLine cancels it; the index was
            // reset just above so the cycle starts at the first line.
            InvokeRepeating("ShowWinLine", 0f, AnimationInterval);			
            
            yield return new WaitForSeconds(0.5f);
            if(EffectController != null)
            {
                EffectController.SendMessage("AnimateBalance");
            }
		}
        else if(freeSpin > 0 && !ButtonFreeSpin.activeSelf)
        {
			print("win free spin");
			if (WinFreeSpinClip != null)
			{
				GetComponent<AudioSource>().PlayOneShot(WinFreeSpinClip);
			}
			if(EffectController != null)
            {
                EffectController.SetActive(true);
                EffectController.SendMessage("WinFreeSpin");
            }
			yield return new WaitForSeconds(2);
			if(EffectController != null)
				EffectController.SendMessage("HideFreeSpin");
		}

        // Cleared only after all effects, so the next spin or middle press is accepted from here
        // on.
        spinning = false;
        middleEnable = true;
        AfterEffect();
        if(EffectController != null)
        {
            EffectController.SendMessage("HideInfo", false);
        }
        
    }

    public void AfterEffect()
    {
        string info = string.Empty;
        if (winAmount > 0)
        {
            info += "Win Line : " + winRow + ".";
        }

        if (freeSpin > 0)
        {
            // Free-spin mode is entered only when it isn't already showing, i.e. on the round that
            // awarded the spins.
            if (!ButtonFreeSpin.activeSelf)
            {
                FreeSpinMode(true);
            }
            info += (info.Length == 0 ? string.Empty : "\n") + freeSpin + " Free Spin remaining.";
        }

        InfoController.ChangeText(info);
        ButtonSpin.SetActive(true);
        TextBalance.text = MainController.Instance().balance.ToString("f2");

        if (autoSpin)
        {
            PlaceBet();
        }
    }

    /// <summary>
    /// iTween runs 0 to 1 over 0.2 s and then calls TextFadeOut, which waits 2 s and runs 1 to 0
    /// over 0.5 s; every step is reported to TextAlpha.
    /// </summary>
    void TextFadeIn()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.2f, "easetype", "linear", "onupdate", "TextAlpha", "oncomplete", "TextFadeOut"));
    }
    void TextFadeOut()
    {
        iTween.ValueTo(gameObject, iTween.Hash("delay", 2, "from", 1, "to", 0, "time", 0.5f, "easetype", "linear", "onupdate", "TextAlpha"));
    }

    void TextAlpha(float v)
    {
    }

    void GotWin()
    {
    }

    void ShowWinLine()
    {
        if (currentLineIndex == lineResult.Length)
            currentLineIndex = 0;

        PayLineController.ShowWinLine(int.Parse(lineResult[currentLineIndex]));
        CheckWinRow(int.Parse(lineResult[currentLineIndex]));
        currentLineIndex++;
    }

    public void ManualStopTest ()
	{

    }

    #endregion
    #region button effect

    void Update()
    {
        // On Android the back key leaves the game.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ExitGame();
            }
        }
    }

    public void ExitGame()
    {
        if(LoadingController.Instance())
        {
            LoadingController.Instance().ShowLoading();
        }

        // ExitResult removes itself after the reply arrives. It goes back to GameContent on every
        // path except a kick, which goes to Login instead.
        SlotMachineApiController.myCallback += ExitResult;
        SlotMachineApiController.ExitGame(MainController.Instance().ssid, MainController.Instance().username, GameID);
    }

    /// <summary>
    /// Opening the pay table also switches auto spin off, so no new bet is placed behind it.
    /// </summary>
    public void DisplayPayTable(bool open)
    {
        PayTable.SetActive(open);
        if (open)
        {
            PayTable.SendMessage("Open");

            if (autoSpin)
            {
                autoSpin = false;
            }
        }
    }

    /// <summary>
    /// Refused during auto spin. The win-line cycle is cancelled before ComputeTotalBet shows the
    /// bet lines. The result is clamped to 1..MaxLine: with 30 lines, 29 + 5 gives 30 and 2 − 3
    /// gives 1.
    /// </summary>
    public void AddLine (int i)
    {
        if (autoSpin)
            return;

        if (IsInvoking("ShowWinLine"))
        {
            CancelInvoke("ShowWinLine");
        }
		if (i > 0)
		{
			if (AddLineClip != null)
			{
				GetComponent<AudioSource>().PlayOneShot(AddLineClip);
			}

		}
		else
		{
			if (RemoveLineClip != null)
			{
				GetComponent<AudioSource>().PlayOneShot(RemoveLineClip);
			}

		}
		if (currentLine + i >= MaxLine)
            currentLine = MaxLine;
        else if (currentLine + i <= 1)
            currentLine = 1;
        else
            currentLine += i;

        ComputeTotalBet();
    }

    /// <summary>
    /// Refused during auto spin and clamped to MinBetPerLine..MaxBetPerLine: with a range of 1 to
    /// 10, 9 + 2 gives 10 and 2 − 5 gives 1.
    /// </summary>
    public void AddBet (float i)
    {
        if (autoSpin)
            return;

		if (i > 0)
		{
			if (AddBetClip != null)
			{
				GetComponent<AudioSource>().PlayOneShot(AddBetClip);
			}

		}
		else
		{
			if (RemoveBetClip != null)
			{
				GetComponent<AudioSource>().PlayOneShot(RemoveBetClip);
			}

		}

		if (currentBet + i >= MaxBetPerLine)
            currentBet = MaxBetPerLine;
        else if (currentBet + i <= MinBetPerLine)
            currentBet = MinBetPerLine;
        else
            currentBet += i;

        ComputeTotalBet();
    }

    /// <summary>
    /// Does nothing during free spins, where the line count comes from the server's betlines.
    /// </summary>
    public void MaxBet ()
    {
        if (autoSpin)
            return;

        if (freeSpin == 0)
        {
            currentBet = MaxBetPerLine;
            currentLine = MaxLine;

            ComputeTotalBet();
        }
    }
    #endregion
	#region event listener
	/// <summary>
	/// Handles both the startup reply and each spin reply. The reply is JSON whose slotArcadeResult
	/// value is parsed again as a map of strings.
	/// </summary>
	public void ServerResult (string r)
    {
		print(r);
		if (LoadingController.Instance())
		{
			LoadingController.Instance().HideLoading();
		}
		SlotMachineApiController.myCallback -= ServerResult;
		// On a connection failure the flags are cleared so the player can try to bet again.
		if (r.IndexOf("connectionfail") > -1)
		{
            spinning = false;
            middleEnable = true;
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}

		bool newGame = false;
        Dictionary<string, object> jsonDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(r);

        if (jsonDictionary.ContainsKey("slotArcadeResult"))
        {
            Debug.Log(jsonDictionary["slotArcadeResult"]);
            // die, kick, playernewbalance, requestid and jackpot, plus winamt and winrow for a
            // spin or betlines for a resumed free-spin game, are read with the dictionary indexer,
            // which throws on a missing key. Only error, displayresult and freespin are checked
            // with ContainsKey first.
            Dictionary<string, string> slotArcadeResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonDictionary["slotArcadeResult"].ToString());

            if (slotArcadeResult["die"] != null && int.Parse(slotArcadeResult["die"]) == 1)
            {
                print("the game is dead!");
                ErrorNoticeController.Instance.DisplayError("Game is offline.");
                Application.LoadLevelAsync("GameContent");
                return;
            }
            // An error message is shown but processing carries on.
            if (slotArcadeResult.ContainsKey("error") && slotArcadeResult["error"] != null)
            {
                print(slotArcadeResult["error"]);
                ErrorNoticeController.Instance.DisplayError(slotArcadeResult["error"]);
            }
            if (slotArcadeResult["kick"] != null && int.Parse(slotArcadeResult["kick"]) == 1)
            {
                print("Kick!");
                if (slotArcadeResult["kickMsg"] != null)
                {
                    if (slotArcadeResult["kickMsg"].Length == 0)
                    {
                        ErrorNoticeController.Instance.DisplayError("You have been kicked. Kick reason not specify.");
                    }
                    else
                    {
                        ErrorNoticeController.Instance.DisplayError(slotArcadeResult["kickMsg"]);
                    }
                }
                Application.LoadLevelAsync("Login");
                return;
            }
            // A missing or null displayresult marks the initial history reply sent from Start or a
            // refused spin, which restores the table instead of spinning.
            if (slotArcadeResult.ContainsKey("displayresult"))
            {
                if (slotArcadeResult["displayresult"] != null)
                {
                    result = slotArcadeResult["displayresult"];
                }
                else
                {
                    newGame = true;
                }
            }
            else
            {
                newGame = true;
                print("result not found!");
            }

            if (slotArcadeResult.ContainsKey("freespin"))
            {
                if (slotArcadeResult["freespin"] != null)
                {
                    freeSpin = int.Parse(slotArcadeResult["freespin"]);
                }
                else
                {
                    freeSpin = 0;
                }
            }
            else
            {
                print("freespin not found!");
                freeSpin = 0;
            }

            if (slotArcadeResult["playernewbalance"] != null)
            {
                // Parsed with the invariant culture, so the server's value is read with a decimal
                // point whatever the device locale.
                MainController.Instance().balance = float.Parse(slotArcadeResult["playernewbalance"], System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                print("playernewbalance not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
            }

            if (slotArcadeResult["requestid"] != null)
            {
                // A mismatched request id is only printed; the reply is still applied.
                if (!MainController.IsSameRequestID(slotArcadeResult["requestid"]))
                {
                    print("different request id");
                }
            }

            if (slotArcadeResult["jackpot"] != null)
            {
                TextJackpot.text = slotArcadeResult["jackpot"];
            }
            else
            {
                print("jackpot not found!");
                TextJackpot.text = "0";
            }

            // A new game enables input and, if free spins remain, restores free-spin mode using
            // the server's bet line count.
            if (newGame)
            {
                EventSystem.SetActive(true);

                if (freeSpin > 0)
                {
                    if (slotArcadeResult["betlines"] != null)
                    {
                        currentLine = int.Parse(slotArcadeResult["betlines"]);
                    }
                    else
                    {
                        print("betlines not found!");
                        ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
                    }

                    InfoController.ChangeText("You have " + freeSpin + " Free Spin remaining.");
                    FreeSpinMode(true);

                    TextBalance.text = MainController.Instance().balance.ToString("f2");
                }
                else
                {
                    FreeSpinMode(false);
                }

                print("get history completed");

                if (LoadingController.Instance())
                {
                    LoadingController.Instance().HideLoading();
                }

                if(EffectController != null)
                {
                    EffectController.SendMessage("HideInfo", false);
                }
                middleEnable = true;
                spinning = false;
            }
            else
            {
                // A spin reply stores the win data that CheckWin reads after the reels stop, then
                // starts Spin.
                if (slotArcadeResult["winamt"] != null)
                {
                    winAmount = float.Parse(slotArcadeResult["winamt"], System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    print("winamt not found!");
                    ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
                }

                if (slotArcadeResult["winrow"] != null)
                {
                    winRow = slotArcadeResult["winrow"];
                }
                else
                {
                    print("winrow not found!");
                    ErrorNoticeController.Instance.DisplayError("Server error, please contact admin.");
                }
                Spin();
            }
        }
    }
    #endregion
    #region private
    /// <summary>
    /// Swaps the Spin and Free Spin buttons and hides or shows every ValueMod control. Spin,
    /// CheckWin and AfterEffect use ButtonFreeSpin.activeSelf to tell whether this mode is on.
    /// </summary>
    void FreeSpinMode(bool free)
    {
        if (free)
        {
            ButtonSpin.SetActive(false);
            ButtonFreeSpin.SetActive(true);

            foreach (GameObject mod in valueMods)
                mod.SetActive(false);
        }
        else
        {
            ButtonSpin.SetActive(true);
            ButtonFreeSpin.SetActive(false);

            foreach (GameObject mod in valueMods)
                mod.SetActive(true);
        }
    }

    IEnumerator DelayStopAfterSpin ()
    {
        yield return new WaitForSeconds(2.5f);
        DisplayResult();
    }

    public void DisplayResult()
    {

    }

    /// <summary>
    /// Shows the line count, the per-line bet and the total currentBet × currentLine (2.5 × 20
    /// gives 50), and highlights that many bet lines.
    /// </summary>
    void ComputeTotalBet ()
    {
        PayLineController.ShowBetLine(currentLine);
        TextTotalLine.text = currentLine.ToString();
        TextBet.text = currentBet.ToString();
        TextTotalBet.text = (currentBet * currentLine).ToString();
    }
    /// <summary>
    /// Each field present in auth overwrites the copy held by MainController; a missing one only
    /// produces a notice before the scene changes.
    /// </summary>
    public void ExitResult(string s)
    {
        SlotMachineApiController.myCallback -= ExitResult;
        if (s.IndexOf("connectionfail") > -1)
        {
            Application.LoadLevelAsync("GameContent");
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            return;
        }

        Dictionary<string, object> jsonDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);
        if (jsonDictionary.ContainsKey("auth"))
        {
            print(jsonDictionary["auth"]);
            Dictionary<string, string> auth = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonDictionary["auth"].ToString());

            if (auth["kick"] != null && int.Parse(auth["kick"]) == 1)
            {
                if (auth["kickMsg"] == null || auth["kickMsg"] == string.Empty)
                {
                    print("Kick reason not specify!");
                    ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
                }
                else
                {
                    print(auth["kickMsg"]);
                    ErrorNoticeController.Instance.DisplayError(auth["kickMsg"]);
                }
                Application.LoadLevelAsync("Login");
                return;
            }
            // A dead game here only shows a notice; the scene still changes to GameContent below.
            if (auth.ContainsKey("die") && auth["die"] != null && auth["die"] != string.Empty && int.Parse(auth["die"]) == 1)
            {
                print("Game is dead!");
                ErrorNoticeController.Instance.DisplayError("Game is offline");
            }
            if (auth.ContainsKey("error") && auth["error"] != null)
            {
                print(auth["error"]);
                ErrorNoticeController.Instance.DisplayError(auth["error"]);
            }

            if (auth.ContainsKey("playerid"))
            {
                MainController.Instance().playerid = auth["playerid"];
            }
            else
            {
                print("player id not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }

            if (auth.ContainsKey("ucurrency"))
            {
                MainController.Instance().ucurrency = auth["ucurrency"];
            }
            else
            {
                print("currency not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }

            if (auth.ContainsKey("username"))
            {
                MainController.Instance().username = auth["username"];
            }
            else
            {
                print("username not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }

        }
       
        Application.LoadLevelAsync("GameContent");
    }

    /// <summary>
    /// localScale is reset because SetParent keeps the world transform by default, which would
    /// rescale the reel under a scaled canvas.
    /// </summary>
    void InitReel()
    {
        reels = new List<GameObject>();
        for (int i = 0; i < TotalReel; i++)
        {
            GameObject reel = Instantiate(ReelPrefab);
            reels.Add(reel);
            reels[i].transform.SetParent(ReelHolder.transform);
            reels[i].transform.localScale = new Vector3(1, 1, 1);
        }
    }

    /// <summary>
    /// Maps server symbol codes to icon indices 0–11, with Scatter as 10 and Wild as 11; any other
    /// code gives -1.
    /// </summary>
    public int ConvertToNum(string s)
    {
        int toReturn = -1;
        switch (s)
        {
            case "E":
                toReturn = 0;
                break;
            case "F":
                toReturn = 1;
                break;
            case "I":
                toReturn = 2;
                break;
            case "J":
                toReturn = 3;
                break;
            case "C":
                toReturn = 4;
                break;
            case "D":
                toReturn = 5;
                break;
            case "G":
                toReturn = 6;
                break;
            case "H":
                toReturn = 7;
                break;
            case "A":
                toReturn = 8;
                break;
            case "B":
                toReturn = 9;
                break;
            case "Scatter":
                toReturn = 10;
                break;
            case "Wild":
                toReturn = 11;
                break;
        }
        return toReturn;
    }

    /// <summary>
    /// Inverse of ConvertToNum; an index outside 0–11 gives an empty string.
    /// </summary>
    public string ConvertToString(int i)
    {
        string toReturn = string.Empty;
        switch (i)
        {
            case 0:
                toReturn = "E";
                break;
            case 1:
                toReturn = "F";
                break;
            case 2:
                toReturn = "I";
                break;
            case 3:
                toReturn = "J";
                break;
            case 4:
                toReturn = "C";
                break;
            case 5:
                toReturn = "D";
                break;
            case 6:
                toReturn = "G";
                break;
            case 7:
                toReturn = "H";
                break;
            case 8:
                toReturn = "A";
                break;
            case 9:
                toReturn = "B";
                break;
            case 10:
                toReturn = "Scatter";
                break;
            case 11:
                toReturn = "Wild";
                break;
        }
        return toReturn;
    }
    /// <summary>
    /// Smallest count of a symbol on a line, wilds included, that wins; indices outside 0–10, Wild
    /// among them, give -1.
    /// </summary>
    public int MinIconToWin(int i)
    {
        int toReturn = -1;
        switch (i)
        {
            case 0:
                toReturn = 2;
                break;
            case 1:
                toReturn = 3;
                break;
            case 2:
                toReturn = 3;
                break;
            case 3:
                toReturn = 3;
                break;
            case 4:
                toReturn = 2;
                break;
            case 5:
                toReturn = 3;
                break;
            case 6:
                toReturn = 3;
                break;
            case 7:
                toReturn = 3;
                break;
            case 8:
                toReturn = 2;
                break;
            case 9:
                toReturn = 3;
                break;
            case 10:
                toReturn = 3;
                break;
        }
        return toReturn;
    }
    #endregion
    /// <summary>
    /// Takes a 1-based line number. It counts each symbol anywhere on the line, not only a run from
    /// the first reel, and adds the wild count to each: one symbol 0 plus a wild meets its minimum
    /// of 2. MinIconToWin(11) is -1, so a Wild entry always passes and the wilds on the line always
    /// animate. Icons are animated at position + 1, the same offset AssignResult paints them at.
    /// </summary>
    void CheckWinRow (int i)
    {
        i--;
        Dictionary<int, int> symbolCounts = new Dictionary<int, int>();
        int j, wilds = 0;

        string[] positions = LineManager.SlotLine[i].PositionLine.Split(',');

        for (j = 0; j < positions.Length; j++)
        {
            int symbol = reels[j].GetComponent<SlotMachineStoneReelController>().result[int.Parse(positions[j])];
            if (symbolCounts.ContainsKey(symbol))
                symbolCounts[symbol]++;
            else
                symbolCounts[symbol] = 1;

            if (symbol == 11)// wild appear
                wilds++;

            // Clears older animations on each reel of the line before the winners are lit.
            reels[j].GetComponent<SlotMachineStoneReelController>().StopAnimation();
        }

        foreach (KeyValuePair<int, int> entry in symbolCounts)
        {
            if (MinIconToWin(entry.Key) <= entry.Value + wilds)
            {
                for (j = 0; j < positions.Length; j++)
                {
                    if (reels[j].GetComponent<SlotMachineStoneReelController>().result[int.Parse(positions[j])] == entry.Key || reels[j].GetComponent<SlotMachineStoneReelController>().result[int.Parse(positions[j])] == 11)
                    {
                        reels[j].GetComponent<SlotMachineStoneReelController>().ReelIconRef[int.Parse(positions[j]) + 1].GetComponent<SlotMachineIconController>().PlayAnimation();
                    }
                }
            }
        }
    }
}
