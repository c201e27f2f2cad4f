/*
 * Undoes one bet on press. If the press is held for 1 s, it undoes every 0.05 s until MonkeyMain's
 * undo history is empty or the pointer lifts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MonkeyUndoController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public void OnPointerDown(PointerEventData eventData){
        MonkeyMain.Instance().UndoBet();
        StartCoroutine("CheckLongPress");
    }

    public void OnPointerUp(PointerEventData eventData){
        StopCoroutine("CheckLongPress");
    }

    private IEnumerator CheckLongPress(){
        yield return new WaitForSeconds(1);
        while(true){
            MonkeyMain.Instance().UndoBet();
            yield return new WaitForSeconds(0.05f);
            // The check runs after each undo, so one undo still runs after the hold even if the
            // history is already empty.
            if(MonkeyMain.Instance().GetUndoHistoryLength() == 0){
                break;
            }
        }
    }
}
