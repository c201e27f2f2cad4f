/*
 * Spins one reel's column of icons by moving them down each frame and wrapping any that fall below
 * the bottom back to the top. AssignResult stores the column and starts the spin; after
 * StopReelSpin, each later wrap paints the next result symbol, and once all are painted the reel
 * halts and snaps its icons to rows. The spin speed is read from the game controller's static
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class SlotMachineStoneReelController : MonoBehaviour 
{
    [HideInInspector]
    public GameObject[] ReelIconRef;

    enum RollPhase { StopRoll, StartRoll, MidRoll, StoppingRoll, EndRoll }

    int max = 0, min = 0;
    RollPhase currentPhase = RollPhase.StartRoll;
    int len = 0;
    bool spin = false;
    float previousValue = 0;
    GameObject g;
    /// <summary>
    /// Zero means the reel is at rest, and Update does nothing.
    /// </summary>
    float currentSpeed = 0;
    bool stoppingRoll = false;

    public GameObject IconHolder;
    bool touchUp = false;
    bool stopUpdate = false;

    [HideInInspector]
    public List<int> result;
    int index;

    /// <summary>
    /// Set by StopReelSpin; from then on, wrapped icons take result entries in order.
    /// </summary>
    bool showResult = false;
    int indexResult = 0;

    void Start()
    {
        ReelIconRef = new GameObject[IconHolder.transform.childCount];
        int i;
        for (i = 0; i < ReelIconRef.Length; i++)
        {
            ReelIconRef[i] = IconHolder.transform.GetChild(i).gameObject;
        }

        // Wrap bounds: with 5 icons 100 units tall, min is -300, max is 300 and len is 500, so an
        // icon that reaches -310 jumps to 190.
        min = (int)((-ReelIconRef.Length * 0.6f) * (int)ReelIconRef[0].GetComponent<RectTransform>().rect.height);
        
        max = min * -1;
        len = (ReelIconRef.Length) * ((int)ReelIconRef[0].GetComponent<RectTransform>().rect.height);


    }

    public void StopAnimation()
    {
        for (int i = 0; i < ReelIconRef.Length; i++)
        {
            ReelIconRef[i].GetComponent<SlotMachineIconController>().StopAnimation();
        }
    }
    
    public void StopReelSpin()
    {
        showResult = true;
        for (int i = 0; i < result.Count; i++)
        {
        }
    }

    /// <summary>
    /// Must come after Start, which fills ReelIconRef. Icon 0 is skipped, and entries go to icons
    /// 1..Count.
    /// </summary>
    public void AssignResult(int reelIndex, List<int> icons)
    {
        index = reelIndex;
        result = icons;

        for(int j = 0; j < result.Count; j++)
        {
            ReelIconRef[1 + j].GetComponent<SlotMachineIconController>().AssignImage(result[j]);
        }
        showResult = false;
        indexResult = 0;
        currentSpeed = SlotMachineStoneAgeController.instance.MaxReelSpinSpeed;
    }

    void Update()
    {      
        if (currentSpeed == 0)
            return;

        int i = 0;
        float d = Time.deltaTime;        
        
        for (i = 0; i < ReelIconRef.Length; i++)
        {           
            ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition += new Vector2(0, currentSpeed * d);
            if (ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition.y > max)
            {
                ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, len);
            }
            else if(ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition.y < min)
            {
                ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition += new Vector2(0, len);
                if (showResult)
                {
                    if (indexResult < result.Count)
                    {
                        ReelIconRef[i].GetComponent<SlotMachineIconController>().AssignImage(result[indexResult]);
                        indexResult++;
                        
                    }
                    else
                    {
                        // Once every result entry is placed, the next wrap stops the reel; with 3
                        // rows that is the fourth wrap after the stop.
                        currentSpeed = 0;
                        ArrangeIcon(true);
                    }
                        
                }
                else
                {
                    // Before the stop, wrapped icons are given image -1.
                    ReelIconRef[i].GetComponent<SlotMachineIconController>().AssignImage(-1);
                }
                    
            }
        }
    }

    /// <summary>
    /// Sorts icons by height, then places them one row apart from -2 rows upward: the lowest at
    /// −2h, the next at −h, the next at 0. The punch gives a short bounce as the reel lands.
    /// </summary>
    void ArrangeIcon (bool punch)
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        ReelIconRef = ReelIconRef.OrderBy(icon => icon.GetComponent<RectTransform>().anchoredPosition.y).ToArray();
        
        int i;
        for (i = ReelIconRef.Length - 1; i >= 0; i--)
        {
            ReelIconRef[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (-2 + i) * (int)ReelIconRef[0].GetComponent<RectTransform>().rect.height);
        }
	 
        if (punch)
        {
            iTween.PunchPosition(IconHolder, iTween.Hash("y", -0.5f, "time", 0.3f, "easetype", "linear"));
        }
    }
}
