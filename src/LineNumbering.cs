using UnityEngine;
using TMPro;

public class LineNumbering : MonoBehaviour {

    public TextMeshProUGUI Number;
	// Use this for initialization
	void Start () {
        // Shows the object's own name, so the name must be the line label.
        Number.text = this.name;
	}
}
