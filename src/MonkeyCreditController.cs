using UnityEngine;


public class MonkeyCreditController : MonoBehaviour
{
	private static MonkeyCreditController instance;

	public MonkeyCreditController(){
	}
	
	public static MonkeyCreditController Instance() {
		return instance;
	}
	
	void Awake()
	{
		// The most recently awakened copy becomes instance; Instance() returns null before any
		// Awake.
		instance = this;
	}
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
