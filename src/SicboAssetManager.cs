/*
 * Shares die sprites through Instance, set in Awake; the index is the face minus 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class SicboAssetManager : MonoBehaviour {

    public static SicboAssetManager Instance;

    public Sprite[] NormalDie;
    public Sprite[] RedDie;

    void Awake(){
        Instance = this;
    }
}
