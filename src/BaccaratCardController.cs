using UnityEngine;

/// <summary>
/// One side of the table, Player or Banker.
/// </summary>
public class BaccaratCardController : MonoBehaviour
{
	public void RemoveAllCard()
	{
		foreach (Transform child in transform)
		{
			Destroy(child.gameObject);
		}
	}
}
