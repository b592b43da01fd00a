/*
 * Drives the booted game through its menu windows by scripted input and checks the resulting
 * window, registry values, saved profile files, meshes and audio channels. Tests build on the
 * chained setups FirstStart, NewPlayer and Continue, which reboot the game, so each test begins
 * from a fresh boot. Some tests reboot with keepProfiles to prove that what a session wrote to
 * disk is read back on the next start. Each test is a separate sequence of TestGame commands, and
 * NoErrors scans the whole session log, so it covers everything done since the last boot.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using ObteRia;
using UnityEngine;
using Xunit;

public class MenuTests
{
	// A first start: no player yet, the menu sends the player to ProfileNew.
	static void FirstStart()
	{
		TestGame.Boot(seconds: 3f);
		Assert.Equal("ProfileNew", WindowMgr.GetInstance().currWindowName);
	}

	// A first start with the player "Ann" typed in and the menu shown again.
	static void NewPlayer()
	{
		FirstStart();
		TestGame.Do("type Ann", "key Return", "wait 2");
	}

	// A saved player "T" whose last window is the one given (FirstRun over), Play pressed in the menu.
	static void Continue(string window, int finish = 0)
	{
		// The callback runs before the game starts and edits the saved player file so its Finish
		// value becomes the given one; the Replace only takes effect where the file holds exactly
		// Finish 0.
		TestGame.Continue(window, game =>
		{
			string player = Path.Combine(TestGame.Profiles, "Players", "_1_0054.xml");
			File.WriteAllText(player, File.ReadAllText(player)
				.Replace("<key>Finish</key><integer>0</integer>", "<key>Finish</key><integer>" + finish + "</integer>"));
		});
	}

	static GameObject Find(string path)
	{
		return EngineHost.FindPath(path);
	}

	static AudioSource Channel(string player)
	{
		GameObject go = Find(player);
		// Returns null when the channel object is gone, which later tests use to prove the menu's
		// music and ambient players were removed.
		return go != null ? go.GetComponent<AudioSource>() : null;
	}

	static Hashtable ConfigFile()
	{
		Hashtable config = new Hashtable();
		// Load returns a message string, and the assertion demands an empty one, so a config that
		// fails to parse stops the test here instead of yielding an empty table.
		Assert.Equal("", PList.Load(Path.Combine(TestGame.Profiles, "Config.xml"), config));
		return config;
	}

	static void NoErrors()
	{
		Assert.DoesNotContain("Error:", TestGame.Log);
	}

	[Fact]
	public void TypedNameCreatesThePlayerAndTheMenuGreetsThem()
	{
		FirstStart();
		// The game runs under a locale whose thousands separator is '.'.
		CultureInfo locale = CultureInfo.CurrentCulture;
		// Switching to de-DE makes any culture-dependent number formatting during name entry and
		// saving use '.' for thousands; the original culture is put back right after.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		// "An", a Backspace and "nn!" leave "Ann", because the field drops the '!' and the
		// Backspace removed one 'n'.
		TestGame.Do("type An", "key Backspace", "type nn!", "key Return", "wait 2");
		CultureInfo.CurrentCulture = locale;
		string players = Path.Combine(TestGame.Profiles, "Players");
		Assert.True(File.Exists(Path.Combine(players, "_1_0041006E006E.xml")));
		Assert.True(File.Exists(Path.Combine(players, "1", "Objects.xml")));
		Assert.Equal("Ann", Plr.GetActive());
		Assert.Equal("MainMenu", WindowMgr.GetInstance().currWindowName);
		// The greeting is built in the sprite font: one quad a character, fully opaque.
		GameObject text = Find("MainMenu/Helpers/textPlayer");
		Assert.Equal("Welcome, Ann", text.SpriteTextGet());
		// Four vertices per quad: "Welcome, Ann" has 12 characters, so the mesh must hold 48
		// vertices.
		Assert.Equal(4 * "Welcome, Ann".Length, text.GetComponent<MeshFilter>().mesh.vertices.Length);
		Assert.Equal(1f, text.GetComponent<SpriteTextMesh>().VertexColor.a);
		// Each glyph of the font table is half a character size wide.
		Assert.Equal("Welcome, Ann".Length * 0.5f * text.GetComponent<SpriteTextMesh>().CharacterSize, text.GetComponent<SpriteTextMesh>().TextWidth);
		NoErrors();
	}

	[Fact]
	public void NameFieldTakesLettersAndDigitsUpToItsLimitAndRefusesEmptyOrTakenNames()
	{
		FirstStart();
		// Return on an empty field must create no player and leave ProfileNew open.
		TestGame.Do("key Return", "wait 1");
		Assert.Equal("", Plr.GetActive());
		Assert.Equal("ProfileNew", WindowMgr.GetInstance().currWindowName);
		TestGame.Do("type a b-c.1234567890XYZ", "wait 0.5");
		TextInputInterfaceControl name = Find("ProfileNew/Name").GetComponent<TextInputInterfaceControl>();
		// Spaces, '-' and '.' are dropped, and the field stops at 12 characters, so "a
		// b-c.1234567890XYZ" gives "abc" plus the digits 1 to 9, and "0XYZ" is cut off.
		Assert.Equal("abc123456789", name.inputText);

		// A second player of the same name (any case) is refused; another name takes slot 2.
		TestGame.Do("key Return", "wait 2");
		// ProfileNew is opened directly, because after the first player exists the game leaves it
		// for the menu.
		WindowMgr.GetInstance().Show("ProfileNew");
		// The same letters in upper case count as a taken name, so Ok keeps the window and the
		// first player stays active.
		TestGame.Do("wait 1", "type ABC123456789", "click ProfileNew/Ok", "wait 1");
		Assert.Equal("ProfileNew", WindowMgr.GetInstance().currWindowName);
		Assert.Equal("abc123456789", Plr.GetActive());
		// Replacing the last digit with 0 makes a distinct name, and it becomes active while
		// names[0] still holds the first player.
		TestGame.Do("key Backspace", "type 0", "click ProfileNew/Ok", "wait 2");
		Assert.Equal("ABC123456780", Plr.GetActive());
		Assert.Equal("abc123456789", Plr.names[0]);
		Assert.True(File.Exists(Path.Combine(TestGame.Profiles, "Players", "1_006100620063003100320033003400350036003700380039.xml")));
	}

	[Fact]
	public void PlayGoesToDifficultyConfirmReplayOrTheLastWindow()
	{
		NewPlayer();
		TestGame.Do("click MainMenu/Play", "wait 2");
		Assert.Equal("Difficulty", WindowMgr.GetInstance().currWindowName);
		// On a player's first Play the Console window is not created yet.
		Assert.Null(WindowMgr.GetWindowControl("Console"));

		// A Finish of 1 marks a completed game, so Play asks to confirm a replay; with Finish 0 it
		// resumes the saved last window.
		Continue("Options", 1);
		Assert.Equal("ConfirmReplay", WindowMgr.GetInstance().currWindowName);

		Continue("Options");
		Assert.Equal("Options", WindowMgr.GetInstance().currWindowName);
		// After the first run the Console is prepared with the scene.
		Assert.NotNull(WindowMgr.GetWindowControl("Console"));
	}

	[Fact]
	public void DifficultyCyclesWithItsTriggerAndGoesOn()
	{
		NewPlayer();
		TestGame.Do("click MainMenu/Play", "wait 2");
		BaseMasterInterfaceControl normal = (BaseMasterInterfaceControl)WindowMgr.GetWindowControl("Difficulty").GetInterfaceControl("Normal");
		Assert.False(normal.interfaceEnabled);
		TestGame.Do("click Difficulty/Next", "wait 0.5");
		// One step from Casual (0) gives 1, and the Normal control lights only at that level.
		Assert.Equal(1, Reg.Get<int>("PLAYER", "Difficulty"));
		Assert.True(normal.interfaceEnabled);
		TestGame.Do("click Difficulty/Next", "click Difficulty/Next", "wait 0.5");
		// Three steps from Casual wrap round to it; the count is kept in the player's objects.
		Assert.Equal(0, Reg.Get<int>("PLAYER", "Difficulty"));
		Assert.False(normal.interfaceEnabled);
		Hashtable objects = new Hashtable();
		PList.Load(Path.Combine(TestGame.Profiles, "Players", "1", "Objects.xml"), objects);
		Assert.Equal(1, (int)((Hashtable)((Hashtable)((Hashtable)((Hashtable)objects["Difficulty"])["Controls"])["Level"])["Saved"])["Count"]);
		// One more step makes the level 1 again, and the reboot shows that value was saved.
		TestGame.Do("click Difficulty/Next", "click Difficulty/Start", "wait 0.2");
		Assert.Contains("Show window [Intro]", TestGame.Log);
		TestGame.Boot(keepProfiles: true);
		Assert.Equal(1, Reg.Get<int>("PLAYER", "Difficulty"));

		// A disabled trigger takes no step and keeps its saved count.
		TestGame.Continue("Difficulty", game => TestGame.EditObjects(s => s.Replace("<string>Switch</string>", "<string>Switch</string><key>Enabled</key><false/>")));
		TestGame.Do("click Difficulty/Next", "wait 0.5");
		objects = new Hashtable();
		PList.Load(Path.Combine(TestGame.Profiles, "Players", "1", "Objects.xml"), objects);
		Assert.Equal(1, (int)((Hashtable)((Hashtable)((Hashtable)((Hashtable)objects["Difficulty"])["Controls"])["Level"])["Saved"])["Count"]);
	}

	[Fact]
	public void AReplayAtExpertTakesTheHintAway()
	{
		Continue("Loc_05", 1);
		// Yes on ConfirmReplay leads to Difficulty, and two steps from Casual reach level 2, the
		// one asserted after Start.
		TestGame.Do("click ConfirmReplay/Yes", "wait 2", "click Difficulty/Next", "click Difficulty/Next", "wait 0.5");
		BaseMasterInterfaceControl hint = (BaseMasterInterfaceControl)WindowMgr.GetWindowControl("Console").GetInterfaceControl("Hint");
		Assert.True(hint.interfaceInteractive);
		TestGame.Do("click Difficulty/Start", "wait 0.5");
		Assert.Equal(2, Reg.Get<int>("PLAYER", "Difficulty"));
		// The Hint control stays interactive until Start commits level 2, so the level is applied
		// on Start, not on each step.
		Assert.False(hint.interfaceInteractive);
	}

	[Fact]
	public void ReplayStartsOverOrReturnsToTheMenu()
	{
		Continue("Options", 1);
		TestGame.Do("click ConfirmReplay/No", "wait 1");
		Assert.Equal("MainMenu", WindowMgr.GetInstance().currWindowName);
		// No returns to the menu without touching the finished state.
		Assert.Equal(1, Reg.Get<int>("PLAYER", "Finish"));
		TestGame.Do("click MainMenu/Play", "wait 2", "click ConfirmReplay/Yes", "wait 2");
		Assert.Equal("Difficulty", WindowMgr.GetInstance().currWindowName);
		TestGame.Boot(keepProfiles: true);
		// After Yes the reboot reads back a reset player: Finish 0, FirstRun set, and Loc_01 as
		// the last window.
		Assert.Equal(0, Reg.Get<int>("PLAYER", "Finish"));
		Assert.True(Reg.Get<bool>("PLAYER", "FirstRun"));
		Assert.Equal("Loc_01", Reg.Get<string>("PLAYER", "LastWindow"));
	}

	[Fact]
	public void DraggingASliderSetsTheSavedAndPlayingVolume()
	{
		NewPlayer();
		Assert.Equal(0.7f, Channel("AmbientPlayer").volume, 3);
		TestGame.Do("click MainMenu/Options", "wait 1", "down Options/Sound", "mouse 700 450", "mouse 450 450", "up", "wait 0.5");
		// The track's middle 250 pixels run from x 387 to 637.
		Assert.Equal(0.252f, Reg.Get<float>("CONFIG", "SndEffect"), 3);
		Assert.Equal(0.252f, (float)ConfigFile()["SndEffect"], 3);
		Assert.Equal(0.252f, Channel("AmbientPlayer").volume, 3);
		Assert.Equal(450f, Find("Options/Sound/Marker").transform.position.x, 3);
		// The Sound slider leaves the music channel at its earlier 0.7.
		Assert.Equal(0.7f, Channel("MusicPlayer").volume, 3);

		TestGame.Do("down Options/Music", "mouse 100 350", "up", "wait 0.5");
		// x 100 lies left of the track, so the value clamps to 0 and the marker stops at the track
		// start, 387.
		Assert.Equal(0f, (float)ConfigFile()["SndMusic"]);
		Assert.Equal(0f, Channel("MusicPlayer").volume);
		Assert.Equal(387f, Find("Options/Music/Marker").transform.position.x, 3);
		TestGame.Do("click Options/Back", "wait 1");
		Assert.Equal("MainMenu", WindowMgr.GetInstance().currWindowName);
		NoErrors();
		// After a restart the sliders show the saved volumes.
		TestGame.Boot(seconds: 3f, keepProfiles: true);
		TestGame.Do("click MainMenu/Options", "wait 1");
		Assert.Equal(0.252f, ((SliderInterfaceControl)WindowMgr.GetWindowControl("Options").GetInterfaceControl("Sound")).Get(), 3);
		Assert.Equal(450f, Find("Options/Sound/Marker").transform.position.x, 3);
		Assert.Equal(387f, Find("Options/Music/Marker").transform.position.x, 3);
	}

	[Fact]
	public void CoreSoundsLoadAndPlayOnTheirChannels()
	{
		NewPlayer();
		Hashtable sounds = Reg.GetSection("SOUNDS");
		// There are 25 sound entries, the same number the leak counter reports for audio clips in
		// the cheat test.
		Assert.Equal(25, sounds.Count);
		foreach (SoundElement se in sounds.Values)
		{
			Assert.NotNull(se.snd);
			Assert.True(se.size > 0);
		}
		Assert.True(SoundMgr.IsMusicPlayed("Musics/MusicMenu"));
		Assert.True(SoundMgr.IsSoundPlayed("Ambients/RainWind"));
		Assert.True(Channel("MusicPlayer").isPlaying && Channel("MusicPlayer").loop);

		// A press plays its sound on a temporary player, gone when the clip has ended; Play leaves
		// the menu, and music and ambient stop.
		TestGame.Do("down MainMenu/Play");
		GameObject player = FindSoundPlayer();
		Assert.Equal("ButtonPressed", player.GetComponent<AudioSource>().clip.name);
		Assert.Equal(0.7f, player.GetComponent<AudioSource>().volume, 3);
		TestGame.Do("up", "wait 0.6");
		// Unity overloads == so a destroyed GameObject compares equal to null; Assert.Null would
		// fail here because the C# reference itself is still set.
		Assert.True(player == null);
		Assert.Null(Channel("MusicPlayer"));
		Assert.Null(Channel("AmbientPlayer"));
		Assert.False(SoundMgr.IsMusicPlayed("Musics/MusicMenu"));
		NoErrors();
	}

	[Fact]
	public void MusicStoppedAndStartedInOneFramePlaysOn()
	{
		// The menu's show stops the music and the ambient and starts its own; it shows again once the
		// player is made.
		TestGame.Boot(game =>
		{
			string objects = Path.Combine(game, "Load", "Plists", "Objects.xml");
			// Putting a bare "Music;" and "Ambient;" before each start makes the menu stop and
			// restart the same tracks within one show.
			File.WriteAllText(objects, File.ReadAllText(objects).Replace("Music: Musics/MusicMenu; Ambient: Ambients/RainWind",
				"Music; Music: Musics/MusicMenu; Ambient; Ambient: Ambients/RainWind"));
		}, 3f);
		TestGame.Do("type Ann", "key Return", "wait 2");
		Assert.True(Channel("MusicPlayer").isPlaying);
		Assert.True(Channel("AmbientPlayer").isPlaying);
		NoErrors();
	}

	static GameObject FindSoundPlayer()
	{
		// Only root objects are searched, and only a SoundPlayer whose clip is ButtonPressed
		// matches, so other temporary players are ignored.
		foreach (GameObject go in EngineHost.Roots)
		{
			if (go.name.StartsWith("SoundPlayer") && go.GetComponent<AudioSource>() != null && go.GetComponent<AudioSource>().clip != null
				&& go.GetComponent<AudioSource>().clip.name == "ButtonPressed")
			{
				return go;
			}
		}
		return null;
	}

	[Fact]
	public void CheatKeyPlugsAndUnplugsTheDebugTools()
	{
		TestGame.Boot(seconds: 3f);
		GameObject main = Find("Main");
		TestGame.Do("key F9", "wait 1.5");
		Assert.True(Reg.GetCheatMode());
		Assert.True(Reg.GetEditMode());
		Assert.NotNull(main.GetComponent<GameEditor>());
		// The precision of 1 lets the measured rate differ from 60 in the first decimal only.
		Assert.Equal(60f, FPS.GetFPS(), 1);
		DetectLeaks leaks = main.GetComponent<DetectLeaks>();
		TestGame.Do("key LeftControl+BackQuote", "wait 1.1");
		Assert.True(leaks.collectCounts);
		Assert.StartsWith("25/", leaks.cntrs.countAudioClips);
		Assert.StartsWith("3/", leaks.cntrs.countAssetBundles);

		// A second F9 turns cheat mode off and removes each debug component added to Main,
		// including DetectLeaks.
		TestGame.Do("key F9", "wait 0.2");
		Assert.False(Reg.GetCheatMode());
		Assert.Null(main.GetComponent<FPS>());
		Assert.Null(main.GetComponent<GameEditor>());
		Assert.Null(main.GetComponent<DetectLeaks>());
		Assert.False(Reg.GetEditMode());
		NoErrors();
	}

	[Fact]
	public void CheatKeyDoesNothingWithoutDebug()
	{
		TestGame.Boot(game =>
		{
			string settings = Path.Combine(game, "Load", "Plists", "Settings.xml");
			// With Debug set to false in Settings.xml, F9 must leave cheat mode off and add no FPS
			// component.
			File.WriteAllText(settings, File.ReadAllText(settings).Replace("<key>Debug</key><true/>", "<key>Debug</key><false/>"));
		}, 3f);
		TestGame.Do("key F9", "wait 1");
		Assert.False(Reg.GetCheatMode());
		Assert.Null(Find("Main").GetComponent<FPS>());
	}
}
