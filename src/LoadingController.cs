/*
 * Loading overlay that persists across scenes. Every frame it shows the download manager's
 * progress fraction as a percentage and as a mask width scaled to a reference rect. ShowLoading
 * spins a symbol in a looping tween until HideLoading stops it and hides the holder.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class LoadingController : MonoBehaviour
{
	private static LoadingController instance;
	public GameObject Holder;
	
	public GameObject Symbol;

	public Text 	TextLoading;
	public RectTransform Mask;
	public RectTransform Ref;

	public LoadingController() {}

	public static LoadingController Instance() {
		return instance;
	}

	void Awake()
	{
		if (GameObject.FindGameObjectsWithTag(tag).Length > 1)
		{
			Destroy(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			instance = this;
			Holder.SetActive(false);
		}
	}

	void Update()
	{
		UpdateLoading(DownloadManager.Instance.DownloadProgress);
	}

	public void ShowLoading()
	{
		Holder.SetActive(true);

		// Tweens the z angle from its current value down by 360 over 2.5 s and loops, so
		// RotateSymbol turns the symbol clockwise without stopping.
		iTween.ValueTo(gameObject, iTween.Hash("from", Symbol.GetComponent<RectTransform>().rotation.eulerAngles.z, "to", Symbol.GetComponent<RectTransform>().rotation.eulerAngles.z - 360, "time", 2.5f, "easetype", "linear", "looptype", "loop", "onupdate", "RotateSymbol"));
	}

	public void HideLoading()
	{
		iTween.Stop(gameObject);
		Holder.SetActive(false);
	}

	void RotateSymbol(float v)
	{
		Symbol.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0,0,v));
	}

	void UpdateLoading(float v)
	{
		// v is a 0..1 fraction. For example, 0.456 gives "Loading..45%" because the cast
		// truncates, and a mask width of 45.6% of Ref.
		TextLoading.text = "Loading.." + (int)(v*100) + "%";
		Mask.sizeDelta = new Vector2(Ref.rect.width * v, Ref.rect.height);
	}
}
