/*
 * Runs one Dragon Tiger betting table. The player stacks chips on the dragon, tie and tiger areas,
 * and Deal sends the stakes to the server through DragonTigerApi. The reply gives a winner code,
 * the win amount, a new balance and a history string. Cards that match the winner are then drawn
 * locally and animated by a coroutine, after which the credit is updated and the table is reset.
 * Each request adds its handler to the static DragonTigerApi.myCallback and removes it on reply.
 * EventSystem is switched off while a request or round runs, so the UI takes no input until the
 * reply or Reset turns it back on.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene-level singleton. Awake stores the instance, and the static accessors below read it, so
/// they return nothing useful before Awake runs.
/// </summary>
public class DragonTigerMain : MonoBehaviour {

    /// <summary>
    /// Sent with every ExitGame and GetResult call so the server knows which game the request is
    /// for.
    /// </summary>
    public const int GameID = 2;

    /// <summary>
    /// Set in Awake; the last object to wake replaces any earlier one.
    /// </summary>
    private static DragonTigerMain instance;

    /// <summary>
    /// Deactivated while a server request or result animation runs, which blocks all UI input;
    /// Update also checks it so the back key cannot exit mid-round.
    /// </summary>
    public GameObject EventSystem;
    /// <summary>
    /// Indexed by chip index; the same index picks the ChipReferencePoint a placed chip flies from.
    /// Start reads element 0, so the array must not be empty.
    /// </summary>
    public float[] ChipValue;
    public GameObject CancelButton;
    public GameObject DealButton;
    public GameObject RebetButton;
    public GameObject GameGuide;

    /// <summary>
    /// Needs an entry for every chip index used in ChipValue, since PlaceBet and Rebet index both
    /// arrays with the same value.
    /// </summary>
    public Transform[] ChipReferencePoint;
    public DragonTigerBetButton BetDragonArea;
    public DragonTigerBetButton BetTigerArea;
    public DragonTigerBetButton BetTieArea;
    public Text TextCredit;
    public Text TextTotalBet;
    public Text TextTotalWin;
    public Text TextWinner;
    public Text TextWin;
    /// <summary>
    /// One thirteenth and one quarter, matching the 13 points and 4 suits that ResultGenerator
    /// picks from.
    /// </summary>
    public static float SuitWidth = 1f / 13f;
    public static float SuitHeight = 1f / 4f;
    public DragonTigerCard DragonCard;
    public DragonTigerCard TigerCard;
    public DragonTigerHistoryController historyController;



    public Vector3 WinPosition;
    public AudioClip ChipSelected;
    public AudioClip ChipPlaced;
    public AudioClip TigerWin;
    public AudioClip Tie;
    public AudioClip DragonWin;
    public AudioClip PlaceYourBet;
    public AudioClip Button;
    public AudioSource Audio;

    public Image BalancePanel;

    /// <summary>
    /// Local copy of the balance. Deal subtracts the stake, ComputeBalance adds the win, and failed
    /// replies add the stake back. While betting, the shown credit is playerCredit minus totalBet,
    /// because the stake is not taken until Deal.
    /// </summary>
    private double playerCredit;
    private double totalBet;
    private double totalWin;
    private double currentBet;
    /// <summary>
    /// Raw history string from the server, handed unchanged to historyController.
    /// </summary>
    private string history;
    private string result;
    /// <summary>
    /// Reset sets all four card values to -1 to mean no card has been drawn; ResultGenerator fills
    /// them before ShowResult reveals them.
    /// </summary>
    private int tigerPoint;
    private int tigerCardSymbol;
    private int dragonPoint;
    private int dragonCardSymbol;
    private double currentChipValue;
    private int chipIndex = 0;
    private double tigerBet;
    private double dragonBet;
    private double tieBet;
    /// <summary>
    /// Total of the last dealt round; Rebet checks it against the credit before replaying.
    /// </summary>
    private double previousBet;

    /// <summary>
    /// Parallel lists of area codes (0 dragon, 1 tie, 2 tiger) and chip indices from the last dealt
    /// round, in placement order. Rebet replays them pair by pair.
    /// </summary>
    private List<int> previousBetAreas = new List<int>();
    private List<int> previousBetChips = new List<int>();
    /// <summary>
    /// The same pairs for the round being built. Deal hands these list objects to previousBetAreas
    /// and previousBetChips, and Reset or CancelBet then creates new ones, so the two pairs never
    /// share a list afterwards.
    /// </summary>
    private List<int> saveBetAreas;
    private List<int> saveBetChips;

    public Image DragonImage;
    public Image TigerImage;
    public Image TieImage;
    public Image BlinkingBG;

    /// <summary>
    /// Upper limit for the total of one round, checked by PlaceBet before each chip is added.
    /// </summary>
    public int MaxBet = 10000;

    public static DragonTigerMain Instance() {
        return instance;
    }

    /// <summary>
    /// Hides the loading screen left over from scene loading, then registers this object as the
    /// instance.
    /// </summary>
    private void Awake() {
        // HideLoading
        if (LoadingController.Instance())
            LoadingController.Instance().HideLoading();

        // Init singleton
        instance = this;
    }

    // Use this for initialization
    void Start() {
        // Starts with the first chip selected. Reset then clears the table and plays the
        // place-your-bet sound.
        this.currentChipValue = this.ChipValue[0];
        this.chipIndex = 0;
        GameGuide.SetActive(false);
        Reset();

        // The credit comes from MainController once. After that it is kept up to date by this
        // class's own arithmetic.
        GetUserCredit();
        // Asks the server for the history of past results before any bet is made.
        GetUserHistory();
    }

    // Update is called once per frame
    void Update() {
        // The Android back key exits only while input is enabled, so it cannot interrupt a pending
        // request or a result animation.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
            if (EventSystem.activeSelf)
                ExitGame();
        }
    }

    bool showGuide = false;
    /// <summary>
    /// Each call flips the guide between shown and hidden.
    /// </summary>
    public void DisplayGuide() {
        showGuide = !showGuide;

        GameGuide.SetActive(showGuide);
    }

    public void CloseGameGuide() {
        showGuide = false;
        GameGuide.SetActive(false);
    }

    private void GetUserCredit() {
        this.playerCredit = MainController.Instance().balance;
        this.TextCredit.text = playerCredit.ToString("f2");
    }

    /// <summary>
    /// Blocks input and shows the loading screen. The handler is attached before the request is
    /// sent, so ExitResult receives the reply.
    /// </summary>
    public void ExitGame() {
        EventSystem.SetActive(false);
        LoadingController.Instance().ShowLoading();

        DragonTigerApi.myCallback += new DragonTigerApi.Callback(ExitResult);
        DragonTigerApi.ExitGame(MainController.Instance().ssid, MainController.Instance().username, GameID);
    }

    /// <summary>
    /// Handles the exit reply. A kick sends the player to Login; every other path, including error,
    /// offline and missing-field cases, ends by loading GameContent. A new delegate for the same
    /// method compares equal, so the removal below detaches the handler that was added.
    /// </summary>
    public void ExitResult(string s) {
        EventSystem.SetActive(true);

        DragonTigerApi.myCallback -= new DragonTigerApi.Callback(ExitResult);

        // A connection failure is marked by the text "connectionfail" anywhere in the reply, and
        // the reply is then not parsed as JSON.
        if (s.IndexOf("connectionfail") > -1) {
            Application.LoadLevelAsync("GameContent");
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            return;
        }

        Dictionary<string, object> json = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);
        if (json.ContainsKey("auth")) {
            print(json["auth"]);

            // The auth value is a nested object. It is turned back into JSON text and parsed again
            // as a dictionary of strings.
            Dictionary<string, string> auth = JsonConvert.DeserializeObject<Dictionary<string, string>>(json["auth"].ToString());

            // int.Parse expects the kick value to be numeric text.
            if (auth.ContainsKey("kick") && int.Parse(auth["kick"]) == 1) {
                if (auth["kickMsg"] == null || auth["kickMsg"] == string.Empty) {
                    print("Kick reason not specify!");
                    ErrorNoticeController.Instance.DisplayError("You have been kicked, kick reason not specify.");
                } else {
                    print(auth["kickMsg"]);
                    ErrorNoticeController.Instance.DisplayError(auth["kickMsg"]);
                }
                Application.LoadLevelAsync("Login");
                return;
            }

            // An offline game only shows a message here; the code still goes on and loads
            // GameContent below.
            if (auth.ContainsKey("die") && auth["die"] != null && auth["die"] != string.Empty) {
                if (int.Parse(auth["die"]) == 1) {
                    print("Game is dead!");
                    ErrorNoticeController.Instance.DisplayError("Game is offline");
                }
            }

            if (auth.ContainsKey("error") && auth["error"] != null) {
                print(auth["error"]);
                ErrorNoticeController.Instance.DisplayError(auth["error"]);
            }

            // Each missing field shows an error but does not stop the remaining fields from being
            // read.
            if (auth.ContainsKey("playerid")) {
                MainController.Instance().playerid = auth["playerid"];
            } else {
                print("player id not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }

            if (auth.ContainsKey("ucurrency")) {
                MainController.Instance().ucurrency = auth["ucurrency"];
            } else {
                print("currency not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }

            if (auth.ContainsKey("username")) {
                MainController.Instance().username = auth["username"];
            } else {
                print("username not found!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
        }
        Application.LoadLevelAsync("GameContent");
    }


    /// <summary>
    /// Adds one chip of the current value to an area (0 dragon, 1 tie, 2 tiger). Example with
    /// MaxBet 10000: a total bet of 9950 plus a 100 chip gives 10050, which is rejected. With
    /// credit 500 and a total bet of 450, a 100 chip would leave -50, which is also rejected.
    /// Credit is only shown as reduced here; it is actually taken in Deal.
    /// </summary>
    public void PlaceBet(int area) {
        if (totalBet + currentChipValue > MaxBet) {
            ErrorNoticeController.Instance.DisplayError("You can only bet not more than " + MaxBet + " credit.");
            return;
        }

        if (playerCredit - totalBet - currentChipValue < 0) {
            // if credit is not enough
            ErrorNoticeController.Instance.DisplayError("You are out of credit to bet.");
            return;
        }

        Audio.PlayOneShot(ChipPlaced);


        switch (area) {
            case 0:
                dragonBet += currentChipValue;
                // The chip is animated from the reference point of the selected chip, given in
                // world x and y.
                BetDragonArea.PlaceChip(new Vector2(ChipReferencePoint[chipIndex].position.x, ChipReferencePoint[chipIndex].position.y), chipIndex);

                break;
            case 1:
                tieBet += currentChipValue;
                BetTieArea.PlaceChip(new Vector2(ChipReferencePoint[chipIndex].position.x, ChipReferencePoint[chipIndex].position.y), chipIndex);
                break;
            case 2:
                tigerBet += currentChipValue;
                BetTigerArea.PlaceChip(new Vector2(ChipReferencePoint[chipIndex].position.x, ChipReferencePoint[chipIndex].position.y), chipIndex);
                break;
        }

        // Recorded so that Rebet can replay this round after it is dealt.
        saveBetAreas.Add(area);
        saveBetChips.Add(chipIndex);

        // The total is rebuilt from the three area sums rather than added to, so it always equals
        // their sum here.
        totalBet = dragonBet + tieBet + tigerBet;
        TextCredit.text = (playerCredit - totalBet).ToString("f2");
        TextTotalBet.text = totalBet.ToString("f2");
        CancelButton.SetActive(true);
        RebetButton.SetActive(false);
        // The Deal button pops in with an elastic 0-to-1 scale only when it first becomes usable;
        // Reset leaves it at scale zero.
        if (DealButton.GetComponent<Button>().interactable == false) {
            DealButton.GetComponent<Button>().interactable = true;
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", .25f, "easetype", iTween.EaseType.easeOutElastic, "onupdate", new System.Action<object>((value) => {
                float scale = (float)value;
                DealButton.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);
            })));
        }
    }

    /// <summary>
    /// The index must be valid in both ChipValue and ChipReferencePoint.
    /// </summary>
    public void ChangeChipValue(int index) {
        Audio.PlayOneShot(ChipSelected);
        this.currentChipValue = ChipValue[index];
        this.chipIndex = index;
    }

    /// <summary>
    /// Goes straight to SendBet, without the credit deduction and bet saving that Deal does.
    /// </summary>
    public void NextMatch() {
        SendBet();
    }

    /// <summary>
    /// Replays the previous round's chips. The only check is that the credit covers previousBet;
    /// the list is empty until a round has been dealt. Each chip adds its value to its area sum.
    /// </summary>
    public void Rebet() {
        Audio.PlayOneShot(Button);

        int length = previousBetAreas.Count;

        if (length == 0) {
            return;
        }

        if (playerCredit - previousBet < 0) {
            ErrorNoticeController.Instance.DisplayError("You don't have enough credit to rebet");
            return;
        }

        int i = 0;

        // Copies are made so that replaying and then dealing again does not share lists with the
        // stored previous round.
        saveBetAreas = new List<int>(previousBetAreas);
        saveBetChips = new List<int>(previousBetChips);
        // The total is set from previousBet, not summed, so it matches the area sums only when
        // those start at zero, as they do after Reset or CancelBet.
        totalBet = previousBet;

        // Place chips
        for (i = 0; i < length; i++) {
            // All chip sounds and placements start in the same frame.
            Audio.PlayOneShot(ChipPlaced);

            switch (previousBetAreas[i]) {
                case 0:
                    dragonBet += ChipValue[previousBetChips[i]];
                    BetDragonArea.PlaceChip(new Vector2(ChipReferencePoint[previousBetChips[i]].position.x, ChipReferencePoint[previousBetChips[i]].position.y), previousBetChips[i]);
                    break;
                case 1:
                    tieBet += ChipValue[previousBetChips[i]];
                    BetTieArea.PlaceChip(new Vector2(ChipReferencePoint[previousBetChips[i]].position.x, ChipReferencePoint[previousBetChips[i]].position.y), previousBetChips[i]);
                    break;
                case 2:
                    tigerBet += ChipValue[previousBetChips[i]];
                    BetTigerArea.PlaceChip(new Vector2(ChipReferencePoint[previousBetChips[i]].position.x, ChipReferencePoint[previousBetChips[i]].position.y), previousBetChips[i]);
                    break;
            }
        }

        TextCredit.text = (playerCredit - totalBet).ToString("f2");
        TextTotalBet.text = totalBet.ToString("f2");
        RebetButton.SetActive(false);
        CancelButton.SetActive(true);

        if (DealButton.GetComponent<Button>().interactable == false) {
            DealButton.GetComponent<Button>().interactable = true;
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", .25f, "easetype", iTween.EaseType.easeOutElastic, "onupdate", new System.Action<object>((value) => {
                float v = (float)value;
                DealButton.GetComponent<RectTransform>().localScale = new Vector3(v, v, v);
            })));
        }
    }

    /// <summary>
    /// Clears the current stake and chips. The credit display goes back to playerCredit because
    /// nothing has been deducted yet. The previous-round lists are kept, so Rebet stays available.
    /// </summary>
    public void CancelBet() {
        Audio.PlayOneShot(Button);

        this.totalBet = 0;
        tieBet = 0;
        dragonBet = 0;
        tigerBet = 0;
        totalWin = 0;

        TextTotalBet.text = "0";
        TextCredit.text = playerCredit.ToString("f2");
        CancelButton.SetActive(false);
        RebetButton.SetActive(true);
        DealButton.GetComponent<Button>().interactable = false;
        RebetButton.GetComponent<Button>().interactable = true;

        // Shrinks the Deal button from 1 to 0 over 0.1 s, the reverse of the pop-in in PlaceBet.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", .1f, "easetype", "linear", "onupdate", new System.Action<object>((value) => {
            float v = (float)value;
            DealButton.GetComponent<RectTransform>().localScale = new Vector3(v, v, v);
        })));

        BetDragonArea.Reset();
        BetTigerArea.Reset();
        BetTieArea.Reset();

        saveBetAreas = new List<int>();
        saveBetChips = new List<int>();
    }

    /// <summary>
    /// Takes the stake from the credit at deal time. Example: credit 1000 with a 200 stake gives
    /// 800; a server win amount of 400 later gives 1200 in ComputeBalance. On a failed reply,
    /// ReturnedResult adds the stake back.
    /// </summary>
    public void Deal() {
        playerCredit -= totalBet;
        previousBet = totalBet;
        previousBetAreas = saveBetAreas;
        previousBetChips = saveBetChips;
        SendBet();
    }

    /// <summary>
    /// Shows the winner image and blinking background for 2 seconds, then hides them and makes the
    /// background fully transparent. ShowResult waits another 4 seconds before Reset, so the
    /// animation is not cut short by StopAllCoroutines.
    /// </summary>
    IEnumerator WinnerAnimation(Image winnerImage) {
        BlinkingBG.GetComponent<Animator>().enabled = true;
        winnerImage.enabled = true;
        winnerImage.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(2f);
        winnerImage.GetComponent<Animator>().enabled = false;
        winnerImage.enabled = false;
        BlinkingBG.GetComponent<Animator>().enabled = false;
        BlinkingBG.color = new Color(0, 0, 0, 0);
    }
    /// <summary>
    /// Returns the table to the betting state: no cards, zero stakes, Deal hidden and disabled,
    /// Rebet enabled, and input on. It is called from Start and at the end of ShowResult. In the
    /// second case StopAllCoroutines also ends ShowResult itself, which has no steps left.
    /// </summary>
    void Reset() {
        StopAllCoroutines();
        TextWinner.gameObject.SetActive(false);
        TextWin.gameObject.SetActive(false);
        this.TigerCard.Reset();
        this.DragonCard.Reset();
        // -1 marks that no card has been drawn.
        this.tigerPoint = this.tigerCardSymbol = this.dragonPoint = this.dragonCardSymbol = -1;
        this.tieBet = this.dragonBet = this.tigerBet = this.totalBet = 0;
        this.totalWin = 0;
        TextTotalBet.text = "0";
        TextTotalWin.text = "0.00";
        CancelButton.SetActive(false);
        RebetButton.SetActive(true);
        RebetButton.GetComponent<Button>().interactable = true;
        DealButton.GetComponent<Button>().interactable = false;
        DealButton.GetComponent<RectTransform>().localScale = Vector3.zero;

        BetDragonArea.gameObject.SetActive(true);
        BetTigerArea.gameObject.SetActive(true);
        BetTieArea.gameObject.SetActive(true);
        BetDragonArea.Reset();
        BetTigerArea.Reset();
        BetTieArea.Reset();

        saveBetAreas = new List<int>();
        saveBetChips = new List<int>();

        TigerImage.enabled = false;
        DragonImage.enabled = false;
        TieImage.enabled = false;

        // Input is enabled here, after a round has finished, and not when the reply arrives.
        EventSystem.SetActive(true);
        Audio.PlayOneShot(PlaceYourBet);
        TextWinner.gameObject.SetActive(false);
        TextWin.gameObject.SetActive(false);
    }

    /// <summary>
    /// Blocks input before the request, so no bets can change while the result is pending.
    /// </summary>
    void SendBet() {

        Audio.PlayOneShot(Button);

        EventSystem.SetActive(false);
        GetResult();
    }

    /// <summary>
    /// Timeline of a round: wait 1 s if the history panel had to close, then move the cards in.
    /// Dragon is revealed after 0.5 s and tiger after 1 s more. After another 1 s plus 0.75 s the
    /// winner is announced. The result stays for 3 s, the cards leave, and after 1 s more the
    /// credit is updated and the table reset, about 7.25 s in all.
    /// </summary>
    IEnumerator ShowResult() {
        if (historyController.CloseHistoryPanel())
            yield return new WaitForSeconds(1f);

        DragonCard.CardMoveIn();
        TigerCard.CardMoveIn();

        yield return new WaitForSeconds(.5f);

        DragonCard.Reveal(dragonCardSymbol, dragonPoint);

        yield return new WaitForSeconds(1f);
        TigerCard.Reveal(tigerCardSymbol, tigerPoint);

        yield return new WaitForSeconds(1f);

        // Higher tiger point wins and equal points are a tie; the points were generated to match
        // the server's winner code.
        if (tigerPoint > dragonPoint) {
            yield return new WaitForSeconds(.75f);
            Audio.PlayOneShot(TigerWin);
            TextWinner.gameObject.SetActive(true);
            TextWinner.text = "TIGER";
            TextWin.gameObject.SetActive(true);
            StartCoroutine(WinnerAnimation(TigerImage));

        } else if (tigerPoint == dragonPoint) {
            yield return new WaitForSeconds(.75f);
            TextWinner.gameObject.SetActive(true);
            Audio.PlayOneShot(Tie);
            TextWinner.text = "TIE";
            StartCoroutine(WinnerAnimation(TieImage));

        } else {
            yield return new WaitForSeconds(.75f);
            Audio.PlayOneShot(DragonWin);
            TextWinner.gameObject.SetActive(true);
            TextWinner.text = "DRAGON";

            TextWin.gameObject.SetActive(true);
            StartCoroutine(WinnerAnimation(DragonImage));
        }

        // Shows the server's win amount, which is added to the credit only in ComputeBalance.
        TextTotalWin.text = totalWin.ToString("f2");

        yield return new WaitForSeconds(3);// show result for  a while
        DragonCard.CardMoveOut();
        TigerCard.CardMoveOut();

        yield return new WaitForSeconds(1f);

        ComputeBalance();
        Reset();
    }

    /// <summary>
    /// The stake was already taken in Deal, so only the win is added here. Example: 800 after
    /// dealing plus a win of 400 gives 1200.
    /// </summary>
    void ComputeBalance() {
        this.playerCredit += totalWin;
        TextCredit.text = playerCredit.ToString("f2");
        historyController.AssignResultHistory(history);
    }

    /// <summary>
    /// Makes cards that fit the server's winner code: 1 is tiger, 2 is tie, any other value is
    /// dragon. Points come from Random.Range(1, 14), which gives 1 to 13, and are drawn again until
    /// they fit. Example with code 1: tiger 5 and dragon 9 is drawn again, while tiger 11 and
    /// dragon 3 ends the loop. A tie copies dragon's point to tiger.
    /// </summary>
    void ResultGenerator(int winner) {
        while (true) {
            tigerPoint = UnityEngine.Random.Range(1, 14);
            dragonPoint = UnityEngine.Random.Range(1, 14);
            if (winner == 1 && tigerPoint > dragonPoint) {
                break;
            } else if (winner == 2) {
                tigerPoint = dragonPoint;
                break;
            } else if (winner != 1 && tigerPoint < dragonPoint) {
                break;
            }
        }

        List<int> suits = new List<int> { 0, 1, 2, 3 };

        tigerCardSymbol = suits[UnityEngine.Random.Range(0, suits.Count)];

        // Each suit's value equals its index in the fresh list, so RemoveAt drops the tiger's
        // suit. Example: tiger suit 2 leaves {0, 1, 3}, so the two cards never share a suit.
        suits.RemoveAt(tigerCardSymbol);

        dragonCardSymbol = suits[UnityEngine.Random.Range(0, suits.Count)];
    }

    /// <summary>
    /// Changes the panel width by the gap between the credit text's preferred width and its current
    /// rect width. Example: preferred 180 and rect 150 widen the panel by 30.
    /// </summary>
    private void AdjustBalancePanelWidth() {
        BalancePanel.GetComponent<RectTransform>().sizeDelta = BalancePanel.GetComponent<RectTransform>().sizeDelta +
            new Vector2((TextCredit.preferredWidth - TextCredit.GetComponent<RectTransform>().rect.width), 0);
    }

    /// <summary>
    /// Reads the value through the singleton, so Awake must have run first.
    /// </summary>
    public static double GetCurrentChipValue() {
        return Instance().currentChipValue;
    }

    public static double GetTotalBet() {
        return Instance().totalBet;
    }

    #region Server   
    /// <summary>
    /// Sends a result request with "0" as both pay rate and bet amount. HistoryResult reads only
    /// the history from the reply.
    /// </summary>
    private void GetUserHistory() {
        DragonTigerApi.myCallback += new DragonTigerApi.Callback(HistoryResult);
        DragonTigerApi.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, GameID, MainController.Instance().lockfreespinmode, MainController.GenerateRequestID(), "0", "0");
    }

    /// <summary>
    /// Parses the nested slotArcadeResult. An offline game goes to GameContent and a kick goes to
    /// Login; otherwise the history is passed on. The die, error, kick and history keys are read
    /// with the indexer, which throws if a key is missing from the reply.
    /// </summary>
    public void HistoryResult(string s) {
        DragonTigerApi.myCallback -= new DragonTigerApi.Callback(HistoryResult);

        if (s.IndexOf("connectionfail") > -1) {
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            return;
        }

        Dictionary<string, object> json = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);

        if (json.ContainsKey("slotArcadeResult")) {
            print(json["slotArcadeResult"]);

            Dictionary<string, string> arcadeResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(json["slotArcadeResult"].ToString());

            if (arcadeResult["die"] != null) {
                if (int.Parse(arcadeResult["die"]) == 1) {
                    print("the game is dead!");
                    ErrorNoticeController.Instance.DisplayError("Game is offline.");
                    Application.LoadLevelAsync("GameContent");
                    return;
                }
            }

            if (arcadeResult["error"] != null) {
                print(arcadeResult["error"]);
                ErrorNoticeController.Instance.DisplayError(arcadeResult["error"]);
            }

            if (arcadeResult["kick"] != null) {
                // The kick message is shown only when the key holds text; an empty message gets a
                // default text, and the player goes to Login either way.
                if (int.Parse(arcadeResult["kick"]) == 1) {
                    print("Kick!");
                    if (arcadeResult["kickMsg"] != null) {
                        if (arcadeResult["kickMsg"].Length == 0) {
                            ErrorNoticeController.Instance.DisplayError("You have been kicked. Kick reason not specify.");
                        } else {
                            ErrorNoticeController.Instance.DisplayError(arcadeResult["kickMsg"]);
                        }
                    }
                    Application.LoadLevelAsync("Login");
                    return;
                }
            }

            // Security checking - request id
            if (!arcadeResult.ContainsKey("requestid")) {
                // A missing or different request id is only logged, and the reply is still used.
                print("Don't have request id!");
                // 不做任何處理
            } else if (!MainController.IsSameRequestID(arcadeResult["requestid"])) {
                print("Different request id!");
                // 不做任何處理
            }

            if (arcadeResult["history"] == null) {
                print("I want to learn history!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            } else {
                this.history = arcadeResult["history"];
            }

            // Runs even when the history is missing, passing whatever history was stored before.
            historyController.AssignResultHistory(history);
        }
    }

    /// <summary>
    /// Builds both strings in tiger_tie_dragon order. Example: tiger 0, tie 50, dragon 200 gives
    /// the bet amount "0_50_200", and the pay rates follow the same order.
    /// </summary>
    private void GetResult() {
        string payRate = this.BetTigerArea.GetPayRate() + "_"
            + this.BetTieArea.GetPayRate() + "_"
            + this.BetDragonArea.GetPayRate();

        string betAmount = this.tigerBet + "_" + this.tieBet + "_" + this.dragonBet;

        DragonTigerApi.myCallback += new DragonTigerApi.Callback(ReturnedResult);
        DragonTigerApi.GetResult(MainController.Instance().ssid, MainController.Instance().playerid, GameID, MainController.Instance().lockfreespinmode, MainController.GenerateRequestID(), payRate, betAmount);
    }

    /// <summary>
    /// Handles the bet reply. A connection failure, an empty result or a reply without
    /// slotArcadeResult gives the stake back and re-enables input. A kick or an offline game leaves
    /// the scene. Otherwise the winner code drives ResultGenerator and ShowResult.
    /// </summary>
    public void ReturnedResult(string s) {
        DragonTigerApi.myCallback -= new DragonTigerApi.Callback(ReturnedResult);

        if (LoadingController.Instance())
            LoadingController.Instance().HideLoading();

        if (s.IndexOf("connectionfail") > -1) {
            // Deal's stake goes back to the credit; the chips stay, so Deal can send them again.
            playerCredit += totalBet;
            EventSystem.SetActive(true);
            ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ");
            return;
        }

        Dictionary<string, object> json = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);

        if (json.ContainsKey("slotArcadeResult")) {
            print(json["slotArcadeResult"]);

            Dictionary<string, string> arcadeResult = JsonConvert.DeserializeObject<Dictionary<string, string>>(json["slotArcadeResult"].ToString());

            if (arcadeResult["die"] != null) {
                if (int.Parse(arcadeResult["die"]) == 1) {
                    print("the game is dead!");
                    ErrorNoticeController.Instance.DisplayError("Game is offline.");
                    Application.LoadLevelAsync("GameContent");
                    return;
                }
            }

            // A server error is only shown; the other fields are still read.
            if (arcadeResult.ContainsKey("error"))
                if (arcadeResult["error"] != null) {
                    print(arcadeResult["error"]);
                    ErrorNoticeController.Instance.DisplayError(arcadeResult["error"]);
                }

            if (arcadeResult["kick"] != null) {
                if (int.Parse(arcadeResult["kick"]) == 1) {
                    print("Kick!");
                    if (arcadeResult["kickMsg"] != null) {
                        if (arcadeResult["kickMsg"].Length == 0) {
                            ErrorNoticeController.Instance.DisplayError("You have been kicked. Kick reason not specify.");
                        } else {
                            ErrorNoticeController.Instance.DisplayError(arcadeResult["kickMsg"]);
                        }
                    }
                    Application.LoadLevelAsync("Login");
                    return;
                }
            }

            // Security checking - request id
            if (!arcadeResult.ContainsKey("requestid")) {
                print("Don't have request id!");
                // 不做任何處理
            } else if (!MainController.IsSameRequestID(arcadeResult["requestid"])) {
                print("Different request id!");
                // 不做任何處理
            }

            if (arcadeResult.ContainsKey("history")) {
                this.history = arcadeResult["history"];
            } else {
                print("I want to learn history!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }


            if (arcadeResult.ContainsKey("result")) {
                this.result = arcadeResult["result"];
            } else {
                print("I got to have something to show!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
            if (arcadeResult.ContainsKey("winamt")) {
                // The win amount is read with the invariant culture, so "12.50" gives 12.5
                // whatever the device's locale.
                this.totalWin = float.Parse(arcadeResult["winamt"], System.Globalization.CultureInfo.InvariantCulture);
            } else {
                print("Let me win some money!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }
            if (arcadeResult.ContainsKey("playernewbalance")) {
                // Only MainController's copy is set from the server balance; playerCredit here
                // keeps its own arithmetic.
                MainController.Instance().balance = double.Parse(arcadeResult["playernewbalance"], System.Globalization.CultureInfo.InvariantCulture);
            } else {
                print("I do have some money!");
                ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
            }

            // An empty result, as in an error reply such as "Insufficient balance.", plays no round:
            // the stake goes back and the table is free again.
            if (result == string.Empty) {
                playerCredit += totalBet;
                EventSystem.SetActive(true);
                return;
            }

            // The result text must be a whole-number winner code; the cards shown are generated
            // locally to fit it.
            ResultGenerator(int.Parse(result));
            StartCoroutine(ShowResult());
            return;
        }

        // Reached only when the reply has no slotArcadeResult: the stake is restored and input
        // re-enabled.
        playerCredit += totalBet;
        EventSystem.SetActive(true);
        ErrorNoticeController.Instance.DisplayError("Server error, please contact admin");
    }

    #endregion
}
