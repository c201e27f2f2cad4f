using UnityEngine;

/// <summary>
/// A card of the table, made from BaccaratMain.CardPrefab: face down until RevealCard turns it
/// up; its face is one cell of the 13 by 4 suit sheet.
/// </summary>
public class BaccaratCard : MonoBehaviour
{
	public	Texture		DeckCover;
	public	Texture		SuitTexture;

	void Awake()
	{
		transform.Find("Back").GetComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
		transform.Find("Back").GetComponent<MeshRenderer>().material.mainTexture = DeckCover;
		transform.Find("Front").GetComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
		transform.Find("Front").GetComponent<MeshRenderer>().material.mainTexture = SuitTexture;
		transform.Find("Front").GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(BaccaratMain.SuitWidth, BaccaratMain.SuitHeight);
	}

	/// <summary>
	/// Face down again; BaccaratMain places the card before calling this.
	/// </summary>
	public void Reset()
	{
		transform.rotation = Quaternion.Euler(Vector3.zero);
	}

	/// <summary>
	/// suit 0 to 3 picks the row, number 1 to 13 the column, e.g. number 5 gives offset 4 * SuitWidth.
	/// </summary>
	public void SetCardNumber(int suit, int number)
	{
		transform.Find("Front").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(BaccaratMain.SuitWidth * (number - 1), BaccaratMain.SuitHeight * suit));
	}

	/// <summary>
	/// Also the oncomplete of the tween that deals the card.
	/// </summary>
	public void RevealCard()
	{
		iTween.RotateTo(gameObject, iTween.Hash("y", 180, "time", 0.2f, "easetype", "linear"));
		BaccaratMain.Instance().PlayFlipClip();
	}
}
