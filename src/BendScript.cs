using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The squeeze view in BaccaratMain.BendCardGroup: the held card lies face down until the player
/// opens it, then ShowCards goes on.
/// </summary>
public class BendScript : MonoBehaviour
{
	public	GameObject	CardBack;
	public	RawImage	CardFace;

	public void Reset()
	{
		CardBack.SetActive(true);
		CardFace.gameObject.SetActive(false);
	}

	/// <summary>
	/// rank from 0 (ace) to 12 picks the column of the 13 by 4 sheet, suit the row.
	/// </summary>
	public void SetCard(int rank, int suit)
	{
		CardFace.uvRect = new Rect(rank * BaccaratMain.SuitWidth, suit * BaccaratMain.SuitHeight, BaccaratMain.SuitWidth, BaccaratMain.SuitHeight);
	}

	/// <summary>
	/// The view's button: shows the card for a moment, then closes the view.
	/// </summary>
	public void OpenCard()
	{
		CardBack.SetActive(false);
		CardFace.gameObject.SetActive(true);
		StartCoroutine(CloseView());
	}

	IEnumerator CloseView()
	{
		yield return new WaitForSeconds(1.0f);
		BaccaratMain.Instance().BendCardGroup.SetActive(false);
		BaccaratMain.Instance().Halt = false;
	}
}
