using System.Text;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A run of the host with the game server stand-in in-process, both seeded; commands as the host takes them.</summary>
public sealed class Harness : IDisposable
{
	public readonly GameServer.Server Server;
	public readonly string Prefs;
	readonly StringBuilder log = new StringBuilder();

	public Harness(string version = "1.0", string prefs = null, params string[] serverArgs)
	{
		Server = GameServer.Server.Start(new[] { "--seed", "1" }.Concat(serverArgs).ToArray());
		Environment.SetEnvironmentVariable("GAME_SERVER", Server.Address);
		Engine.Output = s => log.AppendLine(s);
		Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
		Host.Session.Start(version, 1, Prefs);
	}

	/// <summary>Runs the commands; returns what they printed.</summary>
	public string Run(params string[] commands)
	{
		int from = log.Length;
		foreach (var c in commands) Host.Commands.Run(c);
		return log.ToString(from, log.Length - from);
	}

	public string Show() { return Host.Commands.Show(); }

	public string Log { get { return log.ToString(); } }

	/// <summary>From the first scene through Login to the lobby.</summary>
	public void Login(string user = "demo", string password = "demo123")
	{
		Run("wait 2", "set InputUsername " + user, "set InputPassword " + password, "call LoginScript Login", "wait 1");
	}

	/// <summary>Logs in, then opens the scene as the host's load command does.</summary>
	public void Open(string scene)
	{
		Login();
		Run("load " + scene, "wait 1");
	}

	public void Dispose()
	{
		Server.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		File.Delete(Prefs);
	}
}
