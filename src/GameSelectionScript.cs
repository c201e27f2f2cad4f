/*
 * Runs the game-selection scene. It shows balance and username from MainController and keeps one
 * persistent BGM object. A selected id becomes an authenticated scene load: LoadGame maps the id
 * to a scene, and LoginGame posts the session to the game-auth endpoint. Authenticate checks the
 * JSON reply and stores the game id and balance. DownloadGame fetches the scene's bundle when the
 * scene isn't loadable yet, then drops BGM and loads the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;

public class GameSelectionScript : MonoBehaviour 
{
	public GameObject EventSystem ;
	public Text TextBalance ;
	public Text TextUsername ;
	public GameObject PlayButton ;
	public GameObject BGM ;
	public int gameId ;
	public bool load = false ;

	void Start() 
	{
		if(LoadingController.Instance ())
			LoadingController.Instance ().HideLoading() ;
		// "f2" gives two decimals, so 1234.5 shows as "1234.50".
		TextBalance.text = MainController.Instance().balance.ToString("f2") ;
		TextUsername.text = MainController.Instance().username ;
		// Creating the music only when no object named BGM exists keeps a single copy alive across
		// scenes.
		if(!GameObject.Find("BGM")) 
		{
			GameObject bgm = Instantiate(BGM) ;
			bgm.name = "BGM" ;
			bgm.GetComponent<AudioSource>().enabled = true ;
			DontDestroyOnLoad(bgm) ;
		}
	}

	void Update() 
	{
		// On Android the back button arrives as Escape and returns to Login.
		if(Application.platform == RuntimePlatform.Android)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
				LogOut () ;
		}
	}

	public void LogOut()
	{
		Application.LoadLevelAsync("Login") ;
		return ;
	}

	public void Selected(bool t)
	{
		load = t;
	}

	public void LoadThisGame()
	{
		load = true;
	}

	public void SelectGame(int g) 
	{
		// A new or different id is only stored. A repeat of the stored id loads only while load is
		// set, and load is then cleared. For example, with gameId 3 and load true, SelectGame(3)
		// loads.
		if(gameId == 0 || gameId != g) 
		{
			gameId = g ;
		}
		else if(gameId == g && load) 
		{
			LoadGame() ;
			load = false;
		}
	}

	public void LoadGame() 
	{
		string link = string.Empty; 
		string sceneName = string.Empty ;
		int id = gameId ;
		// Ids not listed leave link and sceneName empty. Id 7 is sent to the server as 1, so the
		// reply must also carry gameid 1.
		switch(gameId) 
		{
		case 1:
			link = "MonkeyThunderbolt" ;
			sceneName = "MonkeyThunderbolt" ;
		break ;
		case 2:
			link = "DragonTiger" ;
			sceneName = "DragonTiger" ;
		break ;
		case 3:
			link = "SlotMachine" ;
			sceneName = "SlotMachine" ;
		break ;
		case 4:
			link = "Baccarat" ;
			sceneName = "Baccarat" ;
		break ;
		case 5:
			link = "SlotMachine3KD" ;
			sceneName = "SlotMachine3KD" ;
		break ;
		case 6:
			link = "SlotMachineJY" ;
			sceneName = "SlotMachineJY" ;
		break ;
		case 7:
			link = "MonkeyXiaoPingGuo" ;
			sceneName = "MonkeyXiaoPingGuo" ;
			id = 1 ;
			break ;
		case 8:
			link = "SunWuKong" ;
			sceneName = "SunWuKong" ;
			break ;
		case 9:
			link = "SlotMachineStoneAge" ;
			sceneName = "SlotMachineStoneAge" ;
			break ;
		}
		StartCoroutine(LoginGame(link, sceneName, id)) ;
	}

	IEnumerator LoginGame(string link, string sceneName, int id) 
	{
		LoadingController.Instance ().ShowLoading () ;
		// Blocks UI input while the request runs, and input comes back as soon as a reply or error
		// arrives.
		EventSystem.SetActive(false) ;
		WWWForm form = new WWWForm() ;
		form.AddField("gameid", id) ;
		form.AddField("ssid", MainController.Instance().ssid) ;
		form.AddField("playerid", MainController.Instance().playerid) ;
		form.AddField("username", MainController.Instance().username) ;
		WWW www = new WWW(MainController.GetServerAdd() + "/remote/gameAuth.php", form) ;
		yield return www;
		EventSystem.SetActive(true) ;
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.Log(www.error) ;
			LoadingController.Instance().HideLoading() ;
			ErrorNoticeController.Instance.DisplayError("Unable to connect to the server. ") ;
		}
		else
		{
			print (www.text) ;
			// An empty string means authentication passed; any other text is shown as the error.
			string result = Authenticate(www.text, id) ;
			if(result == string.Empty)
				StartCoroutine(DownloadGame(link, sceneName)) ;
			else
			{
				LoadingController.Instance().HideLoading() ;
				ErrorNoticeController.Instance.DisplayError(result) ;
			}
		}
	}

	/// <summary>
	/// Expects a top-level "gameAuth" holding an object of string values, checked in order: kick,
	/// die, error, gameid, balance. Each key must be present, because the dictionary indexer throws
	/// for a missing key.
	/// </summary>
	string Authenticate(string s, int gid)
	{
		Dictionary<string, object> result ;
		result = JsonConvert.DeserializeObject<Dictionary<string, object>>(s) ;

		if(result.ContainsKey("gameAuth")) 
		{
			print (result["gameAuth"]) ;
			Dictionary<string, string> authresult ;
			// Newtonsoft gives the nested object back as a JSON token whose ToString is JSON text,
			// which is then parsed again into string pairs.
			authresult = JsonConvert.DeserializeObject<Dictionary<string, string>>(result["gameAuth"].ToString()) ;
			if(authresult["kick"] != null)
			{
				// A kick of 1 starts loading Login and returns kickMsg, or the default text when
				// kickMsg is null or empty.
				if(int.Parse(authresult["kick"]) == 1)
				{
					Application.LoadLevelAsync("Login") ;
					if(authresult["kickMsg"] == null)
						return "You have been kicked, kick reason not specify." ;
					else 
					{
						if(authresult["kickMsg"] == string.Empty)
							return "You have been kicked, kick reason not specify." ;
						else 
						{
							print (authresult["kickMsg"]) ;
							return authresult["kickMsg"] ;
						}
					}
				}
			}
			if(authresult["die"] != null) 
			{
				// The length test lets an empty die value pass without being parsed.
				if(authresult["die"].Length > 0 && int.Parse(authresult["die"]) == 1)
				{
					print ("The game is offline!") ;
					return "The game is offline." ;
				}
			}
			if(authresult["error"] != null) 
			{
				if(authresult["error"].Length > 0) 
				{
					print (authresult["error"]) ;
					return authresult["error"] ;
				}
			}

			if(authresult["gameid"] == null)
			{
				print ("Game id not found!");
				return "Server error, please contact admin" ;
			}
			if(authresult["gameid"].Length > 0)
			{
				// The id returned must equal the one sent, e.g. 1 for game 7.
				if(int.Parse(authresult["gameid"]) != gid) 
				{
					print ("Different game id");
					return "Server error, please contact admin" ;
				}
				MainController.Instance().gameid = authresult["gameid"] ;
			}
			else 
			{
				print ("Game id length is 0!");
				return "Server error, please contact admin" ;
			}
			if(authresult["balance"] == null) 
			{
				print ("balance not found!");
				return "Server error, please contact admin" ;
			}
			if(authresult["balance"].Length > 0)
				MainController.Instance().balance = double.Parse(authresult["balance"], System.Globalization.CultureInfo.InvariantCulture) ;
			else 
			{
				print ("balance length is 0!");
				return "Server error, please contact admin" ;
			}
			return string.Empty ;
		}
		else
		{
			return "Server error, please contact admin" ;
		}
	}

	IEnumerator DownloadGame(string link, string sceneName) 
	{
		// When the scene isn't loadable yet, the coroutine waits for "<link>.assetBundle" through
		// DownloadManager. Reading its assetBundle loads the bundle and makes its scene available.
		if(!Application.CanStreamedLevelBeLoaded(sceneName)) 
		{
			yield return StartCoroutine(DownloadManager.Instance.WaitDownload(link + ".assetBundle")) ;
			AssetBundle sceneBundle = DownloadManager.Instance.GetWWW(link + ".assetBundle").assetBundle ;
			MainController.AddScene(sceneName) ;
			// BGM is removed before switching so the selection music does not carry into the game.
			if(GameObject.Find("BGM"))
				Destroy(GameObject.Find("BGM")) ;
			Application.LoadLevelAsync(sceneName) ;
			// Waits one frame after starting the load before disposing the download.
			yield return null ;
			DownloadManager.Instance.DisposeWWW(link + ".assetBundle") ;
		}
		else
		{
			if(GameObject.Find("BGM"))
				Destroy(GameObject.Find("BGM")) ;
			Application.LoadLevelAsync(sceneName);
		}
	}
}
