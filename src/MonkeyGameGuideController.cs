/*
 * Pages through an array of guide pages with next and previous buttons, one page at a time. On
 * each page it hides either the "eng" or the "chi" child, depending on the chosen language.
 */
using UnityEngine;

public class MonkeyGameGuideController : MonoBehaviour
{
	public 	GameObject[]	Page;

	public 	GameObject		ButtonNext;
	public 	GameObject		ButtonPrevious;
	private int currentPage;

	public 	string			language	=	"Chinese";

	// Use this for initialization
	void Start ()
	{

	}

	public void Open()
	{
		currentPage = 0;
		ButtonNext.SetActive(Page.Length > 1);
		NextPage ( 0 );
	}

	public void ChangeLanguage(string s)
	{
		language = s;
		NextPage (0);
	}

	public void NextPage(int i)
	{
		// NextPage(0) just redraws the current page. The button rules then hide Previous on the
		// first page and Next on the last, and show them again on the second and second-to-last
		// pages.
		currentPage += i;
		
		ShowPage (currentPage);

		if(currentPage == 0)
		{
			ButtonPrevious.SetActive(false);
		}

		if(currentPage == Page.Length-1)
		{
			ButtonNext.SetActive(false);
		}

		if(currentPage == 1 && Page.Length > currentPage)
		{
			ButtonPrevious.SetActive(true);
		}
		
		if(currentPage == Page.Length-2 && Page.Length-1 > currentPage)
		{
			ButtonNext.SetActive(true);
		}
	}

	void ShowPage(int p)
	{
		HidePages ();
		Page [p].SetActive (true);
		// Turns every descendant back on, including a language child hidden on an earlier view,
		// before hiding the other language.
		RectTransform[] children = Page [p].GetComponentsInChildren<RectTransform> (true);
		foreach (RectTransform child in children) {
			child.gameObject.SetActive (true);	
		}

		if (language == "Chinese") {
			Page [p].transform.FindChild("eng").gameObject.SetActive(false);
		}else{
			Page [p].transform.FindChild("chi").gameObject.SetActive(false);
		}
	}

	public void HidePages()
	{
		for(int i = 0; i < Page.Length; i++)
		{
			Page[i].SetActive(false);
		}
	}
}
