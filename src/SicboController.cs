/*
 * Runs a sic bo round against a balance that starts at 1,000,000. Start resets the board for
 * betting. PlaceBet moves chips from the balance to a button, ConfirmBet locks the board and
 * schedules the roll, and GenerateResult rolls three dice that CheckResult settles against each
 * bet type. Payouts add up in totalWin and go into the balance when AnimateWin runs; Reset reopens
 * betting a few seconds later.
 */
using System.Collections.Generic;
using UnityEngine;

public class SicboController : MonoBehaviour {

    public static SicboController Instance;

    public int[] BetValue;
    public GameObject EffectController;
    public SicboBetBoard Board;
    public SicboHistoryController HistoryController;

    /// <summary>
    /// OverallTotalBet caps the round's total stake, and ColumnTotalBet caps the stake on one
    /// button.
    /// </summary>
    public int OverallTotalBet;
    public int ColumnTotalBet;

    /// <summary>
    /// Sum staked this round; the balance is already net of it.
    /// </summary>
    private int currentBet;
    private bool canBet;
    private int balance;
    private int totalWin;
    private int chipIndex;
    private int[] result;

	// Use this for initialization
	void Start () {
        Instance = this;
        balance = 1000000;
        EffectController.SendMessage("SetBalance", balance);
        EffectController.SendMessage("SetWinAmount", 0, SendMessageOptions.RequireReceiver);
        Reset();
	}

    private void test(){
        Board.GetBigSmall(1).GetPayout();
    }
	
	// Update is called once per frame
	void Update () {

	}

    void Reset(){
        totalWin = 0;
        canBet = true;
        currentBet = 0;
        Board.ClearBet();

        Board.StartBetting(true);
    }

    public void PlaceBet(SicboBetButton b){
        // For example, a 100 chip on a button already holding 450 with ColumnTotalBet 500 is
        // refused, since 550 exceeds the cap.
        if((b.GetCurrentBet()+BetValue[chipIndex] <= ColumnTotalBet) && (currentBet + BetValue[chipIndex] <= OverallTotalBet) && (balance - BetValue[chipIndex]>=0) ){
            currentBet += BetValue[chipIndex];
            b.AddBet(BetValue[chipIndex]);
            print(b.name + "  " + BetValue[chipIndex]);
            balance -= BetValue[chipIndex];
            EffectController.GetComponent<SicboEffect>().SetBalance(balance);
        }
    }

    public void ConfirmBet(){
        if(!canBet){
            return;
        }
        // canBet stays false until Reset, so repeated confirms do nothing.
        canBet = false;
        Board.NoMoreBet();
        Invoke("GenerateResult", 3);
    }

    public void ClearBet(){
        balance += currentBet;
        currentBet = 0;
        EffectController.GetComponent<SicboEffect>().SetBalance(balance);
        Board.ClearBet();
    }

    public void ChangeBetValue(int i){
        // i is a step, and chipIndex stays within BetValue; with 5 chips, a step up from index 4
        // is ignored.
        if(chipIndex + i >= 0 && chipIndex + i <= BetValue.Length - 1){
            chipIndex+= i;
            EffectController.SendMessage("ChangeChip", chipIndex,SendMessageOptions.RequireReceiver);
        }
        print(chipIndex);
    }

    public void Exit(){
    }

    private void GenerateResult(){
        result = new int[3];
        for(int ii = 0; ii < result.Length; ii++){
            // Integer Random.Range excludes 7, giving faces 1 to 6.
            result[ii] = Random.Range(1,7);
        }
        CheckResult();
    }

    private void CheckResult(){
        // Sorting lets pairs be written lower face first, as GetAnyTwo expects, and puts the
        // history in ascending order.
        System.Array.Sort(result);
        for(int ii = 0; ii < result.Length; ii++){
            print(result[ii]);
        }
        int total = 0;
        totalWin = 0;
        foreach(int i in result){
            total += i;
        }
        //check big small
        print("total " + total);
        // More than 3.5 per die counts as big: 2, 4, 6 totals 12, which is above 10.5, so index 1
        // is chosen.
        print(Board.GetBigSmall((total > result.Length * 3.5f) ? 1 : 0).GetPayout());
        totalWin += Board.GetBigSmall((total > result.Length * 3.5f) ? 1 : 0).GetPayout();

        //check triple
        bool triple = true;
        int i2 = 1;
        int firstValue = result[0];
        for(; i2 < result.Length; i2++){
            if(result[i2]!=firstValue){
                triple = false;
                break;
            }
        }
        // A triple pays both the specific triple and the any-triple bet.
        if(triple){
            print(Board.GetTriple(firstValue).gameObject.name);
            totalWin += Board.GetTriple(firstValue).GetPayout();
            totalWin += Board.GetAnyTriple().GetPayout();
        }

        //check double
        List<int> doubles = new List<int>();
        // The Contains check stops repeats, so 4, 4, 4 gives one double, 4.
        i2 = 0;
        for(; i2 < result.Length - 1; i2++){
            for(int j = i2 + 1; j < result.Length; j++){
                if(result[i2] == result[j] && !doubles.Contains(result[i2])){
                    doubles.Add(result[i2]);
                }
            }
        }

        i2=0;
        for(; i2 < doubles.Count; i2 ++){
            print(Board.GetDouble(doubles[i2]).gameObject.name);
            totalWin += Board.GetDouble(doubles[i2]).GetPayout();
        }


        //check total
        SicboBetButton totalButton = Board.GetTotal(total);
        // totalButton is null when no total button holds this sum.
        if(totalButton != null){
            print(totalButton.gameObject.name);
            totalWin += totalButton.GetPayout();
        }
        //check any two
        List<string> pairs = new List<string>();
        i2 = 0;
        // 1, 3, 6 yields 1,3 then 1,6 and 3,6, while 2, 2, 5 yields only 2,5.
        for(; i2 < result.Length - 1; i2++){
            for(int j = i2 + 1; j < result.Length; j++){
                if(result[i2] != result[j] && !pairs.Contains(result[i2] + "," + result[j])){
                    pairs.Add(result[i2] + "," + result[j]);
                }
            }
        }

        i2=0;
        for(; i2 < pairs.Count; i2 ++){
            print(Board.GetAnyTwo(pairs[i2]));
            totalWin += Board.GetAnyTwo(pairs[i2]).GetPayout();
        }

        //check any one
        i2 = 0;
        // Pays once per die, so a face shown twice pays its any-one bet twice.
        for(; i2 < result.Length; i2 ++){
            print(Board.GetAnyOne(result[i2]));
            totalWin += Board.GetAnyOne(result[i2]).GetPayout();
        }

        // The history entry gets the three sorted faces and the total.
        Instantiate(HistoryController.PrefabHistory, HistoryController.transform).GetComponent<SicboHistoryPanel>().Assign(new int[]{result[0], result[1], result[2], total});
        SicboAudioController.Instance.StartCoroutine(SicboAudioController.Instance.VoiceResult(result));

        print("total win " + totalWin);

        // After a win, betting reopens only once the win animation, starting at 2 s, has had 6 s
        // more.
        if(totalWin > 0){
            Invoke("AnimateWin", 2);
            Invoke("Reset", 8);
        }else{
            Invoke("Reset", 3);
        }
        
    }

    private void AnimateWin(){
        // The effect counts up from the pre-win balance; the payout, which includes stakes, is
        // added afterwards.
        EffectController.GetComponent<SicboEffect>().AnimateWin(balance, totalWin);
        balance += totalWin;
        
    }
}
