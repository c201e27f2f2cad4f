/*
 * Looks up bet buttons on the sic bo board for settlement and toggles every button tagged
 * BetButton. Each getter first checks that its array holds the expected count; otherwise it prints
 * an error and returns null.
 */
using UnityEngine;
using System.Linq;

public class SicboBetBoard : MonoBehaviour {

    public SicboBetButton[] SmallBig;
    public SicboBetButton[] Double;
    public SicboBetButton[] Triple;
    public SicboBetButton[] AnyTriple;
    public SicboBetButton[] Total;
    public SicboBetButton[] AnyTwo;
    public SicboBetButton[] AnyOne;


    //use this method to get bet buttons from the board
	public SicboBetButton GetBigSmall(int i){
        // i is 0 for small and 1 for big, matching how SicboController picks it.
        if(SmallBig.Length == 2){
            return SmallBig[i];
        }else{
            print("error big small");
        }
        return null;
    }

    /// <summary>
    /// Double, triple and any-one take a face from 1 to 6 and use face minus 1 as the index.
    /// </summary>
    public SicboBetButton GetDouble(int i){
        if(Double.Length == 6){
            return Double[i-1];
        }else{
            print("error double");
        }
        return null;
    }

    public SicboBetButton GetTriple(int i){
        if(Triple.Length == 6){
            return Triple[i-1];
        }else{
            print("error triple");
        }
        return null;
    }

    public SicboBetButton GetAnyTriple(){
        if(AnyTriple.Length == 1){
            return AnyTriple[0];
        }else{
            print("error any triple");
        }
        return null;
    }

    public SicboBetButton GetTotal(int i){
        // Searches by Value[0] and returns null when no button holds that total.
        if(Total.Length == 14){
            for(int ii = 0; ii < Total.Length; ii++){
                if(Total[ii].Value[0]==i){
                    return Total[ii];
                }
            }
        }else{
            print("error total");
        }
        return null;
    }

    /// <summary>
    /// pair is "a,b" and is compared in that order with the button's Value, so both sides must store
    /// the lower face first.
    /// </summary>
    public SicboBetButton GetAnyTwo(string pair){
        string[] faces = pair.Split(new char[]{','});
        // 15 is the number of distinct face pairs from 1 to 6.
        if(AnyTwo.Length == 15){
            for(int ii = 0; ii < AnyTwo.Length; ii++){
                if(AnyTwo[ii].Value.SequenceEqual(new int[]{int.Parse(faces[0]),int.Parse(faces[1])})){
                    return AnyTwo[ii];
                }
            }
        }else{
            print("error any two");
        }
        return null;
    }

    public SicboBetButton GetAnyOne(int i){
        if(AnyOne.Length == 6){
            return AnyOne[i-1];
        }else{
            print("error any one");
        }
        return null;
    }

    public void ClearBet(){
        // Every object tagged BetButton must carry a SicboBetButton.
        GameObject[] btn = GameObject.FindGameObjectsWithTag("BetButton");
        foreach(GameObject b in btn){
            b.GetComponent<SicboBetButton>().ClearBet();
        }
    }

    public void Rebet(){
    }

    public void StartBetting(bool b){
        if(b){
        }
        // Buttons are enabled whatever b is.
        SetBetButtonsEnabled(true);
    }
    
    public void NoMoreBet(){
        // Called once the bet is confirmed, so no chips can be placed during the roll.
        SetBetButtonsEnabled(false);
    }

    private void SetBetButtonsEnabled(bool enabled){
        GameObject[] btn = GameObject.FindGameObjectsWithTag("BetButton");
        foreach(GameObject b in btn){
            // Each tagged button also needs a Button and an Animator with a Normal state.
            b.GetComponent<UnityEngine.UI.Button>().enabled = enabled;
            b.GetComponent<Animator>().Play("Normal");
        }
    }
}
