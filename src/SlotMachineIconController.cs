/*
 * Draws one reel icon from a sprite sheet and, on a win, plays a frame animation by sliding the
 * uvRect of MainSprite and the optional background.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SlotMachineIconController : MonoBehaviour {

	public int TotalIcon = 12;

	public RawImage BackgroundASP;
	public RawImage MainSprite;
	public float FPS;
	public int TotalFrame;
	
	//===========  PRIVATE VARIABLES  ===========

	private RawImage icon;
	private bool animating;
	
	//===========  CORE FUNCTION  ===========

	void Start () {
		icon = GetComponent<RawImage>();
		if(MainSprite == null){
			print(name+" MainSprite is not assigned!");
		}

		//hide background animation
		if(BackgroundASP!=null)BackgroundASP.enabled = false;
	}

	//===========  FUNCTION  ===========

	public void AssignImage(int i){
		// Picks a cell of a 4 by 4 sheet: i = 6 gives x 0.5, y 0.25.
		icon.uvRect = new Rect ((0.25f) * (i % 4), (0.25f)* (i/4), 0.25f, 0.25f);      
	}
	public void PlayAnimation(){
		StopCoroutine("Animate");
		// Clearing animating lets the restarted Animate enter its loop.
		animating = false;

		//show background animation
		if(BackgroundASP!=null)BackgroundASP.enabled = true;

		StartCoroutine("Animate");
	}
	public void StopAnimation(){		
		StopCoroutine("Animate");

		//hide background animation
		if(BackgroundASP!=null)BackgroundASP.enabled = false;

		// Returns to the first frame while keeping the icon's row.
		MainSprite.uvRect = new Rect (0, MainSprite.uvRect.y, MainSprite.uvRect.width, MainSprite.uvRect.height);  
	}

	private IEnumerator Animate(){
		int index = 0;

		if(!animating){
			animating = true;
			
			// Each frame is 1/TotalFrame wide and each row 1/(TotalIcon+1) tall; with TotalFrame 8
			// and FPS 12 the x offset steps by 0.125 about every 0.083 s and wraps after 8 frames.
			MainSprite.uvRect = new Rect(0, MainSprite.uvRect.y, 1.0f/TotalFrame, 1.0f/(TotalIcon+1));
			while(animating){
				if(index >= TotalFrame){
					index = 0;
				}
			
				if(BackgroundASP != null){
					BackgroundASP.uvRect = new Rect ((float)index/(float)TotalFrame, BackgroundASP.uvRect.y , BackgroundASP.uvRect.width, BackgroundASP.uvRect.height);
				}
				
				MainSprite.uvRect = new Rect ((float)index/(float)TotalFrame, MainSprite.uvRect.y , MainSprite.uvRect.width, MainSprite.uvRect.height);

				yield return new WaitForSeconds (1/FPS);	
				index++;
			}
		}
	}
}
