/*
 * Fades the sprites of any object passing through this trigger in two timed steps. On enter, all
 * its child sprites go to alpha 0.5 after 0.1 s and to 0 after a further 0.3 s. On exit the same
 * steps end at alpha 1.
 */
using UnityEngine;
using System.Collections;

public class SpriteCollider : MonoBehaviour 
{
	public int colliderId ;

	void OnTriggerEnter(Collider other) 
	{
		// Objects with no SpriteRenderer beneath them are ignored.
		if(other.transform.GetComponentInChildren<SpriteRenderer>() != null)
			StartCoroutine(ReduceAlpha(other.gameObject, other.transform.GetComponentInChildren<SpriteRenderer>().color)) ;
		Debug.Log("hihi") ;
	}

	IEnumerator ReduceAlpha(GameObject trigObj, Color col) 
	{
		// RGB is taken from the first child sprite's colour at trigger time, so every child sprite
		// ends up with that tint.
		Color temp = col ;
		yield return new WaitForSeconds(0.1f) ;
		temp.a = 0.5f ;
		for(int i = 0 ; i < trigObj.GetComponentsInChildren<SpriteRenderer>().Length; i++) 
		{
			trigObj.GetComponentsInChildren<SpriteRenderer>()[i].color = temp ;
		}
		yield return new WaitForSeconds(0.3f) ;
		temp.a = 0.0f ;
		for(int i = 0 ; i < trigObj.GetComponentsInChildren<SpriteRenderer>().Length; i++) 
		{
			trigObj.GetComponentsInChildren<SpriteRenderer>()[i].color = temp ;
		}
	}

	void OnTriggerExit(Collider other) 
	{
		Debug.Log("bye") ;
		if(other.transform.GetComponentInChildren<SpriteRenderer>() != null)
			StartCoroutine(IncreaseAlpha(other.gameObject, other.transform.GetComponentInChildren<SpriteRenderer>().color)) ;
	}

	IEnumerator IncreaseAlpha(GameObject trigObj, Color col) 
	{
		Color temp = col ;
		yield return new WaitForSeconds(0.1f) ;
		temp.a = 0.5f ;
		for(int i = 0 ; i < trigObj.GetComponentsInChildren<SpriteRenderer>().Length; i++) 
		{
			trigObj.GetComponentsInChildren<SpriteRenderer>()[i].color = temp ;
		}
		yield return new WaitForSeconds(0.3f) ;
		temp.a = 1f ;
		for(int i = 0 ; i < trigObj.GetComponentsInChildren<SpriteRenderer>().Length; i++) 
		{
			trigObj.GetComponentsInChildren<SpriteRenderer>()[i].color = temp ;
		}
	}
}
