/*
 * Lays the active children out on an ellipse in front of the main camera and turns them like a
 * carousel. Start picks radii from the aspect ratio, and SpawnGameHolder then places each item and
 * passes it its layout through ContentScript.SetValues. Swipes, TweenLeft and TweenRight shift
 * every item's lerpAngle by one slot and set lerp. Update then calls each item's Lerping until an
 * item clears the flag. A short tap raycasts and passes the hit item's gameID to
 * GameSelectionScript.SelectGame.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContentRotation : MonoBehaviour 
{
	public List<GameObject> contentHolder ;
	[HideInInspector]
	public GameSelectionScript gameSelect ;
	public float radiusX = 5.0f ;
	public float radiusZ = 5.0f ;
	public float lerpSpeed = 5f;
	public float holdTimer = 1f ;
	float angleRad ;
	float angleDeg ;
	float lerpAngle ;
	float dragTime = 0;
	[HideInInspector]
	public bool lerp ;
	bool hold ;
	bool canDrag = false ;
	Vector3 center ;
	Camera cam ;
	Vector2 firstPressPos;
	Vector2 secondPressPos;
	Vector2 currentSwipe;
	float dragDirection ;
	float diff ;

	void Start () 
	{
		gameSelect = FindObjectOfType<GameSelectionScript>() ;
		cam = Camera.main ;
		CheckScreenRatio() ;
		SpawnGameHolder() ;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Keeps every item facing world +Z by looking at a point one unit further along z.
		for(int i = 0 ; i < contentHolder.Count; i++) 
		{
			Vector3 lookAt = contentHolder[i].transform.position ;
			lookAt.z += 1;
			contentHolder[i].transform.LookAt(lookAt) ;
		}
		if(lerp) 
		{
			for(int i = 0; i < contentHolder.Count; i++)  
			{
				contentHolder[i].GetComponent<ContentScript>().Lerping() ;
			}
		}
	}

	void CheckScreenRatio() 
	{
		// An aspect of 1.6 (16:10) or wider gets a 6-unit X radius and narrower screens get 5.
		// Both use a Z radius of 2.
		if(Camera.main.aspect >= (16f / 10f)) 
		{
			radiusX = 6.0f ;
			radiusZ = 2.0f ;
		}
		else 
		{
			print ("3:2") ;
			radiusX = 5.0f ;
			radiusZ = 2.0f ;
		}
	}
	
	void SpawnGameHolder() 
	{
		// Puts the ring ten units ahead of the camera along this object's forward axis, and center
		// stays fixed from then on.
		transform.position = Camera.main.transform.position + transform.forward * 10f ;
		transform.LookAt(-Camera.main.transform.position) ;
		center = transform.position ;
		for(int i = 0 ; i < transform.childCount; i++) 		// only spawn active in scene game play objects
		{
			if(transform.GetChild(i).gameObject.activeSelf == true) 
				contentHolder.Add(transform.GetChild(i).gameObject) ;
		}
		// One slot's angle, 360 / count: five items give 72 degrees.
		angleDeg = ( 1.0f / contentHolder.Count) * 2.0f * Mathf.PI * Mathf.Rad2Deg ;
		// (2 / count) is integer division, so it is 0 for three or more items and angleDif is 180.
		// For 2 items it is 1, which gives 180 - 180 = 0.
		float angleDif = 180f - (2 / contentHolder.Count) * angleDeg ;
		for(int i = 0; i < contentHolder.Count; i++) 
		{
			// Item i sits at i/count of a full turn plus angleDif. For four items that is 0, 90,
			// 180 and 270 degrees before the offset, so item 0 lands at center.z - radiusZ.
			float stepPercentage = i * (1.0f / contentHolder.Count) ;
			angleRad = stepPercentage * Mathf.PI * 2 ;
			Vector3 pos = center ;
			pos.x = center.x + radiusX * Mathf.Sin(angleRad + (angleDif * Mathf.Deg2Rad)) ;
			pos.z = center.z + radiusZ * Mathf.Cos(angleRad + (angleDif * Mathf.Deg2Rad)) ;
			contentHolder[i].transform.position = pos ;
			contentHolder[i].GetComponent<ContentScript>().SetValues(center, radiusX, radiusZ,contentHolder.Count, (angleRad * Mathf.Rad2Deg), angleDif, lerpSpeed) ;
		}
	}

	public void OnMouseDown() 
	{
		Vector3 pressPos = Input.mousePosition ;
		pressPos.z = 1 ;
		firstPressPos = new Vector2(pressPos.x, pressPos.y) ;
	}
	
	public void OnMouseDrag() 
	{
		// Grows five times faster than real time, so with holdTimer 1 a press lasting more than
		// about 0.2 s no longer counts as a tap.
		dragTime += Time.deltaTime * 5;
	}
	
	public void OnMouseUp() 
	{
		// Swipes are ignored while a rotation is still easing.
		if(lerp == true) 
			return ;
		Vector3 pressPos = Input.mousePosition ;
		pressPos.z = 1 ;
		secondPressPos = new Vector2(pressPos.x, pressPos.y) ;
		currentSwipe = new Vector2(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y) ;
		currentSwipe.Normalize() ;
		dragDirection = currentSwipe.x ;
		// Only a mostly horizontal swipe (|x| over 0.8 after normalising) moves the targets by one
		// slot, either left or right.
		if(dragDirection < -0.8f) 
		{
			for(int i = 0 ; i < contentHolder.Count; i++) 
			{
				contentHolder[i].GetComponent<ContentScript>().lerpAngle += angleDeg ;
			}
		}
		if(dragDirection > 0.8f) 
		{
			for(int i = 0 ; i < contentHolder.Count; i++) 
			{
				contentHolder[i].GetComponent<ContentScript>().lerpAngle -= angleDeg ;
			}
		}
		// Easing starts for |x| over 0.5, so a swipe between 0.5 and 0.8 restarts Lerping without
		// changing any target angle.
		if(dragDirection > 0.5f || dragDirection < -0.5f) 
		{
			lerp = true;
		}
		dragTime = 0;
	}
	
	public void OnMouseUpAsButton() 
	{

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit ;
		if(Physics.Raycast(ray, out hit, 10f)) 
		{
			// A hit only selects within 10 units and only when dragTime is still under holdTimer.
			if(hit.collider.gameObject.GetComponent<ContentScript>().isActiveAndEnabled && dragTime < holdTimer)
			{
				gameSelect.SelectGame(hit.collider.gameObject.GetComponent<ContentScript>().gameID) ;
			}
		}
		dragTime = 0;
	}

	/// <summary>
	/// Same shift as a leftward swipe, +angleDeg for every item.
	/// </summary>
	public void TweenLeft() 
	{
		for(int i = 0 ; i < contentHolder.Count; i++) 
		{
			contentHolder[i].GetComponent<ContentScript>().lerpAngle += angleDeg ;
		}
		lerp = true;
	}

	public void TweenRight() 
	{
		for(int i = 0 ; i < contentHolder.Count; i++) 
		{
			contentHolder[i].GetComponent<ContentScript>().lerpAngle -= angleDeg ;
		}
		lerp = true;

	}
}
