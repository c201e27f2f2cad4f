/*
 * Shows one guide page at a time, hiding Previous on the first page and Next on the last.
 */
using UnityEngine;

public class SlotMachineGuideController : MonoBehaviour {


	public GameObject[] Page;
	public GameObject ButtonNext;
	public GameObject ButtonPrevious;

	private int currentPage;

	public string language = "Chinese";


	void Start () {

	}

	public void Open(){
		currentPage = 0;
		NextPage(0);
	}

	public void ChangeLanguage(string s){
		language = s;
		NextPage(0);
	}

	/// <summary>
	/// Moves by the given offset from the current page; 0 redraws it. With a single page both
	/// checks pass and only Previous stays shown.
	/// </summary>
	public void NextPage(int i){

		print( currentPage );
		currentPage += i;

		ShowPage (currentPage);
		ButtonPrevious.SetActive(true);
		ButtonNext.SetActive(true);

		if(currentPage == 0){
			ButtonPrevious.SetActive (false);
			ButtonNext.SetActive(true);
		}
		
		if(currentPage == Page.Length-1){
			ButtonNext.SetActive (false);
			ButtonPrevious.SetActive(true);
		}

	}

	private void ShowPage(int p){
		
		HidePages ();
        Page [p].SetActive (true);
	}

	public void HidePages(){
		for (int i = 0; i < Page.Length; i++)
		{
			Page [i].SetActive (false);
		}
	}
}
