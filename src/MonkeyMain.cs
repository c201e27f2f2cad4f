/*
 * Runs a monkey race betting round. The player places chips on pair bets, the bets go to the
 * server, and the server's reply decides which monkeys finish first and second, which one an eagle
 * knocks down, and any jackpot and win. Each request goes through GetMonkeyResult, whose handler
 * GetMonkeyResultResult either shows the bet screen (for a reply with no result, as after the
 * opening call in Start) or starts the race. The race then passes through EndRace, the result
 * screen and the credit count-up. The reply fields, the undo stacks and TotalBet are shared across
 * these steps. Every server call adds a handler to MonkeyApiController's static myCallback, and
 * that handler removes itself when it runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using System.Linq;

public class MonkeyMain : MonoBehaviour {

	private enum AppState{Login,Bet,Running,Result,Loading};

	/// <summary>
	/// Slot id sent with every MonkeyApiController call made here.
	/// </summary>
	public const int SLOTID = 1;

	/// <summary>
	/// Set in Awake, so it is null until a MonkeyMain has woken and then holds the one that woke
	/// last.
	/// </summary>
	private static MonkeyMain instance;
	public static MonkeyMain Instance(){
		return instance;
	}

	/// <summary>
	/// Distance in anchored units that ReadySetGo scrolls the race background downward over
	/// AverageTime seconds.
	/// </summary>
	public int BackgroundHeight = 2650;

	public AudioClip AddBetClip;
	public AudioClip UndoBetClip;
	public AudioClip CoinDropClip;
	public AudioClip CoinDropEndClip;



	public GameObject EventSystem;
	public GameObject BetScreen;
	public GameObject ResultScreen;
	public GameObject LoginScreen;

	public GameObject MonkeyRaceBackground;

	public MonkeyHistoryPanelController HistoryScreen;

	public GameObject LastResultButton;
	public GameObject StartRaceButton;
	public GameObject ClearBetButton;
	public GameObject UndoButton;
	public GameObject SkipButton;

	public Text CreditText;
	public Text WinText;
	public Text CreditWinText;

	public GameObject[] BetButtons;
	public GameObject MonkeyPrefab;
	public GameObject StickPrefab;

	public GameObject BetLabel;

	public GameObject WinMonkey;

	public int TotalMonkey;

	/// <summary>
	/// Parallel to monkeyList: entry i is the stick for monkey number i+1. Both lists are filled
	/// once by CreateMonkeys and reused by every later race.
	/// </summary>
	private List<GameObject> monkeyStick;

	private List<GameObject> monkeyList;
	/// <summary>
	/// Three integers parsed from serverResult in SetupMonkeys. Entries 0 and 1 are the 1-based
	/// numbers of the winner and the runner-up. Entry 2 is also used in bet button names and is
	/// passed to SetFreeMonkey when positive.
	/// </summary>
	private int[] result;
	/// <summary>
	/// Newest first, one array per finished race: the payouts of the buttons matching pairs (0,1),
	/// (0,2) and (2,1) of result, then the jackpot.
	/// </summary>
	private List<float[]> resultPayout;
	private MonkeyHistoryPanel historyPanel;

	/// <summary>
	/// Payout of the bet button for the winning pair, looked up in StartRace and shown by EndRace.
	/// </summary>
	private float payrate;

	/// <summary>
	/// While true, Update moves the camera to follow the leading monkey.
	/// </summary>
	private bool racing;

	public int StartPoint;
	public int EndPoint;

	public int Distance;
	public int AverageTime;
	public int BetAmount;
	/// <summary>
	/// Sum of the chips placed this round, which is already subtracted from CreditText. ClearAllBet
	/// adds it back.
	/// </summary>
	private float TotalBet;

	public GameObject EndLine;
	public GameObject Wukong;
	public GameObject Eagle;

	public GameObject GameGuide;

	public GameObject Go;

	float balance;
	float jackpot;
	float winAmount;
	string history;
	string serverResult;
	int eagle;
	string requestId;	
	public bool FastBet;

	/// <summary>
	/// betList and amountList form one undo stack kept in step: entry k of each records the same
	/// chip placement.
	/// </summary>
	private List<MonkeyBetButton> betList;
	private List<int> amountList;

	public InputField UsernameInputField;
	public InputField PasswordInputField;
	public Toggle Remember;
	public bool RapidBet;

	/// <summary>
	/// ShowBetScreen deals these multipliers to the bet buttons without replacement. With the
	/// fifteen values added in Start, one deal covers up to fifteen buttons.
	/// </summary>
	public List<int> ODD = new List<int>();

	/// <summary>
	/// Sets the singleton in Awake so other scripts can reach it in their own Start.
	/// </summary>
	void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start () {
		// Unity's object-to-bool test: the loading overlay is hidden only if a LoadingController
		// exists.
		if(LoadingController.Instance()){
			LoadingController.Instance().HideLoading();
		}
		ODD.AddRange(new List<int>{ 3, 4, 5, 8, 10, 20, 30, 60, 80, 100, 125, 175, 200, 500, 1000 });

		racing = false;

		BetScreen.SetActive(false);
		EndLine.SetActive(false);
		ResultScreen.SetActive(false);
		MonkeyRaceBackground.SetActive(false);
		GameGuide.SetActive(false);

		result = new int[3];
		resultPayout = new List<float[]>();
		monkeyList = new List<GameObject>();
		monkeyStick = new List<GameObject>();
		betList = new List<MonkeyBetButton>();
		amountList = new List<int>();

		// Later bet arithmetic parses this text back with double.Parse, so the display has to stay
		// a plain number as produced by "f2".
		CreditText.text  = MainController.Instance().balance.ToString("f2");
		WinText.text = "0";
		// An opening request with zero payout and zero amount. A reply with no result takes the
		// free-round path, which fills the history and shows the bet screen.
		GetMonkeyResult("0","0");
	}

	// Update is called once per frame
	void Update () {
		// EventSystem is switched off while a server call is pending, so the Android back key only
		// exits when no request is in flight.
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) && EventSystem.activeSelf){
			ExitGame();
		}
		if(racing){
			// leaderY starts at 0, so any monkey below y = 0 does not pull the camera.
			float leaderY = 0;
			int cameraOffset = -2;
			for(int i=0;i<TotalMonkey;i++){
				if(monkeyList[i].transform.position.y > leaderY){
					leaderY = monkeyList[i].transform.position.y;
				}
			}
			// The camera only moves upward. Lerp with t = 1 returns the target, so the camera
			// jumps straight to 2 units below the leader. For example, a leader at y 7.3 puts the
			// camera at 5.3 if it was lower. x and z are forced to 0.
			if(leaderY+cameraOffset>=Camera.main.transform.position.y){
				Camera.main.transform.position = new Vector3(0, Mathf.Lerp(Camera.main.transform.position.y, leaderY + cameraOffset, 1), 0);
			}
		}
	}

	public void DisplayGuide(){
		GameGuide.SetActive(true);
		GameGuide.GetComponent<MonkeyGameGuideController>().Open();
	}

	public void CloseGameGuide(){
		GameGuide.SetActive(false);
	}

	/// <summary>
	/// Blocks input until ExitResult runs. ExitResult always loads another scene.
	/// </summary>
	public void ExitGame(){
		EventSystem.SetActive(false);
		MonkeyApiController.myCallback += ExitResult;
		MonkeyApiController.ExitGame(MainController.Instance().ssid,MainController.Instance().username,SLOTID);
	}

	/// <summary>
	/// On a connection failure, a "die" flag or a normal reply, this loads "GameContent"; on a kick
	/// it loads "Login". Missing fields and "error" values only raise a notice, and the scene still
	/// loads.
	/// </summary>
	public void ExitResult(string s){
		EventSystem.SetActive(true);
		LoadingController.Instance().ShowLoading();
		MonkeyApiController.myCallback -= ExitResult;
		if(s.IndexOf("connectionfail") > -1){
			Application.LoadLevelAsync("GameContent");
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}
		
		// The reply's "auth" value is a nested JSON object, read again as a string-to-string map.
		var json = JsonConvert.DeserializeObject<Dictionary<string,object>>(s);
		if(json.ContainsKey("auth")){
			print(json["auth"]);
			var auth = JsonConvert.DeserializeObject<Dictionary<string,string>>(json["auth"].ToString());
				
			// Int32.Parse throws if "kick" is present but not an integer.
			if(auth.ContainsKey("kick") && Int32.Parse(auth["kick"]) == 1){
				if(!auth.ContainsKey("kickMsg") || auth["kickMsg"] == null || auth["kickMsg"] == string.Empty){
					print("Kick reason not specify!");
					ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
				}else{
					print(auth["kickMsg"]);
					ErrorNoticeController.Instance.DisplayError(auth["kickMsg"]);
				}
				Application.LoadLevelAsync("Login");
				return;
			}

			if(auth.ContainsKey("die") && auth["die"] != null && auth["die"] != string.Empty && Int32.Parse(auth["die"]) == 1){
					print("Game is dead!");
					ErrorNoticeController.Instance.DisplayError("Game is offline");
					Application.LoadLevelAsync("GameContent");
					return;
			}

			if(auth.ContainsKey("error") && auth["error"] != null && auth["error"] != string.Empty){
					print(auth["error"]);
					ErrorNoticeController.Instance.DisplayError(auth["error"]);
			}
				
			if(auth.ContainsKey("playerid")){
				MainController.Instance().playerid = auth["playerid"];
			}else{
				print("player id not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}

			if(auth.ContainsKey("ucurrency")){
				MainController.Instance().ucurrency = auth["ucurrency"];
			}else{
				print("currency not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}

			if(auth.ContainsKey("username")){
				MainController.Instance().username = auth["username"];
			}else{
				print("username not found!");
				ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
			}
		}
		Application.LoadLevelAsync("GameContent");
	}

	void BackPressed(){
	}

	/// <summary>
	/// Waits three seconds and does nothing after that.
	/// </summary>
	private IEnumerator ConfirmExit(){
		yield return new WaitForSeconds(3);
	}

	/// <summary>
	/// Reuses the bet screen in a read-only state: every button is disabled and the pair buttons
	/// from the result get sprite 1.
	/// </summary>
	public void ShowResultScreen(){
		BetScreen.SetActive(true);
		LastResultButton.SetActive(false);
		StartRaceButton.SetActive(false);
		BetLabel.SetActive(false);
		UndoButton.SetActive(false);

		MonkeyRaceBackground.SetActive(false);
		HistoryScreen.transform.root.gameObject.SetActive(true);

		float[] payout = new float[4];
		foreach(GameObject b in BetButtons){
			b.GetComponent<Button>().interactable = false;
			// A button named "Bet a-b" may list either monkey first, so both orders are tested.
			// For result 3,5,1: "Bet 3-5"/"Bet 5-3" fills payout[0], "Bet 3-1"/"Bet 1-3" fills
			// payout[1], "Bet 1-5"/"Bet 5-1" fills payout[2]. Because of else-if, a button that
			// matches an earlier pair is not tested again.
			if(b.name == "Bet " + result[0].ToString() + "-" + result[1].ToString() || b.name == "Bet " + result[1].ToString() + "-" + result[0].ToString()){
				payout[0] = b.GetComponent<MonkeyBetButton>().GetPayout();
				b.GetComponent<MonkeyBetButton>().ChangeSprite(1);
			}else if(b.name == "Bet " + result[0].ToString() + "-" + result[2].ToString() || b.name == "Bet " + result[2].ToString() + "-" + result[0].ToString()){
				payout[1] = b.GetComponent<MonkeyBetButton>().GetPayout();
				b.GetComponent<MonkeyBetButton>().ChangeSprite(1);
			}else if(b.name == "Bet " + result[2].ToString() + "-" + result[1].ToString() || b.name == "Bet " + result[1].ToString() + "-" + result[2].ToString()){
				payout[2] = b.GetComponent<MonkeyBetButton>().GetPayout();
				b.GetComponent<MonkeyBetButton>().ChangeSprite(1);
			}
		}
		if(jackpot > 0){
			payout[3] = jackpot;
		}
		resultPayout.Insert(0, payout);
		WinText.text = ((int)winAmount).ToString();
		UpdateHistory();
		// Started by name so SkipToBetScreen can stop it by name.
		StartCoroutine("BetScreenTransition");
	}

	public void ChangeBetAmount(int amount){
		GetComponent<AudioSource>().Play();
		BetAmount = amount;
	}

	/// <summary>
	/// Freezes every monkey, shows the winning pair and its payrate, then EndRaceTransition moves
	/// on to the results after 4 seconds.
	/// </summary>
	public void EndRace(){
		MonkeyRaceBackground.GetComponent<AudioSource>().Stop();
		for(int i=0; i<TotalMonkey; i++){
			iTween.Stop(monkeyList[i]);
			monkeyList[i].GetComponent<MonkeySpriteController>().PlayAnimation("stop");
		}
		racing = false;
		ResultScreen.SetActive(true);
		ResultScreen.GetComponent<MonkeyResultController>().SetResult(result[0].ToString() + " - " + result[1].ToString());
		ResultScreen.GetComponent<MonkeyResultController>().SetPayrate(payrate.ToString());
		StartCoroutine("EndRaceTransition");
	}

	private IEnumerator EndRaceTransition(){
		yield return new WaitForSeconds(4f);						
		ResultScreen.SetActive(false);
		HideMonkeys();
		ShowResultScreen();
	}

	/// <summary>
	/// After 2 seconds, moves the whole-number part of winAmount into CreditText in steps of 0.01
	/// s. A step starts at 2 and doubles every 100 steps (the first doubling comes after 99, since
	/// the counter starts at 1), and the last step is cut to what remains. A win of 150 takes 75
	/// steps of 2. The coin sound plays at most once per 0.1 real seconds.
	/// </summary>
	private IEnumerator BetScreenTransition(){
		SkipButton.SetActive(true);
		var remainingWin = 0;
		var jumpInterval = 1;
		var jumpValue = 2;
		WinText.text = ((int)winAmount).ToString();
		remainingWin = (int)winAmount;
		yield return new WaitForSeconds(2f);
		var lastSoundTime = 0f;
		while(remainingWin > 0){
			if(lastSoundTime == 0 || Time.realtimeSinceStartup - lastSoundTime > 0.1f){
				GetComponent<AudioSource>().PlayOneShot(CoinDropClip);
				lastSoundTime = Time.realtimeSinceStartup;
			}
			if(remainingWin - jumpValue < 0){
				jumpValue = remainingWin;
			}
			remainingWin-= jumpValue;
			CreditText.text = (double.Parse(CreditText.text) + jumpValue).ToString("f2");
			WinText.text = remainingWin.ToString();
			jumpInterval+=1;
			if(jumpInterval == 100){
				jumpValue*=2;
				jumpInterval = 0;
			}
			yield return new WaitForSeconds(0.01f);
		}
		if(winAmount > 0){
			GetComponent<AudioSource>().PlayOneShot(CoinDropEndClip);
		}
	}

	/// <summary>
	/// Either transition can be running, so both are stopped. Credit is then reset from
	/// MainController's balance rather than from the count-up text.
	/// </summary>
	public void SkipToBetScreen(){
		StopCoroutine("EndRaceTransition");
		StopCoroutine("BetScreenTransition");
		WinText.text = "0.00";
		CreditText.text = MainController.Instance().balance.ToString("f2");
		ShowBetScreen();
	}

	/// <summary>
	/// Resets the bet screen for a new round. The start and undo buttons appear but start disabled.
	/// </summary>
	public void ShowBetScreen(){
		Camera.main.transform.position = Vector3.zero;
		MonkeyRaceBackground.SetActive(false);
		BetScreen.SetActive(true);
		BetScreen.GetComponent<AudioSource>().Play();
		HistoryScreen.transform.root.gameObject.SetActive(true);
		StartRaceButton.SetActive(true);
		StartRaceButton.GetComponent<Button>().interactable = false;
		UndoButton.SetActive(true);
		UndoButton.GetComponent<Button>().interactable = false;
		BetLabel.SetActive(true);
		SkipButton.SetActive(false);

		var remainingOdds = new List<int>();

		remainingOdds.AddRange(ODD);

		// Each button takes a random multiplier from a copy of ODD, which is then removed, so no
		// two buttons share a multiplier within a round.
		for(int i=0;i<BetButtons.Length;i++){
			int index = UnityEngine.Random.Range(0, remainingOdds.Count);
			BetButtons[i].GetComponent<MonkeyBetButton>().SetPayout(remainingOdds[index]);
			remainingOdds.RemoveAt(index);
			BetButtons[i].GetComponent<MonkeyBetButton>().ChangeSprite(0);
			BetButtons[i].GetComponent<Button>().interactable = true;
			BetButtons[i].GetComponent<MonkeyBetButton>().ClearBet();
		}

		TotalBet = 0;
	}

	/// <summary>
	/// Refunds every chip of the round to the displayed credit and empties the undo stack.
	/// </summary>
	public void ClearAllBet(){
		GetComponent<AudioSource>().Play();
		for(int i=0; i<BetButtons.Length; i++){
			BetButtons[i].GetComponent<MonkeyBetButton>().ClearBet();
		}
		CreditText.text = (double.Parse(CreditText.text) + TotalBet).ToString("f2");
		TotalBet = 0;
		betList.Clear();
		amountList.Clear();
		StartRaceButton.GetComponent<Button>().interactable = false;
	}

	private void UpdateHistory(){
		HistoryScreen.UpdateHistory(history);
	}

	/// <summary>
	/// Builds two underscore-joined strings in BetButtons order. For example, payouts 5, 20, 3 with
	/// bets 0, 10, 0 give "5_20_3" and "0_10_0". The field balance drops by each bet.
	/// </summary>
	public void PlaceBet(){
		BetScreen.GetComponent<AudioSource>().Stop();		
		GetComponent<AudioSource>().Play();
		string payoutOption = string.Empty;
		string amountString = string.Empty;
		for(int i=0; i<BetButtons.Length; i++){
			payoutOption += BetButtons[i].GetComponent<MonkeyBetButton>().GetPayout().ToString();
			amountString += BetButtons[i].GetComponent<MonkeyBetButton>().GetCurrentBet().ToString();
			balance -= BetButtons[i].GetComponent<MonkeyBetButton>().GetCurrentBet();
			if(i+1<BetButtons.Length){
				payoutOption+="_";
				amountString+="_";
			}
		}
		print(payoutOption);
		print(amountString);
		GetMonkeyResult(payoutOption, amountString);
	}

	/// <summary>
	/// Reverses BetPlaced for one amount. The start button is disabled only when TotalBet reaches
	/// exactly 0.
	/// </summary>
	public void CancelBet(int amount){
		CreditText.text = (double.Parse(CreditText.text) + amount).ToString("f2");
		TotalBet -= amount;
		if(TotalBet == 0){
			StartRaceButton.GetComponent<Button>().interactable = false;
		}
	}

	/// <summary>
	/// Only ever disables the start button: this runs when no button holds a positive bet.
	/// </summary>
	private void CheckIfGotBet(){
		var gotBet = false;
		for(int i=0; i<BetButtons.Length; i++){
			if(BetButtons[i].GetComponent<MonkeyBetButton>().GetCurrentBet() > 0){
				gotBet = true;
				break;
			}
		}
		if(!gotBet){
			StartRaceButton.GetComponent<Button>().interactable = false;
		}
	}

	/// <summary>
	/// Monkeys are created on the first race only. SetupMonkeys must run before the button lookup,
	/// because it parses serverResult into result. The lookup tries both name orders, like
	/// ShowResultScreen.
	/// </summary>
	public void StartRace(){
		if(monkeyList.Count == 0){
			CreateMonkeys();
		}
		SetupMonkeys();
		GameObject b = GameObject.Find ("Bet " + result[0] + "-" + result[1]);
		if (b==null) {
			b = GameObject.Find ("Bet " + result[1] + "-" + result[0]);
		}
		payrate = b.GetComponent<MonkeyBetButton> ().GetPayout ();
		MonkeyRaceBackground.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		MonkeyRaceBackground.SetActive(true);
		BetScreen.SetActive(false);
		betList.Clear();
		amountList.Clear();
		StartCoroutine("ReadySetGo");
	}

	/// <summary>
	/// Animator state length can read 0 right after Play, so this polls each frame until it is
	/// nonzero, then waits that long. It does nothing if Wukong is already showing.
	/// </summary>
	private IEnumerator ShowWukong(){
		if(!Wukong.activeSelf){
			Wukong.SetActive(true);
			float camWidth = Tools.GetCameraWidth();
			float camHeight = Tools.GetCameraHeight();
			Wukong.transform.localPosition = new Vector3(camWidth * 0.5f, camHeight * 0.5f, 5f);
			Wukong.GetComponent<Animator>().Play("Wukong", 0);
			float wait = 0;
			while(wait == 0){
				wait = Wukong.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
				yield return null;
			}
			yield return new WaitForSeconds(wait);
			Wukong.SetActive(false);
		}
	}

	/// <summary>
	/// Countdown: Ready(0), wait 2 s, Ready(1) with a 1-unit rise over 1 s, wait 0.5 s, then "Go"
	/// pops in for 1 s while Ready(2) and GameStart release the monkeys and racing turns on the
	/// camera follow.
	/// </summary>
	private IEnumerator ReadySetGo(){
		for(int i=0;i<TotalMonkey;i++){
			monkeyList[i].GetComponent<MonkeySpeedController>().Ready(0);
		}
		MonkeyRaceBackground.SetActive(true);
		yield return new WaitForSeconds(2f);
		for(int i=0;i<TotalMonkey;i++){
			monkeyList[i].GetComponent<MonkeySpeedController>().Ready(1);
			iTween.MoveTo(monkeyList[i], iTween.Hash("y", monkeyList[i].transform.position.y + 1f, "time", 1, "easetype", "linear"));
		}
		yield return new WaitForSeconds(0.5f);
		if(Go != null){
			Go.transform.localScale = Vector3.zero;
			Go.SetActive(true);
			iTween.ScaleTo(Go, iTween.Hash("scale", new Vector3(1,1,1),"time", 0.25f, "easetype", iTween.EaseType.easeOutBounce));
			Invoke ("HideGo", 1f);
		}

		//set monkey to speed
		for(int i=0;i<TotalMonkey;i++){
			monkeyList[i].GetComponent<MonkeySpeedController>().Ready(2);
			monkeyList[i].GetComponent<MonkeySpeedController>().GameStart();
		}
		MonkeyRaceBackground.GetComponent<AudioSource>().Play();
		racing = true;

		if(result[2]> 0){
			ResultScreen.SetActive(true);
			ResultScreen.GetComponent<MonkeyResultController>().StartCoroutine("SetFreeMonkey", result[2]);
		}

		// Scrolls the background from 0 to -BackgroundHeight over AverageTime seconds after a 0.15
		// s delay, using UpdateBackgroundPosition as the per-frame setter.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -BackgroundHeight, "time", AverageTime, "easetype", "linear","onupdate", "UpdateBackgroundPosition", "delay", 0.15f));

		if(jackpot > 0){
			ResultScreen.SetActive(true);
			ResultScreen.GetComponent<MonkeyResultController>().StartCoroutine("SetJackpot", (int)jackpot);
		}

	}

	private void HideGo(){
		Go.SetActive(false);
	}

	/// <summary>
	/// iTween onupdate target: receives the current tweened value as the background's y.
	/// </summary>
	private void UpdateBackgroundPosition(float value) {
		MonkeyRaceBackground.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, value);
	}

	/// <summary>
	/// Expects serverResult to hold at least three underscore-separated integers.
	/// </summary>
	private void SetupMonkeys(){
		List<float> timeList = new List<float>{15, 15.5f, 15.5f, 16};
		float camWidth = Tools.GetCameraWidth();
		float camHeight = Tools.GetCameraHeight();
		// Truncates toward zero. A camera height of 10 gives (int)(-5 + 2.25) = -2.
		StartPoint = (int)(camHeight*-0.5f+2.25f);

		// Lanes are spaced at 90% of the camera width divided by the monkey count. With width 6
		// and 6 monkeys the gap is 0.9, and x = gap*(i-2.7) runs from -2.43 to 2.07.
		float gap = camWidth/(TotalMonkey)*0.9f;

		var strResult = serverResult.Split('_');
		result[0] = Int32.Parse(strResult[0]);
		result[1] = Int32.Parse(strResult[1]);
		result[2] = Int32.Parse(strResult[2]);

		for(int i=0;i<TotalMonkey;i++){
			iTween.Stop(monkeyList[i]);
			monkeyList[i].GetComponent<MonkeySpriteController>().SetMonkeyAnimator(i);
			float finishTime;
			// The winner gets AverageTime and the runner-up AverageTime + 0.5, so the two
			// server-chosen monkeys finish in that order relative to each other. Every other
			// monkey draws a distinct time from timeList without replacement. The list holds four
			// values, so at most six monkeys can be set up.
			if(i+1 == result[0]){
				finishTime = AverageTime;
			}else if(i+1 == result[1]){
				finishTime = AverageTime+0.5f;
			}else{
				int index = UnityEngine.Random.Range(0, timeList.Count);
				finishTime = timeList[index];
				timeList.RemoveAt(index);
			}
			monkeyList[i].SetActive(true);
			monkeyStick[i].SetActive(true);
			monkeyList[i].GetComponent<MonkeySpeedController>().Setup();
			// eagle is the 1-based number of the monkey that falls, and 0 means none. The falling
			// monkey gets AverageTime instead of its drawn time.
			if(eagle == i+1){
				monkeyList[i].GetComponent<MonkeySpeedController>().Fall = true;
				monkeyList[i].GetComponent<MonkeySpeedController>().AssignTimeComplete(AverageTime);
			}else{
				monkeyList[i].GetComponent<MonkeySpeedController>().Fall = false;
				monkeyList[i].GetComponent<MonkeySpeedController>().AssignTimeComplete(finishTime);
			}
			monkeyList[i].transform.position = new Vector3(gap*(i-2.7f),StartPoint-0.5f, 10);
			// Each stick follows its monkey's x, offset 0.1, with its y at half the camera height
			// below the center.
			monkeyStick[i].transform.position = new Vector3(monkeyList[i].transform.position.x, 0, 0) + new Vector3(0.1f, -camHeight*0.5f, 15);
			monkeyStick[i].GetComponent<MonkeyBambooGenerator>().Reset();
		}
		Camera.main.transform.position = Vector3.zero;
		// The finish line sits Distance units above StartPoint.
		EndLine.transform.position = new Vector3(0, StartPoint+Distance, 12);
		EndLine.SetActive(true);
	}

	/// <summary>
	/// Names run Monkey1..N and Stick1..N, and Index is 1-based to match the monkey numbers in
	/// result and eagle.
	/// </summary>
	private void CreateMonkeys(){
		for(int i=0;i<TotalMonkey;i++){
			monkeyList.Add(Instantiate(MonkeyPrefab));
			monkeyList[i].name = "Monkey" + (i+1);
			monkeyStick.Add(Instantiate(StickPrefab));
			monkeyStick[i].name = "Stick" + (i+1);
			monkeyList[i].GetComponent<MonkeySpeedController>().Index = i+1;
		}
	}

	/// <summary>
	/// Deactivates the monkeys and sticks without destroying them, so StartRace reuses them.
	/// </summary>
	private void HideMonkeys(){
		EndLine.SetActive(false);
		foreach(GameObject monkey in monkeyList){
			monkey.SetActive(false);
		}
		foreach(GameObject stick in monkeyStick){
			stick.SetActive(false);
		}
	}

	/// <summary>
	/// Called for each chip. The amount is counted in TotalBet and taken off the displayed credit
	/// right away.
	/// </summary>
	public void BetPlaced(float amount){
		GetComponent<AudioSource>().PlayOneShot(AddBetClip);
		TotalBet += amount;
		CreditText.text = (double.Parse(CreditText.text) - amount).ToString("f2");
	}

	/// <summary>
	/// Pushes one entry onto both undo stacks and enables the undo button.
	/// </summary>
	public void RegisterBetHistory(MonkeyBetButton button, int amount){
		betList.Add(button);
		amountList.Add(amount);
		UndoButton.GetComponent<Button>().interactable = true;
	}

	/// <summary>
	/// Pops the latest placement and has that same button undo that amount. The undo button is
	/// disabled once the stack is empty.
	/// </summary>
	public void UndoBet(){
		if(betList.Count > 0){
			GetComponent<AudioSource>().PlayOneShot(UndoBetClip);
			betList[betList.Count-1].UndoBet(amountList[amountList.Count-1]);
			betList.RemoveAt(betList.Count-1);
			amountList.RemoveAt(amountList.Count-1);
			if(betList.Count == 0){
				UndoButton.GetComponent<Button>().interactable = false;
			}
		}
	}

	public int GetUndoHistoryLength(){
		return betList.Count;
	}

	/// <summary>
	/// Input is blocked and the loading overlay shown until the reply handler runs. Each call makes
	/// a new request ID, which the reply is checked against.
	/// </summary>
	public void GetMonkeyResult(string payout, string amount){
		EventSystem.SetActive(false);
		LoadingController.Instance().ShowLoading();
		MonkeyApiController.myCallback += GetMonkeyResultResult;
		MonkeyApiController.GetResult(MainController.Instance().ssid,MainController.Instance().playerid,0,SLOTID,0, MainController.GenerateRequestID(), payout, amount);
	}

	/// <summary>
	/// Checks run in this order: connection failure, request ID mismatch, die, error (notice only),
	/// kick. After that the handler reads history and result. The ID check is skipped when the
	/// reply has no "requestid".
	/// </summary>
	public void GetMonkeyResultResult(string reply){
		EventSystem.SetActive(true);
		LoadingController.Instance().HideLoading();
		MonkeyApiController.myCallback -= GetMonkeyResultResult;

		if(reply.IndexOf("connectionfail") > -1){
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
			return;
		}
		print(reply);
		var json = JsonConvert.DeserializeObject<Dictionary<string,object>>(reply);
		
		if(json.ContainsKey("slotArcadeResult")){
			print(json["slotArcadeResult"]);
			var arcadeResult = JsonConvert.DeserializeObject<Dictionary<string,string>>(json["slotArcadeResult"].ToString());
			
			if(arcadeResult.ContainsKey("requestid")){
				if(!MainController.IsSameRequestID(arcadeResult["requestid"])){
					print("Security breached, abondon ship!");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
					return;
				}
			}

			if(arcadeResult.ContainsKey("die") && arcadeResult["die"] != null && Int32.Parse(arcadeResult["die"]) == 1){
				print("Game is dead!");
				ErrorNoticeController.Instance.DisplayError("Game is offline");
				Application.LoadLevelAsync("GameContent");
				return;
			}

			if(arcadeResult.ContainsKey("error") && arcadeResult["error"] != null){
				print(arcadeResult["error"]);
				ErrorNoticeController.Instance.DisplayError(arcadeResult["error"]);
			}
			
			if(arcadeResult.ContainsKey("kick") && Int32.Parse(arcadeResult["kick"]) == 1){
				if(!arcadeResult.ContainsKey("kickMsg") || arcadeResult["kickMsg"] == string.Empty || arcadeResult["kickMsg"] == null){
					print("Kick reason not specify!");
					ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
				}else{
					print(arcadeResult["kickMsg"]);
					ErrorNoticeController.Instance.DisplayError(arcadeResult["kickMsg"]);
				}
				Application.LoadLevelAsync("Login");
				return;
			}
			
			if(!arcadeResult.ContainsKey("history")){
				print("There must be a history to tell!");
				history = string.Empty;
			}else{
				history = arcadeResult["history"];
			}

			// A missing or empty "result" means a free round: no race is run and the bet screen is
			// shown with the server balance.
			var freeRound = false;
			if(!arcadeResult.ContainsKey("result")){
				freeRound = true;
				serverResult = string.Empty;
			}else if(arcadeResult["result"] == string.Empty){
				serverResult = string.Empty;
				freeRound = true;
			}else{
				serverResult = arcadeResult["result"];
			}
			if(!freeRound){
				// eagle and jackpot default to 0 when absent. A missing winamt or playernewbalance
				// shows an error and returns without starting the race.
				if(!arcadeResult.ContainsKey("eagle")){
					print("There must be a eagle result!");
					eagle = 0;
				}else{
					eagle = Int32.Parse(arcadeResult["eagle"]);
				}
				if(!arcadeResult.ContainsKey("jackpot")){
					print("What, jackpot don't exist!?");
					jackpot = 0;
				}else{
					// The money values are parsed with the invariant culture, so a dot is read as
					// the decimal separator whatever the device locale.
					jackpot = float.Parse(arcadeResult["jackpot"], System.Globalization.CultureInfo.InvariantCulture);
				}
				if(!arcadeResult.ContainsKey("winamt")){
					print("Time to pay back!");
					winAmount = 0;
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
					return;
				}else{
					winAmount = float.Parse(arcadeResult["winamt"], System.Globalization.CultureInfo.InvariantCulture);
				}
				if(!arcadeResult.ContainsKey("playernewbalance")){
					print("How are you going to play if you don have credit?");
					ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
					return;
				}else{
					MainController.Instance().balance = double.Parse(arcadeResult["playernewbalance"], System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			print(freeRound);
			if(freeRound){
				CreditText.text = MainController.Instance().balance.ToString("f2");
				UpdateHistory();
				ShowBetScreen();
			}else{
				// The history panel is hidden during the race. ShowResultScreen and ShowBetScreen
				// turn it back on.
				HistoryScreen.transform.root.gameObject.SetActive(false);
				StartRace();
			}
		}else{
			ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
		}
	}

	/// <summary>
	/// Static access to the eagle value from the last server reply, read through the singleton.
	/// </summary>
	public static int GetEagle(){
		return Instance().eagle;
	}
}
