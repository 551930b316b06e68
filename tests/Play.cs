using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the program through the host, from the start, with its own PlayerPrefs file and its
/// printed output kept. The game's statics start over, as in a fresh process.
/// </summary>
public sealed class Play : IDisposable
{
	static GameServer server;
	static readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	public readonly string prefs = Path.GetTempFileName();

	/// <summary>The score server stand-in on a loopback port, with the data of the README's start.</summary>
	public static void ServerUp(bool up = true)
	{
		if (up && server == null) server = GameServer.Start(8611, Path.Combine(AppContext.BaseDirectory, "data.txt"));
		Environment.SetEnvironmentVariable("GAME_SERVER", up ? "http://127.0.0.1:8611/" : "http://127.0.0.1:9/");
	}

	public Play(string savedPrefs = "", params string[] args)
	{
		File.WriteAllText(prefs, savedPrefs);
		Environment.SetEnvironmentVariable("PLAYER_PREFS", prefs);
		foreach (var f in typeof(PlayerData).GetFields(BindingFlags.Public | BindingFlags.Static))
			if (f.GetValue(null) is System.Collections.ArrayList list) list.Clear();
		PlayerData.sound = PlayerData.music = true;
		VarBridge.FBToken = null;
		Player.isPause = false;
		TouchScreenKeyboard.Type("");
		Application.platform = RuntimePlatform.LinuxPlayer;
		Console.SetOut(output);
		Program.Start(new[] { "--seed", "7" }.Concat(args).ToArray());
	}

	/// <summary>Runs host commands; returns what they printed.</summary>
	public string Run(params string[] commands)
	{
		int from = output.GetStringBuilder().Length;
		foreach (var c in commands) Program.Run(c);
		return output.ToString().Substring(from);
	}

	public string Show() => Run("show");
	public string Output => output.ToString();
	public string Pref(string key) => File.ReadAllLines(prefs).FirstOrDefault(l => l.StartsWith(key + "="))?.Substring(key.Length + 1);
	public static T Find<T>(string name) where T : Component => GameObject.Find(name)?.GetComponent<T>();

	/// <summary>A field of a game object's script, private ones too.</summary>
	public static T Get<T>(object target, string field)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(target);
		}
		throw new MissingFieldException(field);
	}

	/// <summary>From the start to the garage: the splash, the title, a click.</summary>
	public void ToShop() => Run("frames 140", "clickat 400 240", "frames 20");

	/// <summary>From the start to the ride, its count-down over.</summary>
	public Player ToRide(int frames = 150)
	{
		ToShop();
		return ToRideFromShop(frames);
	}

	public Player ToRideFromShop(int frames = 150)
	{
		Run("click StartBtn", "frames " + frames);
		return Find<Player>("Player");
	}

	public void Dispose()
	{
		Console.SetOut(console);
		File.Delete(prefs);
	}
}
