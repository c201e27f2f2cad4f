/*
 * Posts form requests to the game server and hands the response text to one static callback.
 * GetResult and ExitGame each build a WWWForm, set the shared static url to a script under
 * MainController's server address, and start PostWWW on a singleton component created on first
 * use. PostWWW retries a failed request up to twice, then passes the callback a string starting
 * with "connectionfail" followed by the error text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DragonTigerApi : MonoBehaviour
{
    /// <summary>
    /// Created lazily by Instance() on a new GameObject, so the first static call also creates the
    /// host for the coroutines.
    /// </summary>
    static DragonTigerApi instance;
    public delegate void Callback(string fromserver);
    /// <summary>
    /// Static and read by PostWWW each time it builds a request, retries included.
    /// </summary>
    static string url;
    public static Callback myCallback;
    private int totalRetry = 2;
    /// <summary>
    /// Counts retries against totalRetry: with 2 the request is attempted three times, and on the
    /// third failure currentRetry is 2, no longer below 2, so the failure branch runs.
    /// </summary>
    private int currentRetry;

    public static DragonTigerApi Instance()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("Dragon Tiger API Controller");
            instance = go.AddComponent<DragonTigerApi>();
        }
        return instance;
    }

    public static void GetResult(string ssid, string playerid, int gameid, int isfreegame, string requestid, string payrate, string betamt)
    {
        var form = new WWWForm();
        form.AddField("ssid", ssid);
        form.AddField("playerid", playerid);
        form.AddField("gameid", gameid);
        form.AddField("isfreegame", isfreegame);
        form.AddField("requestid", requestid);
        form.AddField("payrate", payrate);
        form.AddField("betamt", betamt);
        url = MainController.GetServerAdd() + "/remote/SlotArcade.php";
        // Started by name on the singleton so the coroutine has a MonoBehaviour to run on.
        Instance().StartCoroutine("PostWWW", form);
    }

    public static void ExitGame(string ssid, string username, int gameid)
    {
        var form = new WWWForm();
        form.AddField("ssid", ssid);
        form.AddField("username", username);
        form.AddField("gameid", gameid);
        url = MainController.GetServerAdd() + "/remote/gameLoginOut.php";
        Instance().StartCoroutine("PostWWW", form);
    }

    IEnumerator PostWWW(WWWForm form)
    {
        WWW www = new WWW(url, form);
        yield return www;

        // A null or empty error string counts as success.
        if (www.error != null && www.error != string.Empty)
        {
            if (currentRetry < totalRetry)
            {
                currentRetry++;
                print("Fail, retrying " + currentRetry + " time.");
                www.Dispose();
                // Re-sends the same form in a new coroutine rather than looping here.
                StartCoroutine("PostWWW", form);
            }
            else
            {
                if (myCallback != null)
                    myCallback("connectionfail" + www.error);
                this.currentRetry = 0;
                www.Dispose();
            }
        }
        else
        {
            // The counter resets only when a callback is set.
            if (myCallback != null)
            {
                myCallback(www.text);
                this.currentRetry = 0;
            }
            www.Dispose();
        }
    }
}
