/*
 * Puts the RectTransform back at anchored position zero whenever it is enabled.
 */
using UnityEngine;

public class ResetPosition : MonoBehaviour {

    void OnEnable(){
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }
}
