using UnityEngine;
using TMPro;

/// <summary>
/// Info display controller. For good readibility only, please do parenting of the text and the mask - the text will scroll down automatically if it has exceeed the rect transform boundaries
/// </summary>
public class InfoDisplayController : MonoBehaviour {

    public TextMeshProUGUI InfoText;

    /// <summary>
    /// Stops any running scroll and returns the text to the top before replacing it.
    /// </summary>
    public void ChangeText(string t){
        iTween.Stop(InfoText.gameObject);
        InfoText.rectTransform.anchoredPosition = Vector2.zero;
        InfoText.text = t;
        // Waits 0.5 s so that preferredHeight reflects the new text.
        Invoke("Check", 0.5f);
    }

    private void Check(){
        if(InfoText.preferredHeight > InfoText.rectTransform.rect.height){
            // Scrolls by sizeDelta.y and back in a pingpong loop, only when the text is taller
            // than its rect.
            iTween.MoveTo(InfoText.gameObject, iTween.Hash("y", InfoText.transform.localPosition.y + InfoText.rectTransform.sizeDelta.y, "delay", 1.5f, "islocal", true, "time", 1.5f, "easetype", "linear","looptype","pingpong"));
        }
    }
}
