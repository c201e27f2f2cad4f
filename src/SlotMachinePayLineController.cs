/*
 * Draws paylines as chains of two-point LineRenderer segments, built lazily from the line
 * definitions on the sibling SlotMachineLineManager and cached per line, so later calls only
 * toggle them. Line numbers are 1-based and map to SlotLine[i-1]. The public methods show bet
 * lines, all win lines or one highlighted win line, and each toggles the line's number object
 * along with it. Start must run before any of them, since it sizes the cache.
 */
using UnityEngine;

public class SlotMachinePayLineController : MonoBehaviour {

	public GameObject PayLine;//render object
	public GameObject Holder;//contain payline
	public GameObject Parent;//future can duplicate payline so need this to parent them

	public Vector2 Size;// size of payline icon

	public float SideOffSetX;//off set for payline and number



	GameObject[] HolderLine;

	SlotMachineLineManager lineManager;

	/// <summary>
	/// The number of the single line shown by ShowWinLine; 0 means none is shown yet.
	/// </summary>
	int visibleWinLine;

	void Start()
	{
		visibleWinLine = 0;
		lineManager = GetComponent<SlotMachineLineManager>();

		HolderLine = new GameObject[lineManager.SlotLine.Count];
	}

	public void ShowWinLine(int i)
	{

		if (visibleWinLine != 0){
			HideLine(visibleWinLine);
			ShowNumber(false, visibleWinLine);
		}
		ShowLine(i);
		ShowNumber(true, i);
		visibleWinLine = i;
	}

	/// <summary>
	/// Adds the listed lines without hiding any line already shown.
	/// </summary>
	public void ShowAllWinLine(string[] lines)
	{
		for (int i = 0; i < lines.Length; i++) {
			ShowLine(int.Parse(lines[i]));
			ShowNumber(true, int.Parse(lines[i]));
		}
	}

	public void ShowBetLine(int lineCount)
	{
		for (int j = 0; j < HolderLine.Length; j++)
		{
			if(j<=lineCount-1)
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
		if(HolderLine[i-1] == null)
		{
			// PositionLine holds one row number per column. offSetX centres the columns, so 5
			// columns with a Size.x of 100 give -200; column j then sits at offSetX + j × Size.x
			// and row r at Size.y × (r - 1).
			string[] position = lineManager.SlotLine[i-1].PositionLine.Split(new char[]{','});
			int offSetX = -(int)( (position.Length-1)*0.5f * Size.x);

			GameObject g = Instantiate(Holder);
			g.transform.SetParent(Parent == null? this.transform :Parent.transform);
			g.transform.localScale = new Vector3(1,1,1);
			g.transform.localPosition = Vector3.zero;
			g.name = "Line " + i;
			HolderLine[i-1] = g;

			// Builds two segments more than there are gaps, j from -1 to length-1: an entry stub,
			// the links between icons and an exit stub.
			for (int j = -1; j < position.Length; j++) {
				GameObject segment = SpawnLineRenderer();
				segment.transform.SetParent(g.transform);
				// A z of -i puts each line at its own depth.
				segment.transform.localPosition = new Vector3 (0, 0, -i);
				segment.transform.localScale = new Vector3(1,1,1);
				segment.GetComponent<LineRenderer> ().SetColors (lineManager.SlotLine[i-1].ColourLine, lineManager.SlotLine[i-1].ColourLine);
				// For the entry stub, lines in the first half (1 to 7 of 15) start SideOffSetX
				// further left, at the height of their number object; the rest start half an icon
				// left of the first column.
				if (j == -1) {
					if(i <= (lineManager.SlotLine.Count*0.5f))
					{
						segment.GetComponent<LineRenderer> ().SetPosition (0, new Vector3 ( -SideOffSetX + offSetX - Size.x*0.5f, lineManager.SlotLine[i-1].GameObjectNumber.transform.localPosition.y, 0));
					}
					else
					{
						segment.GetComponent<LineRenderer> ().SetPosition (0, new Vector3 ( offSetX - Size.x*0.5f, Size.y * (int.Parse(position[j+1])-1), 0));
					}
					segment.GetComponent<LineRenderer> ().SetPosition (1, new Vector3 (offSetX + ((j+1) * Size.x), Size.y * (int.Parse(position[j+1])-1), 0));
				} else if (j == (position.Length-1)) {
					segment.GetComponent<LineRenderer> ().SetPosition (0, new Vector3 (offSetX + (j * Size.x), Size.y * (int.Parse(position[j])-1), 0));
					if(i > (lineManager.SlotLine.Count*0.5f))
					{
						segment.GetComponent<LineRenderer> ().SetPosition (1, new Vector3 (SideOffSetX + offSetX + ((j+0.5f) * Size.x), lineManager.SlotLine[i-1].GameObjectNumber.transform.localPosition.y, 0));
					}
					else
					{
						segment.GetComponent<LineRenderer> ().SetPosition (1, new Vector3 (offSetX + ((j+0.5f) * Size.x), Size.y * (int.Parse(position[j])-1), 0));
					}
				} else {
					segment.GetComponent<LineRenderer> ().SetPosition (0, new Vector3 (offSetX + (j * Size.x), Size.y * (int.Parse(position[j])-1), 0));
					segment.GetComponent<LineRenderer> ().SetPosition (1, new Vector3 (offSetX + ((j+1) * Size.x), Size.y * (int.Parse(position[j+1])-1), 0));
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
		// Does nothing for a line that has never been built.
		if (HolderLine[i-1] != null)
			HolderLine[i-1].SetActive(false);
	}

	void ShowNumber(bool b,int i)
	{
		lineManager.SlotLine[i-1].GameObjectNumber.SetActive(b);
	}
	
	GameObject SpawnLineRenderer()
	{
		GameObject g = Instantiate(PayLine);

		if (Parent != null) {
			g.transform.SetParent(Parent.transform);
		} else {
			g.transform.SetParent(this.transform);
		}

		g.transform.localScale = Vector3.one;
		g.transform.position = Vector3.zero;

		// Each segment is a single two-point span.
		g.GetComponent<LineRenderer> ().SetVertexCount (2);
		
		return g;
		
	}
}
