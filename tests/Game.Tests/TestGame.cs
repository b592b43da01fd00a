using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, in a temporary copy of the game folder and a temporary
/// profile folder, and reads what it logs.
/// </summary>
public static class TestGame
{
	public static string Folder;
	public static string AppData;
	static readonly StringWriter _log = new StringWriter();
	static readonly Dictionary<FieldInfo, object> _statics = new Dictionary<FieldInfo, object>();

	static TestGame()
	{
		// The game keeps its state in statics: they go back to their first values before each run.
		// Scr's caches need the scene's camera and heal themselves when it is gone.
		foreach (Type t in typeof(global::Main).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && t != typeof(ObteRia.Scr)))
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!f.IsLiteral && !f.IsInitOnly)
				{
					_statics[f] = f.GetValue(null);
				}
			}
		}
		Console.SetOut(_log);
	}

	/// <summary>
	/// A fresh start; prepare may change the game folder's files first. Without start only the
	/// folders are made, for a host of its own.
	/// </summary>
	public static void Boot(Action<string> prepare = null, float seconds = 1f, bool keepProfiles = false, bool start = true)
	{
		EngineHost.Reset();
		// Runs repeat exactly: the same random numbers each start.
		UnityEngine.Random.seed = 1;
		foreach (KeyValuePair<FieldInfo, object> s in _statics)
		{
			s.Key.SetValue(null, s.Value);
		}
		if (Folder != null && Directory.Exists(Folder))
		{
			Directory.Delete(Folder, true);
		}
		string tmp = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Folder = Path.Combine(tmp, "game");
		Copy(Path.Combine(Root(), "game"), Folder);
		if (!keepProfiles)
		{
			AppData = Path.Combine(tmp, "appdata");
			Directory.CreateDirectory(AppData);
		}
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
		if (prepare != null)
		{
			prepare(Folder);
		}
		_log.GetStringBuilder().Clear();
		if (start)
		{
			Host.Start(Folder);
			EngineHost.Run(seconds);
		}
	}

	/// <summary>
	/// Starts with a saved player "T" whose last window is the one given (FirstRun over), and
	/// presses Play in the main menu; prepare may change the game folder's files first.
	/// </summary>
	public static void Continue(string window, Action<string> prepare = null)
	{
		Boot(game =>
		{
			MakePlayer(window, false);
			if (prepare != null)
			{
				prepare(game);
			}
		}, 3f);
		Do("click MainMenu/Play", "wait 2");
	}

	/// <summary>Starts again with the profiles saved so far and presses Play in the main menu.</summary>
	public static void Resume()
	{
		Boot(seconds: 3f, keepProfiles: true);
		Do("click MainMenu/Play", "wait 2");
	}

	/// <summary>Writes the profile of an active player "T" (for use in Boot's prepare).</summary>
	public static void MakePlayer(string lastWindow, bool firstRun, string profiles = null)
	{
		string players = Path.Combine(profiles ?? Profiles, "Players");
		string plists = Path.Combine(Folder, "Load", "Plists");
		Directory.CreateDirectory(Path.Combine(players, "1"));
		File.WriteAllText(Path.Combine(players, "_1_0054.xml"), File.ReadAllText(Path.Combine(plists, "Player.xml"))
			.Replace("<key>FirstRun</key><true/>", "<key>FirstRun</key>" + (firstRun ? "<true/>" : "<false/>"))
			.Replace("<string>Loc_01</string>", "<string>" + lastWindow + "</string>"));
		File.Copy(Path.Combine(plists, "Shared.xml"), Path.Combine(players, "1", "Shared.xml"));
		File.Copy(Path.Combine(plists, "Objects.xml"), Path.Combine(players, "1", "Objects.xml"));
	}

	/// <summary>The saved player's inventory holds these items (for use in Boot's prepare, after MakePlayer).</summary>
	public static void WriteInventory(params string[] items)
	{
		File.WriteAllText(Path.Combine(Profiles, "Players", "1", "Shared.xml"), "<plist version=\"1.0\"><dict><key>Inventory</key><dict><key>Objects</key><array>"
			+ string.Concat(items.Select(i => "<string>" + i + "</string>")) + "</array></dict></dict></plist>");
	}

	/// <summary>Changes the saved player's window configs (for use in Boot's prepare, after MakePlayer).</summary>
	public static void EditObjects(Func<string, string> edit)
	{
		string objects = Path.Combine(Profiles, "Players", "1", "Objects.xml");
		File.WriteAllText(objects, edit(File.ReadAllText(objects)));
	}

	/// <summary>Runs host commands, one a line.</summary>
	public static void Do(params string[] commands)
	{
		foreach (string c in commands)
		{
			Host.Command(c);
		}
	}

	/// <summary>The profile folder, as Plr builds it from the settings.</summary>
	public static string Profiles
	{
		get { return Path.Combine(AppData, "ELVINEX Games", "HOPA"); }
	}

	public static string Log
	{
		get { return _log.ToString(); }
	}

	public static string Root()
	{
		DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(d.FullName, "Game.sln")))
		{
			d = d.Parent;
		}
		return d.FullName;
	}

	static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from))
		{
			File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		}
		foreach (string d in Directory.GetDirectories(from))
		{
			Copy(d, Path.Combine(to, Path.GetFileName(d)));
		}
	}
}
