using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DownloadManager : MonoBehaviour
{
	private static DownloadManager instance;
	private Dictionary<string, WWW> downloads = new Dictionary<string, WWW>();

	public static DownloadManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("DownloadManager").AddComponent<DownloadManager>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	// 0 to 1 over the downloads under way, 1 when none is.
	public float DownloadProgress
	{
		get
		{
			float total = 0;
			int count = 0;
			foreach (WWW www in downloads.Values)
			{
				if (!www.isDone)
				{
					total += www.progress;
					count++;
				}
			}
			return count == 0 ? 1f : total / count;
		}
	}

	// Starts the download of the server's file unless it is under way or done, and waits for it.
	public IEnumerator WaitDownload(string fileName)
	{
		if (!downloads.ContainsKey(fileName))
			downloads.Add(fileName, new WWW(MainController.GetServerAdd() + "/" + fileName));
		WWW www = downloads[fileName];
		while (!www.isDone)
			yield return null;
	}

	public WWW GetWWW(string fileName)
	{
		WWW www;
		downloads.TryGetValue(fileName, out www);
		return www;
	}

	public void DisposeWWW(string fileName)
	{
		WWW www;
		if (downloads.TryGetValue(fileName, out www))
		{
			www.Dispose();
			downloads.Remove(fileName);
		}
	}
}
