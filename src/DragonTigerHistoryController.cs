/*
 * Keeps a 7 by 2 grid of recent round results and shows them as icons on a panel that slides in
 * and out. Start builds the grid of result codes and a matching grid of Image slots.
 * AssignResultHistory parses a "|"-separated digit string into the grid, newest first, then
 * RefreshHistoryPanel maps each code to a sprite. ShowHistory toggles the open state and tweens
 * the panel's x position through MovingPanel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DragonTigerHistoryController : MonoBehaviour
{
    public GameObject HistorySheet;
    public RectTransform HistoryImage;
    public RectTransform Reference;
    public GameObject SlotPrefab;
    public Sprite[] ResultIcon;

    bool open;

    List<List<int>> result;
    List<List<Image>> icon;

    // Use this for initialization
    void Start()
    {
        open = false;
        result = new List<List<int>>();
        icon = new List<List<Image>>();
        InitHistorySlot();
    }

    /// <summary>
    /// Closes the panel only when it is open, and reports whether it did.
    /// </summary>
    public bool CloseHistoryPanel()
    {
        if (open)
        {
            ShowHistory();
            return true;
        }
        return false;
    }

    public void AssignResultHistory(string history)
    {
		print(history + "    " + history.Length);

        // A null string throws at history.Length before the null check is reached.
        if (history.Length > 0 && history != null)
        {
            // Separators are dropped and the newest 14 digits are kept, filling the 7 by 2 grid.
            string digits = history.Replace("|", string.Empty);
            if(digits.Length > 14)
            {
                digits = digits.Substring(digits.Length - 14);
            }

            for (int i = 0; i < digits.Length; i++)
            {
                // Fills row-major from the last digit: with 2 per row, i = 0 sets [0][0] to the
                // newest digit, i = 1 sets [0][1], and i = 2 sets [1][0]. Cells beyond a short
                // string keep earlier values, and a non-digit character makes int.Parse throw.
                result[i / result[0].Count][i % result[0].Count] = int.Parse(digits.Substring(digits.Length - 1 - i, 1));
            }

        }
        RefreshHistoryPanel();
    }

    public void ShowHistory()
    {
        float from = this.GetComponent<RectTransform>().anchoredPosition.x;
        float to;
        // Opening slides the panel left by the image's width, and closing returns it to x 0.
        if (open)
            to = 0;
        else
            to = -HistoryImage.rect.width;
        open = !open;
        HistorySheet.SetActive(open);


        iTween.ValueTo(this.gameObject, iTween.Hash("from", from, "to", to,
                                                    "time", 0.5f, "easetype", "linear", "onupdate", "MovingPanel"));
    }

    void RefreshHistoryPanel()
    {
        for (int i = 0; i < result.Count; i++)
        {
            for (int j = 0; j < result[i].Count; j++)
            {
                // Codes 1 to 3 use ResultIcon[0] to [2]; for example, code 2 shows ResultIcon[1],
                // and code 0 shows ResultIcon[3].
                if (result[i][j] != 0)
                    icon[i][j].sprite = ResultIcon[result[i][j] - 1];
                else
                    icon[i][j].sprite = ResultIcon[3];
            }
        }
    }

    void MovingPanel(float v)
    {
        // Receives each tweened value from ShowHistory's ValueTo and changes only x.
        this.GetComponent<RectTransform>().anchoredPosition = new Vector2(v, this.GetComponent<RectTransform>().anchoredPosition.y);
    }

    void InitHistorySlot()
    {
		int CountInRow = 2;
		// Builds 7 rows of 2 slots, each result starting at code 0.
		for(int i = 0,total = 7;i < total ; i++){
			List<int> resultInRow = new List<int>();
			List<Image> iconInRow = new List<Image>();
            for (int j = 0; j < CountInRow; j++)
            {
                GameObject Slot = Instantiate(SlotPrefab);
                Slot.transform.SetParent(HistorySheet.transform);
                Slot.transform.localScale = new Vector3(1, 1, 1);
                Slot.name = "icon" + i + " - " + j;
                iconInRow.Add(Slot.GetComponent<Image>());
                resultInRow.Add(0);
            }
            result.Add(resultInRow);
            icon.Add(iconInRow);
		}
       
    }
}
