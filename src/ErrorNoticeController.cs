/*
 * Shows a short error message by widening a mask over the text to the text's preferred width,
 * holding it for four seconds, then shrinking the mask back to zero. One instance survives scene
 * loads. DisplayError restarts the cycle from zero width and cancels any running tween or pending
 * removal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ErrorNoticeController : MonoBehaviour
{
	public static ErrorNoticeController Instance;
	public RectTransform Mask;
	public Text ErrorText;
	
	void Start()
	{
		// If another object already has this tag, this copy removes itself and the first one
		// stays.
		if (GameObject.FindGameObjectsWithTag(tag).Length > 1)
		{
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			Instance = this;
		}
	}

	public void DisplayError(string message)
	{
		iTween.Stop(gameObject);
		Mask.sizeDelta = new Vector2(0, Mask.sizeDelta.y);
		
		StopCoroutine("RemoveError");
		ErrorText.text = message;
		iTween.ValueTo(gameObject, iTween.Hash("from", Mask.sizeDelta.x, "to", ErrorText.preferredWidth + 5, "onupdate", "UpdateMaskWidth", "time", 0.25f, "easetype", "linear", "oncomplete", "Done"));
	}

	void UpdateMaskWidth(float v)
	{
		Mask.sizeDelta = new Vector2(v, Mask.sizeDelta.y);
	}

	void Done()
	{
		StartCoroutine("RemoveError");
	}

	IEnumerator RemoveError()
	{
		yield return new WaitForSeconds(4f);
		iTween.ValueTo(gameObject, iTween.Hash("from", Mask.sizeDelta.x, "to", 0, "onupdate", "UpdateMaskWidth", "time", 0.25f, "easetype", "linear"));
	}
}
