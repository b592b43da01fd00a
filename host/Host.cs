// The start: one short program that does the Unity player's part for the game (see README).
// It points the engine stand-in at the game folder, creates what the first scene holds and runs
// frames, feeding the input commands it reads one a line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Host
{
	public static int Main(string[] args)
	{
		Start(FindGameFolder());
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null && Command(line) && !EngineHost.QuitRequested)
		{
		}
		EngineHost.Quit();
		return 0;
	}

	/// <summary>The game folder: GAME_DIR, else the nearest "game" folder above the working one.</summary>
	public static string FindGameFolder()
	{
		string dir = Environment.GetEnvironmentVariable("GAME_DIR");
		if (!string.IsNullOrEmpty(dir))
		{
			return dir;
		}
		for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
		{
			if (Directory.Exists(Path.Combine(d.FullName, "game", "Game_Data")))
			{
				return Path.Combine(d.FullName, "game");
			}
		}
		return "game";
	}

	/// <summary>What the first scene holds: the main camera with its back camera, Main and Pause.</summary>
	public static void Start(string gameFolder)
	{
		// On the game's own platform the user's application-data folder always exists.
		Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify));
		EngineHost.SetDataPath(Path.Combine(Path.GetFullPath(gameFolder), "Game_Data"));
		GameObject cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>();
		// Window space is 1024x768 from the bottom left: the camera looks at its middle.
		cam.transform.position = new Vector3(512f, 384f, 0f);
		GameObject back = new GameObject("Back Camera");
		back.AddComponent<Camera>();
		back.transform.parent = cam.transform;
		new GameObject("Main").AddComponent<global::Main>();
		// The game's cursor is custom.
		new GameObject("Pause").AddComponent<Pause>().customCursor = true;
	}

	/// <summary>Runs one input command; false when the run should end.</summary>
	public static bool Command(string line)
	{
		line = line.Trim();
		int sp = line.IndexOf(' ');
		string verb = sp < 0 ? line : line.Substring(0, sp);
		string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		switch (verb)
		{
			case "":
				break;
			case "wait":
				EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				break;
			case "mouse":
				string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				EngineHost.SetMouse(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
				EngineHost.Step();
				break;
			case "click":
				Down(arg);
				Up();
				EngineHost.SetHover(null);
				EngineHost.Step();
				break;
			case "down":
				Down(arg);
				break;
			case "up":
				Up();
				break;
			case "key":
				// "LeftControl+BackQuote": the keys before the last are held while it is pressed.
				string[] keys = arg.Split('+');
				for (int i = 0; i < keys.Length - 1; i++)
				{
					EngineHost.KeyHold(KeyByName(keys[i]), true);
				}
				EngineHost.Key(KeyByName(keys[keys.Length - 1]));
				EngineHost.Step();
				EngineHost.Step();
				for (int i = 0; i < keys.Length - 1; i++)
				{
					EngineHost.KeyHold(KeyByName(keys[i]), false);
				}
				EngineHost.Step();
				break;
			case "pause":
				// The player's window loses ("on") or regains ("off") the focus.
				EngineHost.SetPause(arg == "on");
				break;
			case "type":
				EngineHost.Type(arg);
				EngineHost.Step();
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("Unknown command: " + line);
				break;
		}
		return true;
	}

	static KeyCode KeyByName(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name.Trim());
	}

	static void Down(string path)
	{
		GameObject go = EngineHost.FindPath(path);
		if (go == null)
		{
			Console.WriteLine("No object at " + path);
		}
		EngineHost.SetHover(go);
		EngineHost.Step();
		EngineHost.MouseDown();
		EngineHost.Step();
	}

	static void Up()
	{
		EngineHost.MouseUp();
		EngineHost.Step();
	}
}
