// Stand-in for the Unity engine's runtime services: Application, Time, Screen, Input, Debug, PlayerPrefs, Caching and WWW over real HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, WindowsPlayer, IPhonePlayer, Android }
	public enum KeyCode { Escape, Space }

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public class AsyncOperation : YieldInstruction { }

	public static class Application
	{
		/// <summary>
		/// Always Android in this stub, unlike Unity, which reports the platform the game runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string version { get; set; } = "1.0";

		public static AsyncOperation LoadLevelAsync(string name) { Engine.Load(name); return new AsyncOperation(); }

		public static bool CanStreamedLevelBeLoaded(string name) { return name == Engine.FirstScene || Engine.loadable.Contains(name); }

		public static void OpenURL(string url) { Engine.Output("OpenURL: " + url); }

		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get { return time; } }
	}

	public struct Resolution { public int width, height; }

	public static class Screen
	{
		/// <summary>
		/// Fixed at 800 by 480 in this stub, unlike Unity, which reports the real screen size.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
		public static Resolution currentResolution { get { return new Resolution { width = 800, height = 480 }; } }
		public static int sleepTimeout { get; set; }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Output(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Log(message); }
	}

	/// <summary>Keeps its keys in a file that lasts between runs; the host and the tests choose the file.</summary>
	public static class PlayerPrefs
	{
		static string file = "playerprefs.json";
		static Dictionary<string, string> keys = new Dictionary<string, string>();

		public static string File { get { return file; } set { file = value; Load(); } }

		internal static void Load()
		{
			keys = System.IO.File.Exists(file)
				? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(file))
				: new Dictionary<string, string>();
		}
		static void Save() { System.IO.File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(keys)); }

		public static bool HasKey(string key) { return keys.ContainsKey(key); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return keys.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void SetString(string key, string value) { keys[key] = value; Save(); }
		public static void DeleteKey(string key) { if (keys.Remove(key)) Save(); }
	}

	public static class Caching
	{
		/// <summary>
		/// Deletes nothing in this stub and always returns true, unlike Unity, which clears cached
		/// files.
		/// </summary>
		public static bool CleanCache() { return true; }
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	/// <summary>Sends its request when constructed; it is done when the constructor returns.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		AssetBundle bundle;

		public string error { get; private set; }
		public string text { get; private set; } = "";
		/// <summary>
		/// Always true, as the constructor blocks until the reply arrives; Unity's WWW loads in the
		/// background.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1; } }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			try
			{
				var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
				using (var response = client.Send(request))
				using (var reader = new StreamReader(response.Content.ReadAsStream()))
				{
					text = reader.ReadToEnd();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && error == null)
				{
					// Built from the reply's text, one scene name a line, unlike Unity, which
					// reads a real bundle.
					bundle = new AssetBundle { scenes = text.Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray() };
					foreach (var s in bundle.scenes) Engine.loadable.Add(s);
				}
				return bundle;
			}
		}

		public void Dispose() { }
	}

	public class AssetBundle : Object
	{
		internal string[] scenes;
	}
}
