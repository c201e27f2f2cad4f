/*
 * Builds a vertical column of Total bamboo segments, one unit apart, under this object and hides
 * the lowest two. It places the brick, debris and coconut beside the segment at BrickPosition.
 * BrickHit swaps the brick for a burst of debris particles, TrollCloud shows the coconut, and
 * Reset restores the starting state.
 */
using UnityEngine;

public class MonkeyBambooGenerator : MonoBehaviour
{
	public GameObject BambooPrefab;
	public GameObject Brick;
	public GameObject Debris;
	public GameObject Coconut;

	public Sprite[] CloudSprites;

	public int Total;
	public int BrickPosition;

	public int MinParticle;
	public int MaxParticle;

	void Start ()
	{
		for (int i = 0; i < Total; i++) {
			GameObject b = Instantiate (BambooPrefab);
			b.transform.SetParent (gameObject.transform);
			b.transform.localPosition = new Vector3 (0, i, 20);

			if (BrickPosition == i) {
				// The brick sits one unit right of its segment and 10 nearer in z. The debris
				// shares the brick's spot, and the coconut sits 10 further back in z.
				Brick.transform.localPosition = b.transform.localPosition + new Vector3 (1, 0, -10);
				Debris.transform.localPosition = Brick.transform.localPosition;
				Coconut.transform.localPosition = Debris.transform.localPosition + new Vector3 (0, 0, 10);
			}

			if(i < 2){
				b.SetActive(false);
			}

		}
	}

	public void TrollCloud()
	{
		Coconut.SetActive (true);
	}

	public void BrickHit()
	{
		Debris.SetActive (true);
		Debris.GetComponent<ParticleSystem> ().Emit (Random.Range (MinParticle, MaxParticle));
		Brick.SetActive (false);
	}

	public void Reset()
	{
		Coconut.SetActive (false);
		Debris.SetActive (false);
		Brick.SetActive (true);
	}

	void OnEnable()
	{
		Brick.SetActive (true);
		foreach (Transform child in Brick.transform) {
						// Each time the object is enabled, every child of the brick gets a random
						// cloud sprite.
						child.GetComponent<SpriteRenderer> ().sprite = CloudSprites [Random.Range (0, CloudSprites.Length)];
				}
	}
}
