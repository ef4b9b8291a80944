using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene and an empty save folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
	static StubServers servers;
	static DateTimeOffset start;	// 代役のサーバーの時計: テストの始まり＋フレーム時間
	static GameTest()
	{
		Environment.SetEnvironmentVariable("SYLARIA_DATA", Path.Combine(Path.GetTempPath(), "sylaria-tests-" + Guid.NewGuid().ToString("N")));
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		Environment.SetEnvironmentVariable("SYLARIA_SERVER", "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port);
		free.Stop();
	}

	protected readonly StringWriter Output = new StringWriter();
	protected readonly HostExample Host;

	/// <summary>Feeds host example commands, one a line.</summary>
	protected void Run(string commands)
	{
		foreach (string line in commands.Split('\n'))
			Host.Execute(line);	// ExecuteAll would end with quit
	}

	/// <summary>What the host's show command prints for path.</summary>
	protected string Show(string path)
	{
		int start = Output.GetStringBuilder().Length;
		Host.Execute("show " + path);
		return Output.ToString().Substring(start);
	}

	// What the game and the stand-in SDKs log (Debug.Log goes to the console).
	protected static string Log(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); } finally { Console.SetOut(old); }
		return log.ToString();
	}

	/// <summary>Runs action with every request going to a closed port, as when the server can't be reached.</summary>
	protected static void Unreachable(Action action)
	{
		string server = Environment.GetEnvironmentVariable("SYLARIA_SERVER");
		Environment.SetEnvironmentVariable("SYLARIA_SERVER", "http://127.0.0.1:9");
		try { action(); } finally { Environment.SetEnvironmentVariable("SYLARIA_SERVER", server); }
	}

	/// <summary>The stand-in servers, started once for all tests.</summary>
	protected static void StartServers()
	{
		if (servers == null) {
			string root = Path.GetDirectoryName(typeof(GameTest).Assembly.Location);
			while (!File.Exists(Path.Combine(root, "Game.csproj")))
				root = Path.GetDirectoryName(root.TrimEnd('/'));
			servers = StubServers.Start(Environment.GetEnvironmentVariable("SYLARIA_SERVER"), Path.Combine(root, "data"));
			servers.Clock = () => start.AddSeconds(Time.realtimeSinceStartup);
		}
	}

	/// <summary>
	/// The game's start: the stand-in servers, level Main with the managers and ad plug-ins,
	/// then frames until DataManager has loaded the tables.
	/// </summary>
	protected DataManager StartGame()
	{
		StartServers();
		Run("level Main\nnew GameManager DataManager AdManager AD_AdMob AD_AMoAdManager AD_NoahManager AdstirVideoReward");
		DataManager DM = SMonoBehaviour<DataManager>.Instance;
		Assert.True(Engine.RunUntil(() => DM.isLoadedAll, 30f));
		return DM;
	}

	protected GameTest()
	{
		Host = new HostExample(Output);
		Engine.Reset();
		start = DateTimeOffset.Now;
		Directory.CreateDirectory(Application.persistentDataPath);
		foreach (string file in Directory.GetFiles(Application.persistentDataPath))
			File.Delete(file);
		Memorizer.list.Clear();
		SaveDataCheckManager.oldData = false;
		SaveDataCheckManager.error = false;
	}

	public virtual void Dispose()
	{
		Engine.Reset();
	}
}
