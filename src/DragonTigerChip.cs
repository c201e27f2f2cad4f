/*
 * Records which bet area a chip is over, using 2D trigger contacts with objects tagged
 * "BetButton".
 */
using UnityEngine;

public class DragonTigerChip : MonoBehaviour
{

    public Sprite[] ChipSprite;
    /// <summary>
    /// -1 means the chip is over no bet area.
    /// </summary>
    public int BetArea = -1;

    public void ChangeSprite(int i)
    {
        GetComponent<SpriteRenderer>().sprite = ChipSprite[i];
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "BetButton")
        {
            BetArea = col.GetComponent<DragonTigerBetButton>().Bet;
        }
    }
    void OnTriggerExit2D(Collider2D col)
    {
        if (col.tag == "BetButton")
        {
            // Clears only when leaving the area recorded last, so when areas overlap, exiting an
            // older one keeps the newer.
            if (BetArea == col.GetComponent<DragonTigerBetButton>().Bet)
                BetArea = -1;
        }
    }
}
