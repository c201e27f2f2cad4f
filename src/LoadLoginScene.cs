/*
 * Keeps the screen awake, shows a loading indicator, waits for the login scene bundle to download,
 * starts loading the "Login" scene, then disposes the download; Android's back key quits.
 */
using System.Collections;
using UnityEngine;

public class LoadLoginScene : MonoBehaviour
{
	void Start ()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		StartCoroutine (LoadLoginScreen());
	}
	
	void Update()
	{
		if( Application.platform == RuntimePlatform.Android )
		{
			// On Android the back button arrives as Escape.
			if ( Input.GetKeyDown( KeyCode.Escape ) )
			{
				Application.Quit();
			}
		}
	}

	IEnumerator LoadLoginScreen()
	{
		LoadingController.Instance ().ShowLoading ();
		yield return StartCoroutine (DownloadManager.Instance.WaitDownload ("LoginScene.assetBundle"));
		
		var sceneBundle = DownloadManager.Instance.GetWWW("LoginScene.assetBundle").assetBundle;
		Application.LoadLevelAsync ("Login");

		// Disposal waits one frame after the async load starts.
		yield return null;

		DownloadManager.Instance.DisposeWWW ("LoginScene.assetBundle");
	}
}
