/*
 * Steps through guide pages, showing one at a time in the chosen language and hiding the next and
 * previous buttons at the ends. NextPage adds an offset to the current page, and Open and
 * ChangeLanguage pass 0 to redraw it. ShowPage hides all pages, activates every descendant of the
 * chosen page, then hides its "eng" or "chi" child.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragonTigerGameGuideController : MonoBehaviour
{
    public GameObject[] Page;
    public GameObject ButtonNext;
    public GameObject ButtonPrevious;

    public string language = "Chinese";

    int currentPage;

    // Use this for initialization
    void Start()
    {

    }

    public void Open()
    {
        currentPage = 0;
        ButtonNext.SetActive(Page.Length > 1);
        NextPage(0);
    }
    public void ChangeLanguage(string s)
    {
        language = s;
        NextPage(0);
    }

    public void NextPage(int i)
    {
        currentPage += i;
        ShowPage(currentPage);
        // With 3 pages, moving from page 0 to page 1 shows Previous, and since 1 equals Length - 2
        // it also shows Next.
        if (currentPage == 0)
            ButtonPrevious.SetActive(false);
        if (currentPage == Page.Length - 1)
            ButtonNext.SetActive(false);
        if (currentPage == 1 && Page.Length > currentPage)
            ButtonPrevious.SetActive(true);
        if (currentPage == Page.Length - 2 && Page.Length - 1 > currentPage)
            ButtonNext.SetActive(true);
    }

    void ShowPage(int p)
    {
        HidePages();
        Page[p].SetActive(true);
        // Passing true includes inactive children, so the language child hidden on a previous
        // visit is turned back on.
        RectTransform[] trans = Page[p].GetComponentsInChildren<RectTransform>(true);
        foreach (RectTransform tf in trans)
        {
            tf.gameObject.SetActive(true);
        }
        if (language == "Chinese")
            Page[p].transform.FindChild("eng").gameObject.SetActive(false);
        else
            Page[p].transform.FindChild("chi").gameObject.SetActive(false);
    }

    public void HidePages()
    {
        for (int i = 0; i < Page.Length; i++)
        {
            Page[i].SetActive(false);
        }
    }
}
