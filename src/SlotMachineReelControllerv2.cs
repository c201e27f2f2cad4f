using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One reel of SlotMachineController: the icons under IconHolder scroll while the speed is not
/// zero; after StopReelSpin the icons that wrap take the result, then the reel snaps into place.
/// </summary>
public class SlotMachineReelControllerv2 : MonoBehaviour {

	[HideInInspector]
	public List<SlotMachineIconController> ReelIconRef;

	public GameObject IconHolder;

	[HideInInspector]
	public List<int> result;

	private int max, min, len;
	private float currentSpeed;
	private bool showResult;
	private int indexResult;

	void Start () {
		ReelIconRef = new List<SlotMachineIconController>();
		for (int i = 0; i < IconHolder.transform.childCount; i++)
		{
			ReelIconRef.Add(IconHolder.transform.GetChild(i).GetComponent<SlotMachineIconController>());
		}

		// Icons wrap at plus or minus 0.6 of the stack height; the stack is len high.
		int height = (int)ReelIconRef[0].GetComponent<RectTransform>().rect.height;
		min = (int)(-ReelIconRef.Count * 0.6f * height);
		max = -min;
		len = ReelIconRef.Count * height;
	}

	public void StopAnimation(){
		for (int i = 0; i < ReelIconRef.Count; i++)
		{
			ReelIconRef[i].StopAnimation();
		}
	}

	public void StopReelSpin(){
		showResult = true;
	}

	/// <summary>
	/// Row r of the result is drawn on icon r+1, icon 0 being the one below the visible rows;
	/// setting the speed starts the reel.
	/// </summary>
	public void AssignResult(int i, List<int> icons){
		result = icons;

		for (int j = 0; j < result.Count; j++)
		{
			ReelIconRef[1 + j].AssignImage(result[j]);
		}
		showResult = false;
		indexResult = 0;
		currentSpeed = SlotMachineController.instance.MaxReelSpinSpeed;
	}

	void Update () {
		if (currentSpeed == 0)
			return;

		float d = Time.deltaTime;
		for (int i = 0; i < ReelIconRef.Count; i++)
		{
			RectTransform rt = ReelIconRef[i].GetComponent<RectTransform>();
			rt.anchoredPosition += new Vector2(0, currentSpeed * d);
			if (rt.anchoredPosition.y > max)
			{
				rt.anchoredPosition -= new Vector2(0, len);
			}
			else if (rt.anchoredPosition.y < min)
			{
				rt.anchoredPosition += new Vector2(0, len);
				// Once stopping, each icon that wraps takes the next result symbol; the wrap after
				// the last one stops the reel.
				if (showResult)
				{
					if (indexResult < result.Count)
					{
						ReelIconRef[i].AssignImage(result[indexResult]);
						indexResult++;
					}
					else
					{
						currentSpeed = 0;
						ArrangeIcon(true);
					}
				}
				else
				{
					ReelIconRef[i].AssignImage(-1);
				}
			}
		}
	}

	private void ArrangeIcon(bool punch){
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		// Sorted by height, the list matches the screen order again, which CheckWinRow relies on.
		ReelIconRef = ReelIconRef.OrderBy(icon => icon.GetComponent<RectTransform>().anchoredPosition.y).ToList();

		int height = (int)ReelIconRef[0].GetComponent<RectTransform>().rect.height;
		for (int i = ReelIconRef.Count - 1; i >= 0; i--)
		{
			ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (-2 + i) * height);
		}

		if (punch)
		{
			iTween.PunchPosition(IconHolder, iTween.Hash("y", -0.5f, "time", 0.3f, "easetype", "linear"));
		}
	}
}
