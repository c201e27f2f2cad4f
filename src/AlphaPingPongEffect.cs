/*
 * Pulses the attached UI Image's alpha between minAlpha and maxAlpha. Each leg lerps from the
 * alpha captured at the last turn, with tweenTimer as the fraction, so it lasts about one second.
 * Reaching a bound flips tweenToMin and resets the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaPingPongEffect : MonoBehaviour 
{
	public float minAlpha = 0.2f;
	public float maxAlpha = 0.6f;
	/// <summary>
	/// Starts false, so the first leg rises from the Image's starting alpha toward maxAlpha.
	/// </summary>
	bool tweenToMin = false;
	float tweenTimer = 0f;
	float alpha;
	Image img;

	// Use this for initialization
	void Start () 
	{
		img = GetComponent<Image>();
		alpha = img.color.a ;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(tweenToMin) 
		{
			tweenTimer += Time.deltaTime;
			Color tweenColor = new Color(img.color.r, img.color.g, img.color.b, Mathf.Lerp(alpha,minAlpha, tweenTimer));
			img.color = tweenColor ;
			if(img.color.a <= minAlpha) 
			{
				tweenToMin = false ;
				alpha = img.color.a;
				tweenTimer = 0f;
			}
		}

		// A plain if rather than else, so the frame that reaches minAlpha also begins the rising
		// leg.
		if(!tweenToMin) 
		{
			tweenTimer += Time.deltaTime;
			Color tweenColor = new Color(img.color.r, img.color.g, img.color.b, Mathf.Lerp(alpha,maxAlpha, tweenTimer));
			img.color = tweenColor ;
			if(img.color.a >= maxAlpha) 
			{
				tweenToMin = true ;
				alpha = img.color.a;
				tweenTimer = 0f;
			}
		}
	}
}
