using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// this script allows the font on canvas to the change when resolution changes
/// </summary>
public class fontFollowResolution : MonoBehaviour {

	public Text text;
	public float screenW;
	public float screenH;
	public int size;

	// Use this for initialization
	void Start () {
		text = this.GetComponent<Text> ();
		screenH = Screen.height;
		screenW = Screen.width;
		size = text.fontSize;
	}
	
	// Update is called once per frame
	void Update () {			
		// Font size follows width only, in proportion to the width at start, e.g. size 20 at 800
		// wide becomes 30 at 1200.
		text.fontSize = Mathf.RoundToInt (size * Screen.width / screenW);
	}
}
