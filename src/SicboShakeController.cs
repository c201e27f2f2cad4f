/*
 * At start, pushes every die upward at 1, 2 and 3.5 s, then at 7 s Cheat sets each die's local
 * rotation to identity.
 */
using UnityEngine;

public class SicboShakeController : MonoBehaviour {

    public int ShakeForce;
    public Rigidbody[] Dice;

	void Start () {
        RepeatShake();
	}

    private void RepeatShake()
    {
        Invoke("Shake", 1);
        Invoke("Shake", 2);
        Invoke("Shake", 3.5f);
        Invoke("Cheat", 7);
    }

    public void Shake(){
        foreach(Rigidbody d in Dice){
            // The force ranges from ShakeForce up to, but not including, twice that value.
            d.AddForce(new Vector3(0,Random.Range(ShakeForce, ShakeForce * 2),0));
        }
    }

    public void Cheat(){
        foreach(Rigidbody r in Dice){
            r.transform.localRotation = Quaternion.identity;
        }
    }
}
