/*
 * A bet area on the table that shows its payout ratio and holds the chips placed on it as child
 * objects. PlaceChip spawns a chip at a given point, sets its sprite, parents it to the button and
 * tweens it to a random spot around the button's centre. Reset tags each child "Delete", slides it
 * down out of view, and DestroyChilds removes the tagged children a second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragonTigerBetButton : MonoBehaviour
{
    public GameObject ChipPrefab;
    public Text TextPayRate;
    public int MaxWidth;
    public int MaxHeight;
    public int Bet;
    public float PayRate;

    void Start()
    {
        // DragonTigerChip's trigger handlers match on this tag to find the bet area a chip is
        // over.
        tag = "BetButton";

        // For example, PayRate 1.5 shows "1 : 1.5".
        TextPayRate.text = "1 : " + PayRate;
    }

    public void PlaceChip(Vector2 v, int index)
    {
        GameObject chip = Instantiate(ChipPrefab, new Vector3(v.x, v.y, 0), Quaternion.identity);
        chip.GetComponent<DragonTigerChip>().ChangeSprite(index);
        chip.transform.SetParent(this.transform);

        // The integer Random.Range excludes its maximum, so rx runs from 0 to MaxWidth - 1.
        int rx = UnityEngine.Random.Range(0, MaxWidth);
        int ry = UnityEngine.Random.Range(0, MaxHeight);

        // Centres the random spread on the button, in its local space as the chip is its child, e.g.
        // MaxWidth 100 and rx 30 gives local x = -20.
        iTween.MoveTo(chip, iTween.Hash("x", -MaxWidth * 0.5f + rx,
                                             "y", -MaxHeight * 0.5f + ry,
                                             "z", 0, "islocal", true, "time", 0.25f, "easetype", "linear"));
    }

    public float GetPayRate()
    {
        return PayRate;
    }

    public void HidePayRate()
    {
        TextPayRate.gameObject.SetActive(false);
    }

    public void Reset()
    {
        if (this.transform.childCount > 0)
        {
            foreach (Transform child in this.transform)
            {
                // The tag limits DestroyChilds to children marked here, so chips placed during the
                // one-second wait are kept.
                child.gameObject.tag = "Delete";
                iTween.MoveTo(child.gameObject, iTween.Hash("y", child.localPosition.y - 999,
                                                            "islocal", true, "time", 0.5f, "easetype", "linear"));
            }
            StartCoroutine(DestroyChilds());
        }
    }
    IEnumerator DestroyChilds()
    {
        // Waits longer than the 0.5 s slide so that children are removed only after they leave
        // view.
        yield return new WaitForSeconds(1.0f);
        foreach (Transform child in this.transform)
        {
            if (child.gameObject.tag == "Delete")
                Destroy(child.gameObject);
        }
    }

}
