using UnityEngine;
using System.Collections.Generic;

public class SlotMachineReelController : MonoBehaviour {

	// Seconds between the stops of two reels, so that the reels stop one by one.
	public float StopInterval = 0.3f;

	List<RectTransform> icons = new List<RectTransform>();
	List<int> result;

	float iconHeight;
	float stopTime;
	float offset;

	bool rolling;
	bool landing;
	bool lastReel;

	void Start () {
		SlotMachineMainController main = SlotMachineMainController.Instance();

		// One icon more than the rows, so that the rolling strip shows no gap.
		for (int j = 0; j <= main.TotalRow; j++)
		{
			GameObject g = Instantiate(main.ReelIconPrefab);
			g.transform.SetParent(transform);
			g.transform.localScale = new Vector3(1,1,1);
			g.name = "Icon " + (1+j);
			icons.Add(g.GetComponent<RectTransform>());
		}

		iconHeight = icons[0].rect.height;
		ArrangeIcon(0);
	}

	public void MarkLastReel()
	{
		lastReel = true;
	}

	public void Roll(int i)
	{
		result = null;
		landing = false;
		rolling = true;
	}

	/// <summary>
	/// icon holds the rows from the bottom up; reel i stops i intervals after the first.
	/// </summary>
	public void SetReelResult(List<int> icon, int i)
	{
		result = icon;
		stopTime = Time.time + i * StopInterval;
	}

	void Update () {
		if (!rolling)
			return;

		SlotMachineMainController main = SlotMachineMainController.Instance();

		if (!landing && result != null && Time.time >= stopTime)
		{
			// The result is put one icon above its rows and slides down into them.
			for (int j = 0; j < result.Count; j++)
			{
				icons[j].GetComponent<SlotMachineIconController>().AssignImage(result[j]);
			}
			landing = true;
			offset = iconHeight;
		}

		if (landing)
		{
			offset -= main.MinReelSpinSpeed * Time.deltaTime;
			if (offset > 0)
			{
				ArrangeIcon(offset);
				return;
			}

			ArrangeIcon(0);
			rolling = false;

			if (lastReel)
			{
				main.SpinDone();
			}
			return;
		}

		// An icon that leaves at the bottom comes back on top with a random icon.
		float len = icons.Count * iconHeight;
		for (int j = 0; j < icons.Count; j++)
		{
			icons[j].anchoredPosition -= new Vector2(0, main.MaxReelSpinSpeed * Time.deltaTime);
			if (icons[j].anchoredPosition.y < RowPosition(-1))
			{
				icons[j].anchoredPosition += new Vector2(0, len);
				icons[j].GetComponent<SlotMachineIconController>().AssignImage(Random.Range(0, main.MaxIcon));
			}
		}
	}

	// Row 0 is the bottom row.
	float RowPosition(int row)
	{
		return (row - (icons.Count - 2) * 0.5f) * iconHeight;
	}

	// Icon j sits on row j, raised by off; the spare icon sits below the rows.
	void ArrangeIcon(float off)
	{
		for (int j = 0; j < icons.Count; j++)
		{
			icons[j].anchoredPosition = new Vector2(0, RowPosition(j == icons.Count - 1 ? -1 : j) + off);
		}
	}
}
