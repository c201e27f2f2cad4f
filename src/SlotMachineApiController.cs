/*
 * Posts forms to the server and hands the reply text, or "connectionfail" followed by the error,
 * to the static myCallback. GetResult and ExitGame each build a form, set the shared static url
 * and start PostWWW. StartCoroutine runs PostWWW up to its first yield at once, so the url is read
 * before a later call can change it.
 */
using UnityEngine;
using System.Collections;

public class SlotMachineApiController : MonoBehaviour
{
	public delegate void Callback(string fromserver);

	private static SlotMachineApiController instance;

	private static string url;
	public static SlotMachineApiController.Callback myCallback;

	public static SlotMachineApiController Instance()
	{
		if (instance == null)
		{
			var obj = new GameObject("Slot Machine API Controller");
			instance = obj.AddComponent<SlotMachineApiController>();
		}

		return instance;
	}

	public void GetResult(string ssid, string playerid, int isdemoacc, string slotid, int isfreegame, string requestid, string gameid, int betlines, float betamt)
	{
		WWWForm form = new WWWForm();
		form.AddField("ssid", ssid);
		form.AddField("playerid", playerid);
		form.AddField("isdemoacc", isdemoacc);
		form.AddField("slotid", slotid);
		form.AddField("isfreegame", isfreegame);
		form.AddField("requestid", requestid);
		form.AddField("gameid", gameid);
		form.AddField("betlines", betlines);
		// betamt is sent as its string form; the other numbers go in as int fields.
		form.AddField("betamt", betamt.ToString());

		url = MainController.GetServerAdd() + "/remote/SlotArcade.php";

		// do the POST request
		StartCoroutine("PostWWW", form);
	}

	public static void ExitGame(string ssid, string username, int gameid)
	{
		WWWForm form = new WWWForm();
		form.AddField("ssid", ssid);
		form.AddField("username", username);
		form.AddField("gameid", gameid);

		url = MainController.GetServerAdd() + "/remote/gameLoginOut.php";

		// do the POST request
		Instance().StartCoroutine("PostWWW", form);
	}

	private IEnumerator PostWWW(WWWForm form)
	{
		WWW www = new WWW(url, form);

		yield return www;
		// When myCallback is null, both the reply and the error are dropped.
		if (!string.IsNullOrEmpty(www.error))
		{
			if (myCallback != null)
				myCallback("connectionfail" + www.error);
		}
		else if (myCallback != null)
		{
			myCallback(www.text);
		}

		// The WWW is disposed only after the callback has seen its text.
		www.Dispose();
	}
}
