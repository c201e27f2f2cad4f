/*
 * Builds one guide entry for each pay line held by LineManager when it starts. Each copy of
 * PayLinePrefab gets a 1-based label, has the grid cells on that line tinted in the line's colour,
 * and is then parented here.
 */
using UnityEngine;

public class GuidePayLineController : MonoBehaviour {


    public GameObject PayLinePrefab;
    public SlotMachineLineManager LineManager;

    private System.Collections.Generic.List<GameObject> paylines;
	// Use this for initialization
	void Start () {
        if(paylines == null){
            paylines = new System.Collections.Generic.List<GameObject>();
        }
        if(paylines.Count == 0){
            Init();
        }
	}

    private void Init(){
        

        int total = LineManager.SlotLine.Count;
        print(total);

        for(int line = 0; line < total; line ++){
            GameObject entry = GameObject.Instantiate(PayLinePrefab);
            entry.GetComponent<GuidePayLineDisplay>().TextLine.text = "LINE " + (line + 1);
            string[] position = LineManager.SlotLine[line].PositionLine.Split(new char[]{','});
            entry.SetActive(true);
            for(int column = 0; column < position.Length; column++){
                // Cells are named 1 to 9 column by column, three rows each, so PositionLine
                // "1,0,2" colours cells 2, 4 and 9.
                entry.GetComponent<GuidePayLineDisplay>().Grid.transform.FindChild((column*3 + int.Parse(position[column]) + 1).ToString()).GetComponent<UnityEngine.UI.Image>().color = LineManager.SlotLine[line].ColourLine;
            }
            entry.transform.SetParent(this.transform);
            // SetParent keeps the world scale, so the local scale is reset to 1 afterwards.
            entry.transform.localScale = new Vector3(1,1,1);
            
        }

    }
}
