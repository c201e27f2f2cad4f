/*
 * One bet spot: it accumulates chips in currentBet and pays the stake times PayRate plus 1, so 50
 * at PayRate 8 returns 450.
 */
using UnityEngine;

public class SicboBetButton : MonoBehaviour {

    public enum BetType{ 
        Small,
        Big,
        Double,
        Triple,
        AnyTriple,
        Total,
        AnyTwo,
        AnyOne
    };

    public int PayRate;
    public BetType CurrentBetType;
    /// <summary>
    /// For totals, Value[0] is the sum; for any-two, it holds two faces with the lower first.
    /// </summary>
    public int[] Value;

    private int currentBet;

    public int GetPayout(){
        GetComponent<Animator>().Play("Win");
        return currentBet * (PayRate + 1);
    }

    public int GetCurrentBet(){
        return currentBet;
    }

    public void AddBet(int v){
        currentBet += v;
    }

    public void ClearBet(){
        currentBet = 0;
    }
}
