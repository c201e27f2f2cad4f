/*
 * At start, shows die face Value (1–6) on its Image: a normal sprite if Type is 0, otherwise red.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoardDieController : MonoBehaviour {

    public int Value;
    public int Type;

	// Use this for initialization
	void Start () {
        GetComponent<Image>().sprite = (Type == 0?SicboAssetManager.Instance.NormalDie[Value-1] : SicboAssetManager.Instance.RedDie[Value-1]);
	}
	

}
