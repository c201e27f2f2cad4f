/*
 * Each Space press applies an impulse explosion from this object's position to every Rigidbody
 * found on colliders inside explodeRad. Colliders without a Rigidbody are skipped.
 */
using UnityEngine;

public class ExplosionAtPosition : MonoBehaviour 
{
	public float explodePower ;
	public float explodeRad ;
	Rigidbody rb ;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Space)) 
		{
			Collider[] colls = Physics.OverlapSphere(transform.position, explodeRad) ;
			foreach(Collider col in colls) 
			{
				Rigidbody rb2 = col.GetComponent<Rigidbody>() ;
				if(rb2 != null) 
				{
					rb2.AddExplosionForce(explodePower, transform.position,explodeRad, 0.0f, ForceMode.Impulse) ;
				}
			}
		}
	}
}
