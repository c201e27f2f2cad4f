/*
 * Finds a clip by name in Clips, first match or null; Instance is set in Awake.
 */
using UnityEngine;

public class AudioDatabase : MonoBehaviour {
	public static AudioDatabase Instance;

	public AudioClip[]	Clips;

	void Awake() {
		Instance = this;
	}

	public AudioClip GetAudioClip(string name) {
		foreach (AudioClip c in Clips) {
			if (c.name == name)
				return c;
		}
		return null;
	}
}
