/*
 * Holds the number label and indicator for each pay line, found at startup as children named 1 to
 * MaxLine, and shows or hides them by 1-based line number.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SlotMachineLineController : MonoBehaviour {
	
	public GameObject LineNumber;
	public GameObject LineIndicator;
	
	private GameObject previous;
	private List<GameObject> number = new List<GameObject>();
	private List<GameObject> indicator = new List<GameObject>();
	
	void Awake () {
		
		// A child must exist under each name from 1 to MaxLine; all start hidden.
		for (int i = 1; i <= SlotMachineMainController.Instance().MaxLine; i++)
		{
			GameObject o = LineNumber.transform.FindChild(""+i).gameObject;
			number.Add(o);
			o.SetActive(false);
			
			GameObject p = LineIndicator.transform.FindChild(""+i).gameObject;
			indicator.Add(p);
			p.SetActive(false);
		}
	}
	public void ShowLine(bool show, int i){
		// Callers pass 1-based line numbers.
		int index = i-1;

		number[index].SetActive(show);
		indicator[index].SetActive(show);
	}
	
	public void ShowOnlyLine(bool show, int i){
		int index = i-1;
		
		indicator[index].SetActive(show);
	}	
	public void ShowOnlyNumber(bool show, int i){
		int index = i-1;

		number[index].SetActive(show);
	}
}
