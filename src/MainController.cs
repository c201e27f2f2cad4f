/*
 * Holds the logged-in player's session state on one persistent object, which Instance() creates on
 * demand. It also offers static helpers around that state: a per-request ID, the server base
 * address, a list of added scene names, and AssignPlayerData. AssignPlayerData checks the server's
 * authentication JSON and copies its fields into the state. It returns an empty string on success,
 * otherwise "update" or a message to show. Pausing the application ends the process.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class MainController : MonoBehaviour
{
	public const string PServer = "http://203.0.113.10:10001";
	public const string TServer = "http://203.0.113.20:8080";

	public const bool debug = true;

	private static MainController instance;
	[HideInInspector]
	public	string 	ssid;
	[HideInInspector]
	public	string	username;
	[HideInInspector]
	public	string	playerid;
	[HideInInspector]
	public	int 	playerlevel;
	[HideInInspector]
	public	double	balance;
	[HideInInspector]
	public	string	ucurrency;
	[HideInInspector]
	public	int		lockfreespinmode;
	[HideInInspector]
	public	string	requestID;
	[HideInInspector]
	public	string	gameid;
	[HideInInspector]
	public	int		currentDevice;
	[HideInInspector]
	public	string	DownloadLink;

	public 	const	int		MobilePhone		= 0;
	public 	const	int		Tablet 			= 1;

	public	const	int		ScreenWidth 	= 800;
	public	const	int		ScreenHeight	= 480;

	private List<string> 	loadedScene;

	/// <summary>
	/// If no instance has woken yet, creates a host object. AddComponent runs Awake at once, which
	/// also sets instance and creates the scene list.
	/// </summary>
	public static MainController Instance() {
		if (instance == null)
			instance = new GameObject("MainController").AddComponent<MainController>();
		return instance;
	}

	/// <summary>
	/// Each MainController that wakes replaces the static instance, so a later copy takes over with
	/// an empty scene list.
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		instance = this;
		loadedScene = new List<string>();
	}

	/// <summary>
	/// Stores a new GUID as the current request ID so IsSameRequestID can match a later response to
	/// it. Any older ID then stops matching.
	/// </summary>
	public static string GenerateRequestID()
	{
		Instance().requestID = System.Guid.NewGuid().ToString();
		return Instance().requestID;
	}

	public static bool IsSameRequestID(string s)
	{
		if (s != Instance().requestID)
			return false;

		return true;
	}

	public static string GetServerAdd()
	{
		// When set, the GAME_SERVER environment variable overrides the built-in default address.
		return System.Environment.GetEnvironmentVariable("GAME_SERVER") ?? TServer;
	}

	public static void AddScene(string n)
	{
		Instance().loadedScene.Add (n);
	}

	public static bool CheckContainScene(string n)
	{
		if (Instance ().loadedScene.Contains (n))
			return true;
		else
			return false;
	}

	/// <summary>
	/// Checks run in a fixed order and stop at the first failure: kick flag, offline flag, server
	/// error, then each required field. Kick 1 returns the kick message or a default text. Kick 2
	/// stores the platform's download link and returns "update". Fields assigned before a later
	/// failure keep their new values.
	/// </summary>
	public static string AssignPlayerData(string s)
	{
		string sErr = string.Empty;

		var aResult = JsonConvert.DeserializeObject<Dictionary<string, System.Object>>(s);

		if (aResult.ContainsKey ("authResult")) {
			// The text of authResult is parsed again as a flat string map, so every value arrives
			// as a string, numeric ones included.
			var aAuth = JsonConvert.DeserializeObject<Dictionary<string, string>> (aResult ["authResult"].ToString ());

			if (aAuth["kick"] != null)
			{
				if(int.Parse(aAuth["kick"]) == 1)
				{
					if(aAuth["kickMsg"] == null)
					{
						sErr = "You have been kicked, kick reason not specify.";
						return sErr;
					}else if(aAuth["kickMsg"] == string.Empty)
					{
						sErr = "You have been kicked, kick reason not specify.";
						return sErr;
					}else{
						print (aAuth["kickMsg"]);
						return aAuth["kickMsg"];
					}
				}else if(int.Parse(aAuth["kick"]) == 2)
				{

					if(Application.platform == RuntimePlatform.Android)
					{
						if(aAuth["androidLinkUrl"] != null)
						{
							Instance().DownloadLink = aAuth["androidLinkUrl"];
						}

					}else if(Application.platform == RuntimePlatform.IPhonePlayer)
					{
						if(aAuth["iosLinkUrl"]  != null)
						{
							Instance().DownloadLink = aAuth["iosLinkUrl"];
						}
					}

					return "update";
				}
			}

			if(aAuth["die"] != null && aAuth["die"].Length > 0)
			{
				if(int.Parse(aAuth["die"]) == 1)
				{
					print ("The game is offline.");
					sErr = "The game is offline.";
					return sErr;
				}
			}

			if (aAuth ["error"] != null)
			if (aAuth ["error"].Length > 0) {
				print (aAuth ["error"]);
				sErr = aAuth ["error"];
				return sErr;
			}
			
			if (aAuth ["ssid"] == null) {
				print ("ssid not found!");
				return "Server error, please contact admin";
			}else if (aAuth ["ssid"].Length > 0) {
				Instance ().ssid = aAuth ["ssid"];
			}else {
				return "Server error, please contact admin";
			}

			if (aAuth ["username"] == null) {
				print ("username not found!");
				return "Server error, please contact admin";
			}else if (aAuth ["username"].Length > 0) {
				Instance ().username = aAuth ["username"];
			}else {
				print ("username length is 0!");
				return "Server error, please contact admin";
			}

			if (aAuth ["playerid"] == null) {
				print ("playerid not found!");
				return "Server error, please contact admin";
			}else if( aAuth ["playerid"].Length > 0) {
				Instance ().playerid = aAuth ["playerid"];
			}else {
				print ("playerid length is 0!");
				return "Server error, please contact admin";
			}

			if (aAuth ["playerlevel"] == null) {
				print ("playerlevel not found!");
				return "Server error, please contact admin";
			}else if( aAuth ["playerlevel"].Length > 0) {
				Instance ().playerlevel = int.Parse(aAuth ["playerlevel"]);
			}else {
				print ("playerlevel length is 0!");
				return "Server error, please contact admin";
			}

			if (aAuth ["balance"] == null) {
				print ("balance not found!");
				return "Server error, please contact admin";
			}else if( aAuth ["balance"].Length > 0) {
				// Invariant culture makes "1234.50" parse as 1234.5 whatever the device's decimal
				// separator is.
				Instance ().balance = double.Parse(aAuth ["balance"], System.Globalization.CultureInfo.InvariantCulture);
			}else {
				print ("balance length is 0!");
				return "Server error, please contact admin";
			}

			if (aAuth ["ucurrency"] == null) {
				print ("ucurrency not found!");
				return "Server error, please contact admin";
			}else if( aAuth ["ucurrency"].Length > 0) {
				Instance ().ucurrency = aAuth ["ucurrency"];
			}else {
				print ("ucurrency length is 0!");
				return "Server error, please contact admin";
			}
		}else {
			// A response without an authResult key gives the generic server error.
			sErr = "Server error, please contact admin";
		}


		return sErr;
	}

	/// <summary>
	/// Pausing, for example sending the app to the background on mobile, ends the process instead
	/// of letting it resume later.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if(paused)
		{
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
	}
}
