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
        // Builds the lines only once, even if Start runs again.
        if(paylines.Count == 0){
            Init();
        }
	}

    private void Init(){
        

        int total = LineManager.SlotLine.Count;
        print(total);

        for(int ii = 0; ii < total; ii ++){
            GameObject di = GameObject.Instantiate(PayLinePrefab);
            di.GetComponent<GuidePayLineDisplay>().TextLine.text = "LINE " + (ii + 1);
            // PositionLine lists one row index per column. Grid cells are named column×3 + row +
            // 1, so "0,1,2" colours cells 1, 5 and 9.
            string[] position = LineManager.SlotLine[ii].PositionLine.Split(new char[]{','});
            di.SetActive(true);
            for(int i2 = 0; i2 < position.Length; i2++){
                di.GetComponent<GuidePayLineDisplay>().Grid.transform.FindChild((i2*3 + int.Parse(position[i2]) + 1).ToString()).GetComponent<UnityEngine.UI.Image>().color = LineManager.SlotLine[ii].ColourLine;
            }
            di.transform.SetParent(this.transform);
            // Scale is reset after parenting because SetParent keeps the world scale.
            di.transform.localScale = new Vector3(1,1,1);
            
        }

    }
}
