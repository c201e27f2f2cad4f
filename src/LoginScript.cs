/*
 * Runs the login screen. It restores remembered credentials and makes sure a persistent BGM object
 * plays. It posts username, password and version to the login endpoint, and on success loads
 * GameContent, downloading its bundle first if needed. MainController.AssignPlayerData interprets
 * the reply: empty means success, and "update" with a download link shows the update button. Any
 * other text is shown as an error. Remembered credentials are kept in PlayerPrefs under
 * PlayerPrefRememberMe as "username#password".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoginScript : MonoBehaviour 
{
	public string EditorTestVersion ;
	public GameObject EventSystem ;
	public InputField InputUsername ;
	public InputField InputPassword ;
	int retry ;
	public int MaxRetry = 3 ;
	public Toggle ToggleRemember ;
	public string PlayerPrefRememberMe ;
	public Text LabelVersion ;
	public string Version ;
	public GameObject UpdateButton ;
	public GameObject BGM ;
	public GameObject ExitButton ;
	public GameObject ClearCacheButton ;

	// Use this for initialization
	void Start () 
	{
		// Prevents from going into sleep mode
		Screen.sleepTimeout = SleepTimeout.NeverSleep ;
		LoadingController.Instance().HideLoading() ;
		UpdateButton.SetActive(false) ;
		retry = 0;
		print(true) ;
		// Version 1.2 shows as "v1.2d".
		LabelVersion.text = "v" + Application.version + "d";
		StartCoroutine(Init()) ;
		CheckCurrentDevice() ;	
	}

	// Update is called once per frame
	void Update () 
	{
		// Escape, the Android back button, quits on Android and Windows players.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsPlayer) 
		{
			if(Input.GetKeyDown(KeyCode.Escape)) 
				QuitGame() ;
		}
	}
	public void QuitGame() 
	{
		Application.Quit();
	}

	public void UpdateGame() 
	{
		Application.OpenURL(MainController.Instance().DownloadLink) ;
	}

	IEnumerator Init() 
	{
		if(PlayerPrefs.HasKey(PlayerPrefRememberMe)) 
		{
			ToggleRemember.isOn = true ;
			// The count of 2 splits at the first '#' only, so "ann#pa#ss" gives "ann" and "pa#ss".
			string[] saved = PlayerPrefs.GetString(PlayerPrefRememberMe).Split(new char[1]{'#'}, 2) ; 
			InputUsername.text = saved[0] ;
			InputPassword.text = saved[1] ;
		}
		// After 1.5 s an existing BGM left by an earlier scene is re-enabled; a new one is made
		// only when none exists.
		yield return new WaitForSeconds(1.5f) ;
		if(GameObject.Find("BGM"))
			GameObject.Find("BGM").GetComponent<AudioSource>().enabled = true ;
		else 
		{
			GameObject bgm = Instantiate(BGM) ;
			bgm.name = "BGM" ;
			bgm.GetComponent<AudioSource>().enabled = true ;
			print ("Create BGM") ;
		}
		// Applies to whichever BGM was found or created, so the music survives later scene loads.
		DontDestroyOnLoad(GameObject.Find("BGM")) ;
	}

	public void ClearCache() 
	{
		Caching.CleanCache() ;
		ErrorNoticeController.Instance.DisplayError("Cache have been cleared") ;
	}

	public void Login() 
	{
		string username = InputUsername.text ;
		string password = InputPassword.text ;
		// "clearcache" with an empty password clears the cache instead of logging in. With a
		// password it goes through as a normal login.
		if(username == "clearcache") 
		{
			if(password.Length == 0) 
			{
				ClearCache() ;
				InputUsername.text = string.Empty ;
				return ;
			}
		}
		// Nothing happens unless both fields are non-empty.
		if(username.Length > 0 && password.Length > 0)
			StartCoroutine(LogInToServer(username, password)) ;
	}

	public void RememberUserPass() 
	{
		// Turning the toggle off forgets the saved pair. Turning it on saves only when both fields
		// hold text.
		if(ToggleRemember.isOn == false) 
		{
			PlayerPrefs.DeleteKey(PlayerPrefRememberMe) ;
		}
		else 
		{
			if(InputUsername.text.Length > 0 && InputPassword.text.Length > 0) 
			{
				string userpass = InputUsername.text + "#" + InputPassword.text ;
				PlayerPrefs.SetString(PlayerPrefRememberMe, userpass) ;
			}
		}
	}

	public void CheckRememberMe() 
	{
		if(ToggleRemember.isOn == true) 
		{
			if(PlayerPrefs.HasKey(PlayerPrefRememberMe)) 
			{
				string[] saved = PlayerPrefs.GetString(PlayerPrefRememberMe).Split(new char[1]{'#'}, 2) ;
				// Editing either field away from the saved pair turns the toggle off and deletes
				// the saved value.
				if(saved[0] != InputUsername.text || saved[1] != InputPassword.text) 
				{
					ToggleRemember.isOn = false ;
					PlayerPrefs.DeleteKey(PlayerPrefRememberMe) ;
				}
			}
		}
	}

	IEnumerator LogInToServer(string username, string password) 
	{
		LoadingController.Instance().ShowLoading() ;
		EventSystem.SetActive(false) ;
		WWWForm form = new WWWForm() ;
		form.AddField("op", "login") ;
		form.AddField("username", username) ;
		form.AddField("password", password) ;

		// In the macOS editor, EditorTestVersion is sent in place of the build version.
		form.AddField("version", (Application.platform == RuntimePlatform.OSXEditor) ? EditorTestVersion : Application.version) ;
		WWW www = new WWW(MainController.GetServerAdd() + "/remote/authLogin.php", form) ;
		yield return www ;
		LoadingController.Instance().HideLoading() ;
		EventSystem.SetActive(true) ;
		// The finally disposes the WWW on every path, including when AssignPlayerData throws.
		try 
		{
			if(!string.IsNullOrEmpty(www.error)) 
			{
				ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ") ;
			}
			else 
			{
				print ("Connect to the server!") ;
				string result = MainController.AssignPlayerData(www.text) ;
				if(result == string.Empty)
					StartCoroutine(DirectToGameContent()) ;
				else if(result == "update" && MainController.Instance().DownloadLink != string.Empty) 
				{
					UpdateButton.SetActive(true) ;
					ErrorNoticeController.Instance.DisplayError("Invalid version. Please update application.") ;
				}
				else
					ErrorNoticeController.Instance.DisplayError(result) ;
			}
		}
		finally 
		{
			www.Dispose() ;
		}
	}

	IEnumerator DirectToGameContent() 
	{
		LoadingController.Instance().ShowLoading() ;
		EventSystem.SetActive(false) ;
		// Same bundle pattern as GameSelectionScript.DownloadGame, but here the scene is
		// registered after the download is disposed.
		if(!Application.CanStreamedLevelBeLoaded("GameContent"))
		{
			yield return StartCoroutine(DownloadManager.Instance.WaitDownload("GameContent.assetBundle")) ;
			AssetBundle sceneBundle = DownloadManager.Instance.GetWWW("GameContent.assetBundle").assetBundle ;
			Application.LoadLevelAsync("GameContent") ;
			yield return null ;
			DownloadManager.Instance.DisposeWWW("GameContent.assetBundle") ;
			MainController.AddScene("GameContent") ;
		}
		else
		{
			Application.LoadLevelAsync("GameContent");
		}
	}

	/// <summary>
	/// The float cast matters: with integer division 1280/720 would be 1 and every screen would
	/// count as a tablet. With the cast it is about 1.78, a phone, while 1024/768, about 1.33, is a
	/// tablet.
	/// </summary>
	void CheckCurrentDevice() 
	{
		// 1440 / 810 ; 1280 / 720 ; iPhone 6 2.04
		if((float)Screen.currentResolution.width / Screen.currentResolution.height >= 1.5f )
		{
			MainController.Instance().currentDevice = MainController.MobilePhone ;
		}
		else  
		{
			MainController.Instance().currentDevice = MainController.Tablet ;
		}
	}
}
