/*
 * Puts the logo at local height 7.5 and holds it kinematic for timer seconds. It then hands the
 * logo to physics and plays the chain clip once at that moment.
 */
using UnityEngine;
using System.Collections;

public class LogoMotion : MonoBehaviour 
{
    Rigidbody rb ;
	public AudioSource Audio ;
	public AudioClip chainEffect ;
	public float timer = 0.5f ;

	// Use this for initialization
	void Start () 
    {
        transform.localPosition = new Vector3(transform.localPosition.x, 7.5f, transform.localPosition.z) ;
        rb = GetComponent<Rigidbody>() ;
        rb.isKinematic = true ;
        StartCoroutine(DisableKinematic( )) ;
	}

    IEnumerator DisableKinematic() 
    {
        yield return new WaitForSeconds(timer) ;
        rb.isKinematic = false ;
		Audio.PlayOneShot(chainEffect) ;
    }

}
