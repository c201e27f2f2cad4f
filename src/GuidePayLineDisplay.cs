/*
 * Holds the label and the cell grid of one pay-line guide entry.
 */
using UnityEngine;

public class GuidePayLineDisplay : MonoBehaviour {

    public UnityEngine.UI.Text TextLine;
    public GameObject Grid;

}
