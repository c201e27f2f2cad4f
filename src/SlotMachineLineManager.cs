/*
 * Holds the slot machine's pay lines as entries that can be edited in the Inspector.
 */
using UnityEngine;

public class SlotMachineLineManager : MonoBehaviour {
    public bool Show;
    public bool ShowRoundedSquare;
    public float RoundSquareWidth;
    public System.Collections.Generic.List<SlotMachineLine> SlotLine = new System.Collections.Generic.List<SlotMachineLine>(0);

    private void AddNew()
    {
        SlotLine.Add(new SlotMachineLine());

    }

    private void Remove(int index)
    {
        SlotLine.RemoveAt(index);

    }

    [System.Serializable]
    public class SlotMachineLine
    {
        public GameObject GameObjectNumber;
        public Color ColourLine;
        /// <summary>
        /// Comma-separated row index per column, for example "1,0,2", as GuidePayLineController
        /// parses it.
        /// </summary>
        public string PositionLine;
    }

}
