/*
 * Lets the player drag a new chip from a chip selector toggle onto the table to bet. Starting a
 * drag turns the toggle on and spawns an enlarged chip, dragging keeps it offset from the pointer,
 * and releasing it over a bet area calls DragonTigerMain.PlaceBet with that area's Bet value; the
 * dragged chip is destroyed in every case.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragonTigerDragChip : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    public GameObject ChipPrefab;
    public int ChipIndex;

    private GameObject chip;

    // Use this for initialization
    void Start()
    {

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!GetComponent<UnityEngine.UI.Toggle>().isOn)
        {
            GetComponent<UnityEngine.UI.Toggle>().isOn = true;
        }
        chip = Instantiate(ChipPrefab);
        chip.GetComponent<DragonTigerChip>().ChangeSprite(ChipIndex);
        chip.GetComponent<DragonTigerChip>().BetArea = -1;
        chip.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
        chip.name = "chip";
        print("start drag");
    }
    public void OnDrag(PointerEventData eventData)
    {
        // Converts the pointer's screen position to world space.
        Vector3 chipPosition = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0));
        // Offsets the chip by half a unit in x and y, keeping its own z.
        chip.transform.position = new Vector3(chipPosition.x + 0.5f, chipPosition.y + 0.5f, chip.transform.position.z);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        print("end drag");
        // BetArea is set by the chip's trigger contacts while it is dragged.
        if (chip.GetComponent<DragonTigerChip>().BetArea != -1)
        {
            DragonTigerMain.Instance().PlaceBet(chip.GetComponent<DragonTigerChip>().BetArea);
        }
        Destroy(chip);
        chip = null;
    }
}
