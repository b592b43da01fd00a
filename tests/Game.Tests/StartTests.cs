/*
 * Covers the start of the game and the framework beneath it: boot order, the main menu, the
 * single-instance check, pause from the host, window size and cameras, message dispatch, action
 * parsing, window showing and input blocking. Most tests boot in-process through TestGame and then
 * read registry entries, engine state or the log. One test starts Host.dll as separate dotnet
 * processes that share the game and profile folders through environment variables and talk over
 * standard input and output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ObteRia;
using UnityEngine;
using Xunit;

/// <summary>The start: boot, the main menu, and the framework rules they rest on.</summary>
public class StartTests
{
	static string Welcome()
	{
		return EngineHost.FindPath("MainMenu/Helpers/textPlayer").SpriteTextGet();
	}

	[Fact]
	public void BootShowsSplashThenTheMenuWithTheDefaultName()
	{
		TestGame.Boot(seconds: 3f);
		foreach (string manager in new[] { "InventoryMgr", "InputMgr", "BundleMgr", "WindowMgr", "SoundMgr" })
		{
			// Each manager must be registered under MANAGERS; its name is the failure message.
			Assert.True(Reg.Cont("MANAGERS", manager), manager);
		}
		string log = TestGame.Log;
		Assert.True(log.IndexOf("Show window [Splash]") < log.IndexOf("Show window [MainMenu]"));
		Assert.Equal("Welcome, Stranger", Welcome());
		// No player yet: the menu goes on to the new-profile window.
		Assert.Contains("Show window [ProfileNew]", log);
	}

	static Process StartHost(string input)
	{
		// Runs the host as a child process with GAME_DIR and XDG_CONFIG_HOME set to the test's
		// folders, so it sees the same game and profiles; the input text is written to its
		// standard input as host commands.
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"");
		info.Environment["GAME_DIR"] = TestGame.Folder;
		info.Environment["XDG_CONFIG_HOME"] = TestGame.AppData;
		info.RedirectStandardInput = info.RedirectStandardOutput = true;
		Process host = Process.Start(info);
		host.StandardInput.Write(input);
		return host;
	}

	[Fact]
	public void ASecondCopyRaisesTheRunningOneAndQuits()
	{
		// Makes only the folders, since both copies here run as separate processes.
		TestGame.Boot(start: false);
		using (Process first = StartHost(""))
		{
			string line;
			// Reads the first copy's output until its settings are loaded, so it is running before
			// the second starts; a null line means its output has ended.
			while ((line = first.StandardOutput.ReadLine()) != null && !line.StartsWith("Settings loaded"))
			{
			}
			using (Process second = StartHost("wait 1\nwait 1\nquit\n"))
			{
				string output = second.StandardOutput.ReadToEnd();
				Assert.True(second.WaitForExit(60000));
				// The second copy must report raising the first one's window by its process id and
				// exit within 60 s, while the first keeps running.
				Assert.Contains("WinAPI: foreground window " + first.Id + "\n", output);
			}
			Assert.False(first.HasExited);
			// Closing standard input ends the first host's command stream, after which it must
			// exit.
			first.StandardInput.Close();
			Assert.True(first.WaitForExit(60000));
		}
	}

	[Fact]
	public void ThePauseFromTheHostReachesMainAndPause()
	{
		TestGame.Boot(seconds: 3f);
		List<string> heard = new List<string>();
		// Listeners without an object are global; they record the order of the two messages.
		Msg.AddListener("PauseEnable", () => heard.Add("on"));
		Msg.AddListener("PauseDisable", () => heard.Add("off"));
		Assert.True(WinAPI.hooked);
		Assert.False(Screen.showCursor);
		// Pause on stops audio and shows the system cursor; pause off resumes audio and hides it
		// again.
		TestGame.Do("pause on");
		Assert.True(AudioListener.pause);
		Assert.True(Screen.showCursor);
		TestGame.Do("pause off");
		Assert.False(AudioListener.pause);
		// The custom cursor is back.
		Assert.False(Screen.showCursor);
		Assert.Equal(new[] { "on", "off" }, heard);
	}

	[Fact]
	public void PauseOutlivesTheExtrasSwitchAndUnhooksAtQuit()
	{
		TestGame.Boot(seconds: 3f);
		// Ann is typed into the new-profile window and Extras is opened from the menu; by then
		// Splash is gone, but Pause still carries its component.
		TestGame.Do("type Ann", "key Return", "wait 2", "click MainMenu/Extras", "wait 2");
		Assert.Null(EngineHost.FindPath("Splash"));
		Assert.NotNull(EngineHost.FindPath("Pause").GetComponent<Pause>());
		EngineHost.Quit();
		Assert.False(WinAPI.hooked);
	}

	[Fact]
	public void QuitFromTheMenuOpensTheSurveyPage()
	{
		TestGame.Boot(game =>
		{
			string settings = Path.Combine(game, "Load", "Plists", "Settings.xml");
			// The survey is enabled in Settings and Survey.txt gets two lines; the player is
			// written to a separate Survey profiles folder.
			File.WriteAllText(settings, File.ReadAllText(settings).Replace("<key>Survey</key><false/>", "<key>Survey</key><true/>"));
			File.WriteAllText(Path.Combine(game, "Survey.txt"), "http://localhost/survey\nsecond line\n");
			TestGame.MakePlayer("Loc_01", true, Path.Combine(TestGame.Profiles, "Survey"));
		}, 3f);
		TestGame.Do("click MainMenu/Exit");
		Assert.True(EngineHost.QuitRequested);
		Assert.Contains("http://localhost/survey", TestGame.Log);
		// Only the first line of Survey.txt is used as the survey URL.
		Assert.DoesNotContain("second line", TestGame.Log);
	}

	[Fact]
	public void WindowedStartIsFourByThreeWithTheCamerasCached()
	{
		TestGame.Boot();
		Assert.Equal(800, Screen.width);
		Assert.Equal(600, Screen.height);
		Assert.Equal("Main Camera", Scr.cam.name);
		Assert.Equal("Back Camera", Scr.backCam.name);
		Assert.Same(Scr.cam, Reg.Get<Camera>("COMMON", "Camera"));
		Matrix4x4 m = Scr.cam.projectionMatrix;
		// A 4:3 aspect at 800x600 means the horizontal scale m[0,0] equals 0.75 times the vertical
		// m[1,1].
		Assert.Equal(m[1, 1] * 0.75f, m[0, 0], 5);
		Assert.False(Scr.backCam.enabled);
	}

	[Fact]
	public void MessagesReachBothListenerKindsPerChannelAndStopWhenRemoved()
	{
		TestGame.Boot();
		GameObject a = new GameObject("a"), b = new GameObject("b");
		List<string> heard = new List<string>();
		MsgDelegate1 one = p => heard.Add("one:" + p);
		MsgDelegate0 none = () => heard.Add("none");
		Msg.AddListener(a, "Ping", one);
		Msg.AddListener(a, "Ping", none);
		// A listener that removes another during the call does not cut that call short.
		Msg.AddListener(a, "Ping", (MsgDelegate0)(() => Msg.RemoveListener(a, "Ping", none)));
		// Calls aimed at another object, or at the channel without an object, reach none of a's
		// listeners; only the call on a yields one:3 and then none.
		Msg.Call(b, "Ping", 1);
		Msg.Call("Ping", 2);
		Msg.Call(a, "Ping", 3);
		Assert.Equal(new[] { "one:3", "none" }, heard);
		// Only the remover is left on a, and it adds nothing; a name with no listeners does
		// nothing.
		Msg.RemoveListener(a, "Ping", one);
		Msg.Call(a, "Ping", 4);
		Msg.Call(a, "Nobody", 5);
		Assert.Equal(2, heard.Count);
	}

	[Fact]
	public void ActionArgumentsKeepParenthesesTogetherAndPairsApart()
	{
		TestGame.Boot(game => TestGame.MakePlayer("Loc_01", true), 3f);
		BaseWindowControl menu = WindowMgr.GetWindowControl("MainMenu");
		Hashtable got = null;
		Msg.AddListener(menu.gameObject, "Probe", (MsgDelegate1)(p => got = (Hashtable)p));
		// Actions split on semicolons: a parenthesised argument stays one string with its
		// parentheses dropped, key=value items go to Pairs, and the sender is passed along, while
		// the Player action sets Difficulty to 2.
		ActionRunner.Run("Call: Probe, (a, b), x=1; Player: Difficulty, 2", menu);
		Assert.Equal("a, b", got["StringParameter1"]);
		Assert.False(got.ContainsKey("StringParameter2"));
		Assert.Equal("1", ((Hashtable)got["Pairs"])["x"]);
		Assert.Same(menu, got["Sender"]);
		Assert.Equal(2, Reg.Get<int>("PLAYER", "Difficulty"));
		// SplitTop trims items, keeps parenthesised groups whole and drops empty items.
		Assert.Equal(new List<string> { "x", "(y, z)", "w" }, BaseActionsParser.SplitTop(" x ,(y, z),, w", ','));
	}

	[Fact]
	public void WindowWakesParkedThenGetsItsConfigThenShows()
	{
		TestGame.Boot(game => TestGame.MakePlayer("Loc_01", true), 3f);
		// Prepare leaves the window parked at the hide position.
		WindowMgr.GetInstance().Prepare("Splash");
		EngineHost.Run(0.5f);
		GameObject splash = WindowMgr.GetWindowControl("Splash").gameObject;
		Assert.Equal(WindowMgr.hidePos.y, splash.transform.position.y);
		List<string> order = new List<string>();
		// Records the window's y as each message arrives: the config is applied while the window
		// is still parked, and the complete message arrives once it is at 0.
		Msg.AddListener(splash, "SetFromConfig", () => order.Add("config@" + splash.transform.position.y));
		Msg.AddListener(splash, "ShowWindowComplete", () => order.Add("shown@" + splash.transform.position.y));
		WindowMgr.GetInstance().Show("Splash");
		EngineHost.Run(0.2f);
		Assert.True(WindowMgr.GetInstance().showInProgress);
		EngineHost.Run(1f);
		Assert.Equal(new[] { "config@" + WindowMgr.hidePos.y, "shown@0" }, order);
	}

	[Fact]
	public void StoppedInputLetsOnlyTheListedControlsThrough()
	{
		TestGame.Boot(game => TestGame.MakePlayer("Loc_01", true), 3f);
		GameObject menu = WindowMgr.GetWindowControl("MainMenu").gameObject;
		int presses = 0;
		Msg.AddListener(menu, "PreparePlayTransition", () => presses++);
		// StopInputAllow with no list blocks every control; the Ex form lets only the named
		// controls through, so Play passes only once it is listed.
		Msg.Call("StopInputAllow");
		TestGame.Do("click MainMenu/Play");
		Assert.Equal(0, presses);
		Msg.Call("StopInputAllowEx", new List<string> { "Exit" });
		TestGame.Do("click MainMenu/Play");
		Assert.Equal(0, presses);
		Msg.Call("StopInputAllowEx", new List<string> { "Play" });
		TestGame.Do("click MainMenu/Play");
		Assert.Equal(1, presses);
	}
}
