/*
 * Sends form POSTs to two server endpoints through a host object created on first use. Each public
 * method builds a form, sets the shared static url, and starts PostWWW on that object. PostWWW
 * passes the response text, or "connectionfail" followed by the error, to the one static callback.
 */
using UnityEngine;
using System.Collections;

public class MonkeyApiController : MonoBehaviour
{
    public delegate void Callback(string fromserver);

	private static MonkeyApiController instance;

    /// <summary>
    /// StartCoroutine runs PostWWW synchronously up to its first yield, so each request reads the
    /// url set just before it starts.
    /// </summary>
    private static string url;
    public static MonkeyApiController.Callback myCallback;

    public static MonkeyApiController Instance()
    {
        if (instance == null)
        {
            var obj = new GameObject("Monkey API Controller");
            instance = obj.AddComponent<MonkeyApiController>();
        }

        return instance;
    }
 
    public static void GetResult(string ssid, string playerid, int isdemoacc, int slotid, int isfreegame, string requestid, string payrate, string betamt)
    {
	    WWWForm form = new WWWForm();
	    form.AddField("ssid", ssid);
	    form.AddField("playerid", playerid);
	    form.AddField("isdemoacc", isdemoacc);
	    form.AddField("slotid", slotid);
	    form.AddField("isfreegame", isfreegame);
		form.AddField("requestid", requestid);
	    form.AddField("payrate", payrate);
	    form.AddField("betamt", betamt);
	    
		url = MainController.GetServerAdd() + "/remote/SlotArcade.php";

	    // do the POST request
	    Instance().StartCoroutine("PostWWW", form);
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
		// On failure the callback gets "connectionfail" plus the error text, so callers can tell
		// it apart by that prefix.
		if(!string.IsNullOrEmpty (www.error))
		{
			if (myCallback != null)
				myCallback("connectionfail" + www.error);
		}else if (myCallback != null)
		{
		    myCallback(www.text);
	    }

	    www.Dispose();
    }
}
