using UnityEngine;

public class SlotMachinePayLineController : MonoBehaviour {

	public GameObject PayLine;//render object
	public GameObject Holder;//contain payline
	public GameObject Parent;//future can duplicate payline so need this to parent them

	public Vector2 Size;// size of payline icon

	public float SideOffSetX;//off set for payline and number



	GameObject[] HolderLine;

	SlotMachineLineManager lineManager;

	int visibleWinLine;

	void Start()
	{
		visibleWinLine = 0;
		lineManager = GetComponent<SlotMachineLineManager>();

		HolderLine = new GameObject[lineManager.SlotLine.Count];
	}

	public void ShowWinLine(int i)
	{

		// Only one win line is shown at a time; visibleWinLine of 0 means none is shown, since
		// line numbers start at 1.
		if (visibleWinLine != 0){
			HideLine(visibleWinLine);
			ShowNumber(false, visibleWinLine);
		}
		ShowLine(i);
		ShowNumber(true, i);
		visibleWinLine = i;
	}

	public void ShowAllWinLine(string[] r)
	{
		for (int i = 0,k = r.Length; i < k; i++) {
			ShowLine(int.Parse(r[i]));
			ShowNumber(true, int.Parse(r[i]));
		}
	}

	public void ShowBetLine(int i)
	{
		for (int j = 0; j < HolderLine.Length; j++)
		{
			if(j<=i-1)
			{
				ShowLine(j+1);
				ShowNumber(true,j+1);
			}
			else
			{
				HideLine(j+1);
				ShowNumber(false,j+1);
			}
		}
	}

	public void HideBetLineWithNumber()
	{
		HideBetLine ();

		for (int j = 0; j < HolderLine.Length; j++)
		{
			ShowNumber(false,j+1);
		}
	}

	public void HideBetLine()
	{
		for (int j = 0; j < HolderLine.Length; j++)
		{
			HideLine(j+1);
		}
	}

	void ShowLine(int i)
	{
		// Line objects are built lazily the first time they are shown and then only toggled, so a
		// later change to PositionLine is ignored.
		if(HolderLine[i-1] == null)
		{
			string[] position = lineManager.SlotLine[i-1].PositionLine.Split(new char[]{','});
			int pos1Length = position.Length+2;
			// Centres the path horizontally; with 5 positions the offset is -2 icon widths.
			int offSetX = -(int)( (position.Length-1)*0.5f * Size.x);

			GameObject g = Instantiate(Holder) as GameObject;
			g.transform.SetParent(Parent == null? this.transform :Parent.transform);
			g.transform.localScale = new Vector3(1,1,1);
			g.transform.localPosition = Vector3.zero;
			g.name = "Line " + i;
			HolderLine[i-1] = g;

			// Builds one segment more than there are gaps, j from -1 to length-1: an entry stub,
			// the links between icons and an exit stub.
			for (int j = -1; j < pos1Length-2; j++) {
				GameObject k = SpawnLineRenderer();
				k.transform.SetParent(g.transform);
				// Each line gets its own depth of -i, so lines that overlap do not flicker against
				// each other.
				k.transform.localPosition = Vector3.zero + new Vector3 (0, 0, -i);
				k.transform.localScale = new Vector3(1,1,1);
				k.GetComponent<LineRenderer> ().SetColors (lineManager.SlotLine[i-1].ColourLine, lineManager.SlotLine[i-1].ColourLine);
				if (j == -1) {
					// Lines in the first half start from their number label on the left; the
					// others start at the first icon.
					if(i <= (lineManager.SlotLine.Count*0.5f))
					{
						k.GetComponent<LineRenderer> ().SetPosition (0, new Vector3 ( -SideOffSetX + offSetX - Size.x*0.5f, lineManager.SlotLine[i-1].GameObjectNumber.transform.localPosition.y, 0));
					}
					else
					{
						k.GetComponent<LineRenderer> ().SetPosition (0, new Vector3 ( offSetX - Size.x*0.5f, Size.y * (int.Parse(position[j+1])-1), 0));
					}
					k.GetComponent<LineRenderer> ().SetPosition (1, new Vector3 (offSetX + ((j+1) * Size.x), Size.y * (int.Parse(position[j+1])-1), 0));
				} else if (j == (pos1Length-3)) {
					k.GetComponent<LineRenderer> ().SetPosition (0, new Vector3 (offSetX + (j * Size.x), Size.y * (int.Parse(position[j])-1), 0));
					// Lines in the second half end at their number label on the right side
					// instead.
					if(i > (lineManager.SlotLine.Count*0.5f))
					{
						k.GetComponent<LineRenderer> ().SetPosition (1, new Vector3 (SideOffSetX + offSetX + ((j+0.5f) * Size.x), lineManager.SlotLine[i-1].GameObjectNumber.transform.localPosition.y, 0));
					}
					else
					{
						k.GetComponent<LineRenderer> ().SetPosition (1, new Vector3 (offSetX + ((j+0.5f) * Size.x), Size.y * (int.Parse(position[j])-1), 0));
					}
				} else {
					k.GetComponent<LineRenderer> ().SetPosition (0, new Vector3 (offSetX + (j * Size.x), Size.y * (int.Parse(position[j])-1), 0));
					k.GetComponent<LineRenderer> ().SetPosition (1, new Vector3 (offSetX + ((j+1) * Size.x), Size.y * (int.Parse(position[j+1])-1), 0));
				}
			}
		}
		else
		{
			HolderLine[i-1].SetActive(true);
		}
	}

	void HideLine(int i)
	{
		if (HolderLine[i-1] != null)
			HolderLine[i-1].SetActive(false);
	}

	void ShowNumber(bool b,int i)
	{
		lineManager.SlotLine[i-1].GameObjectNumber.SetActive(b);
	}
	
	GameObject SpawnLineRenderer()
	{
		GameObject g = Instantiate(PayLine) as GameObject;

		if (Parent != null) {
			g.transform.SetParent(Parent.transform);
		} else {
			g.transform.SetParent(this.transform);
		}

		g.transform.localScale = Vector3.one;
		g.transform.position = Vector3.zero;

		g.GetComponent<LineRenderer> ().SetVertexCount (2);
		
		return g;
		
	}
}
