using UnityEngine;

/// <summary>
/// Holds the prefab for history entries.
/// </summary>
public class SicboHistoryController : MonoBehaviour {

    public GameObject PrefabHistory;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
