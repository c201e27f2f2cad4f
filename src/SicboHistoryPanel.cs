/*
 * Fills one history row from the faces plus the total: {2, 3, 5, 10} needs three die images and
 * shows 10.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SicboHistoryPanel : MonoBehaviour {

    public Image[] Dice;
    public TextMeshProUGUI TextTotal;

    public void Assign(int[] r){
        if(r.Length - 1!=Dice.Length){
            print("History panel assign error!");
            return;
        }
        for(int ii = 0; ii < r.Length; ii++){
            if(ii == r.Length - 1){
                TextTotal.text = r[r.Length - 1].ToString();
            }else{
                // Faces 1 to 6 map to NormalDie indices 0 to 5.
                Dice[ii].sprite = SicboAssetManager.Instance.NormalDie[r[ii]-1];    
            }
            
        }
    }
}
