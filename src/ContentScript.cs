/*
 * Per-item carousel behaviour. It keeps the layout ContentRotation passes through SetValues and
 * eases the item toward the point on the ellipse for lerpAngle. It also reacts to trigger
 * colliders by their name. Entering "FrontCollider" selects the item's gameID, arms loading and
 * whitens its sprites. "SpriteCollider" fades the sprites out on enter and back in on exit through
 * repeating invokes.
 */
using UnityEngine;
using System.Collections;

// Content holder script that hold all game to be spawn
public class ContentScript : MonoBehaviour 
{
	public int gameID ;
	float radiusX ;
	float radiusZ ;
	float transformSpeed = 5f;
	Vector3 center ;
	Camera cam ;

	float angleDeg ;
	int numSibling ;

	[HideInInspector]
	public float lerpAngle ;
	[HideInInspector]
	public float diff ;

	ContentRotation contentRotScript ;

	void Start () 
	{
		contentRotScript = FindObjectOfType<ContentRotation>() ;
	}

	// initialize value for game to be spawn
	public void SetValues(Vector3 centerPoint, float radX, float radZ, int siblingCount, float startAngle, float diffAngle, float speed) 
	{
		radiusX = radX;
		radiusZ = radZ ;
		center = centerPoint ;
		numSibling = siblingCount ;
		diff = diffAngle ;
		lerpAngle = startAngle ;
		angleDeg = 360f / numSibling ;
		transformSpeed = speed ;
	}

	// lerp all the content to rotate
	public void Lerping() 
	{
		Vector3 pos = center ;
		// Uses the same ellipse formula as SpawnGameHolder, with diff holding angleDif in degrees.
		pos.x = center.x + radiusX * Mathf.Sin((lerpAngle + diff) * Mathf.Deg2Rad);
		pos.z = center.z + radiusZ * Mathf.Cos((lerpAngle + diff) * Mathf.Deg2Rad);

		// Moves a fixed fraction of the remaining gap each frame, so the item slows near the
		// target. Speed 5 at 60 fps covers about 8% per frame.
		transform.position = Vector3.Lerp(transform.position, pos, transformSpeed*Time.deltaTime);

		// Resetting at ±360 to 0 leaves the target unchanged, since sine and cosine repeat every
		// full turn.
		if(lerpAngle >= 360 || lerpAngle <= -360) 
			lerpAngle = 0f ;

		float dist = Vector3.Distance(transform.position, pos) ;
		// Whichever item first gets within 0.2 units clears the shared flag, and that stops Update
		// driving every item.
		if( dist < 0.2f) 
		{
			contentRotScript.lerp = false;
		}
	}

	void OnTriggerEnter(Collider other) 
	{
		if(other.name == "FrontCollider") 
		{
			// SelectGame first stores the id, then Selected(true) sets load. A later tap on this
			// same item therefore makes SelectGame start loading.
			contentRotScript.gameSelect.SelectGame(gameID) ; // able to load game
			contentRotScript.gameSelect.Selected(true) ;
			for(int i = 0 ; i < transform.GetComponentsInChildren<SpriteRenderer>().Length; i++)
				transform.GetComponentsInChildren<SpriteRenderer>()[i].color = Color.white ;
		}
		if(other.name == "SpriteCollider") 
		{
			// Cancelling the opposite fade first keeps the two repeating calls from overwriting
			// each other.
			CancelInvoke("IncreaseAlpha") ;
			InvokeRepeating("ReduceAlpha", 0, 0.1f) ;
		}
	}

	void OnTriggerExit(Collider other) 
	{
		if(other.name == "FrontCollider") 
		{
			for(int i = 0 ; i < transform.GetComponentsInChildren<SpriteRenderer>().Length; i++) 
				transform.GetComponentsInChildren<SpriteRenderer>()[i].color = Color.grey ;
		}
		if(other.name == "SpriteCollider") 
		{
			CancelInvoke("ReduceAlpha") ;
			InvokeRepeating("IncreaseAlpha", 0 , 0.1f) ;
		}
	}
	/// <summary>
	/// Waits timer seconds, then cancels the named repeating invoke.
	/// </summary>
	IEnumerator StopInvoke(string functionName, float timer) 
	{
		yield return new WaitForSeconds(timer) ;
		CancelInvoke(functionName) ;
	}

	void ReduceAlpha() 
	{
		Color temp = transform.GetComponentInChildren<SpriteRenderer>().color ;
		// The first child sprite's colour is copied to all child sprites. Steps of 0.25 every 0.1
		// s take a full fade from 1 to 0 in four calls.
		temp.a -= 0.25f ;
		for(int i = 0 ; i < transform.GetComponentsInChildren<SpriteRenderer>().Length; i++) 
		{
			transform.GetComponentsInChildren<SpriteRenderer>()[i].color = temp ;
		}
		if(temp.a <= 0.0f) 
			CancelInvoke("ReduceAlpha") ;
	}

	void IncreaseAlpha() 
	{
		Color temp = transform.GetComponentInChildren<SpriteRenderer>().color ;
		temp.a += 0.25f ;
		for(int i = 0 ; i < transform.GetComponentsInChildren<SpriteRenderer>().Length; i++) 
		{
			transform.GetComponentsInChildren<SpriteRenderer>()[i].color = temp ;
		}
		if(temp.a >= 1.0f) 
			CancelInvoke("IncreaseAlpha") ;
	}
}
