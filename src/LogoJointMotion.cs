/*
 * Spawns maxChain copies of chainPrefab in a column below fixedPivot's local height, 0.3 units
 * apart, and parents each to fixedPivot while keeping its world position.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogoJointMotion : MonoBehaviour 
{
	public GameObject fixedPivot ;
	public GameObject chainPrefab ;
	public Rigidbody logoFixedJoint ;
	List<GameObject> chains = new List<GameObject>() ;
	public int maxChain = 5 ;

	// Use this for initialization
	void Start () 
	{
		for(int i = 0; i < maxChain; i++) 
		{
			chains.Add(Instantiate(chainPrefab, new Vector3(0.0f, fixedPivot.transform.localPosition.y + (i * -0.3f), 0.0f), Quaternion.identity));
			chains[i].transform.SetParent(fixedPivot.transform);
		}
	}
}
