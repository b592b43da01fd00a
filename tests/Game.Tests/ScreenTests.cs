/*
 * Checks the game's windows end to end. Each test boots a fresh copy of the game through TestGame
 * and reaches a window, either by showing it directly or by pressing Play with a saved player. It
 * then drives the window with host commands such as click and wait, and reads scene objects,
 * interface controls, registry values and the saved profile files. The helpers share _mark, the
 * log length taken right after boot, so NoErrors looks only at lines logged from that point on.
 * _before holds the window that was current before Extras opened, so a test can check that Close
 * returns there.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using ObteRia;
using UnityEngine;
using Xunit;

public class ScreenTests
{

	/// <summary>
	/// Shows the window through the window manager, then advances the engine by the given seconds
	/// so the show transition can finish before the test reads anything; the default is one second.
	/// </summary>
	static void Open(string window, float seconds = 1f)
	{
		WindowMgr.GetInstance().Show(window);
		TestGame.Do("wait " + seconds);
	}

	static string Current
	{
		get { return WindowMgr.GetCurrentWindowControl().iName; }
	}

	/// <summary>
	/// Finds a named control inside a window and casts it so interfaceEnabled and
	/// interfaceInteractive can be read; the cast throws if the control is of another kind.
	/// </summary>
	static BaseMasterInterfaceControl Control(string window, string name)
	{
		return (BaseMasterInterfaceControl)WindowMgr.GetWindowControl(window).GetInterfaceControl(name);
	}

	static GameObject Go(string path)
	{
		return GameObject.Find(path);
	}

	/// <summary>
	/// The object at the path must exist and carry a SpriteTextMesh.
	/// </summary>
	static string Text(string path)
	{
		return Go(path).GetComponent<SpriteTextMesh>().Text;
	}

	static int _mark;
	static string _before;

	/// <summary>No errors logged since the window under test was reached.</summary>
	static void NoErrors()
	{
		// Fails if any line logged since _mark contains "Error:".
		Assert.DoesNotContain(TestGame.Log.Substring(_mark).Split('\n'), l => l.Contains("Error:"));
	}

	/// <summary>A saved player "T" whose last window is the one given, past the main menu.</summary>
	static void Continue(string window, Action<string> prepare = null)
	{
		// The profile is written before the engine runs three seconds, so the main menu is up
		// before Play is pressed; prepare runs after MakePlayer, so it can edit the files
		// MakePlayer just wrote.
		TestGame.Boot(game =>
		{
			TestGame.MakePlayer(window, false);
			if (prepare != null)
			{
				prepare(game);
			}
		}, 3f);
		// The mark is taken before Play is pressed, so errors raised while the saved window loads
		// are counted by NoErrors.
		_mark = TestGame.Log.Length;
		TestGame.Do("click MainMenu/Play", "wait 2");
	}

	static void Boot(Action<string> prepare = null)
	{
		TestGame.Boot(prepare, 3f);
		_mark = TestGame.Log.Length;
	}

	/// <summary>A saved player and the Extras window shown.</summary>
	static void OpenExtras(Action<string> prepare = null)
	{
		// Extras opens on top of Loc_01; the window current at that moment is recorded first.
		Continue("Loc_01", prepare);
		_before = Current;
		Open("Extras");
	}

	static Hashtable SavedObjects()
	{
		Hashtable objects = new Hashtable();
		// The assertion requires PList.Load to return an empty string while it fills the table
		// from the player's saved Objects.xml.
		Assert.Equal("", PList.Load(Path.Combine(TestGame.Profiles, "Players", "1", "Objects.xml"), objects));
		return objects;
	}

	static int Puffs()
	{
		// Counts the direct children of Samuel's magnifier named as CigarPuffMini clones; each
		// smoke cycle adds one, so the count tracks how many cycles have run.
		return Control("Loc_01", "Magnify_Samuel").transform.Cast<Transform>().Count(t => t.name == "CigarPuffMini(Clone)");
	}

	[Fact]
	public void GhostLeavesSamuelAppearsAndTheStateIsSaved()
	{
		Continue("Loc_01");
		// The first visit locks the console except Menu.
		Assert.False(Control("Console", "Hint").interfaceInteractive);
		Assert.True(Control("Console", "Menu").interfaceInteractive);
		Assert.False(Control("Loc_01", "Magnify_Samuel").interfaceEnabled);

		// The apparition answers a click on its box and calls back after about 7 s.
		TestGame.Do("click Loc_01/Ghost", "mouse 260 400", "click Loc_01/back", "wait 7.5", "wait 6");
		Assert.True(Control("Console", "Hint").interfaceInteractive);
		Assert.False(Control("Loc_01", "Ghost").interfaceEnabled);
		Assert.True(Control("Loc_01", "Magnify_Samuel").interfaceInteractive);
		Assert.True(Control("Loc_01", "SamuelHand").interfaceInteractive);
		Assert.Equal(1000f, Control("Loc_01", "Ghost").transform.localPosition.y, 1);
		Assert.NotNull(Go("Loc_01/Magnify_Samuel/GhostAway(Clone)"));
		// The saved Objects.xml holds, per window, a Controls table of per-control dicts, and the
		// Enabled flags are already written without any save step in the test.
		Hashtable controls = (Hashtable)((Hashtable)SavedObjects()["Loc_01"])["Controls"];
		Assert.False((bool)((Hashtable)controls["Ghost"])["Enabled"]);
		Assert.True((bool)((Hashtable)controls["Magnify_Samuel"])["Enabled"]);
		NoErrors();

		// Back in a later session the ghost stays gone and the console stays free.
		TestGame.Boot(seconds: 3f, keepProfiles: true);
		TestGame.Do("click MainMenu/Play", "wait 2");
		Assert.Equal("Loc_01", Current);
		Assert.False(Control("Loc_01", "Ghost").interfaceEnabled);
		Assert.True(Control("Console", "Hint").interfaceInteractive);
		Assert.True(Control("Loc_01", "Magnify_Samuel").interfaceEnabled);
	}

	[Fact]
	public void SamuelSmokesEveryNineAndAHalfSecondsWithoutStackingLoops()
	{
		Continue("Loc_01");
		Assert.Equal(0, Puffs());
		// One second after the ghost sequence the first puff is there and the hand anchor is
		// turned to 340 degrees.
		TestGame.Do("click Loc_01/Ghost", "mouse 260 400", "click Loc_01/back", "wait 7.5", "wait 1");
		Assert.Equal(1, Puffs());
		Assert.Equal(340f, Go("Loc_01/SamuelHandAnchor").transform.eulerAngles.z, 1);
		// Nine more seconds cross one 9.5 s period, giving exactly one more puff; a second loop
		// running beside the first would give more.
		TestGame.Do("wait 9");
		Assert.Equal(2, Puffs());
		// Leaving and coming back restarts the one loop.
		TestGame.Do("click Loc_01/ToLoc05", "wait 1", "click Loc_05/ToLoc01", "wait 1");
		// Coming back gives one puff at once and exactly one more nine seconds later, so the
		// earlier loop did not keep running.
		Assert.Equal(3, Puffs());
		TestGame.Do("wait 9");
		Assert.Equal(4, Puffs());
		NoErrors();
	}

	[Fact]
	public void LocationsFiveAndSixHaveTheirScriptsAndAreRemembered()
	{
		Continue("Loc_05");
		Assert.Equal("Loc_05", Current);
		Assert.NotNull(Go("Loc_05").GetComponent<Loc05Actions>());
		Assert.NotNull(Go("Loc_05/fx").GetComponent<Loc_05_FX>());
		TestGame.Do("click Loc_05/ToLoc06", "wait 1");
		Assert.Equal("Loc_06", Current);
		Assert.NotNull(Go("Loc_06").GetComponent<Loc06Actions>());
		// Moving to Loc_06 stores it as the player's LastWindow in the registry.
		Assert.Equal("Loc_06", Reg.Get<string>("PLAYER", "LastWindow"));
		TestGame.Do("click Loc_06/ToLoc05", "wait 1");
		Assert.Equal("Loc_05", Current);
		NoErrors();
	}

	static string ShownPage()
	{
		// The two text pages cross-fade, so the one with the higher alpha is on screen; at equal
		// alpha the second page is taken.
		GameObject a = Go("Help/Helpers/textPage1"), b = Go("Help/Helpers/textPage2");
		return Sprt.GetAlpha(a) > Sprt.GetAlpha(b) ? Text("Help/Helpers/textPage1") : Text("Help/Helpers/textPage2");
	}

	[Fact]
	public void HelpPagesWrapAroundAndStartAtTheSavedPage()
	{
		Boot();
		Open("Help");
		Assert.Equal(Reg.GetText("Help", "Page1"), ShownPage());
		// Prev from page 1 wraps to page 4, and two Next from there go to 1, then 2.
		TestGame.Do("click Help/Prev", "wait 1");
		Assert.Equal(Reg.GetText("Help", "Page4"), ShownPage());
		TestGame.Do("click Help/Next", "wait 1", "click Help/Next", "wait 1");
		Assert.Equal(Reg.GetText("Help", "Page2"), ShownPage());
		NoErrors();

		Boot();
		((Hashtable)((Hashtable)Reg.GetSection("OBJECTS")["Help"])["Saved"])["CurrentPage"] = 3;
		Open("Help");
		Assert.Equal(Reg.GetText("Help", "Page3"), ShownPage());
	}

	[Fact]
	public void CreditsScrollRestartAtTheEndAndHide()
	{
		Boot();
		Open("Info", 3f);
		Mesh m = Go("Info/creditsBack").GetComponent<MeshFilter>().mesh;
		// One row of the 1600-row credits texture is 1/1600 in UV units.
		float texel = 1f / 1600f;
		// uv2[2].y serves as the scroll position; it starts up to 60 rows below zero and falls 20
		// to 60 rows per second.
		float top = m.uv2[2].y;
		Assert.InRange(top, -60 * texel, 0f);
		Assert.Equal(1f, Sprt.GetAlpha(Go("Info/creditsBack")));
		TestGame.Do("wait 1");
		Assert.InRange(top - m.uv2[2].y, 20 * texel, 60 * texel);
		// The 1600 rows end 1200 below the window: fade out, start over at row 20.
		float min = top;
		bool restarted = false;
		// Polls once a second for up to 90 s, keeping the lowest value, until the coordinate jumps
		// above zero, which marks the restart.
		for (int s = 0; s < 90 && !restarted; s++)
		{
			TestGame.Do("wait 1");
			min = Math.Min(min, m.uv2[2].y);
			restarted = m.uv2[2].y > 0f;
		}
		Assert.True(restarted);
		// The lowest point must lie near 1200 rows, with one row of slack below and 50 above.
		Assert.InRange(min, -1201 * texel, -1150 * texel);
		TestGame.Do("click Info/Close", "wait 1");
		// After Close the credits are hidden and the scroll is frozen: one more second leaves the
		// coordinate unchanged.
		float stopped = m.uv2[2].y;
		Assert.Equal(0f, Sprt.GetAlpha(Go("Info/creditsBack")));
		TestGame.Do("wait 1");
		Assert.Equal(stopped, m.uv2[2].y);
		NoErrors();
	}

	[Fact]
	public void ForumOpensTheUrlOfTheShortcutAndNothingWithoutIt()
	{
		Boot();
		Open("Info");
		TestGame.Do("click Info/Forum");
		// The URL comes from Load/Forum.url in the game folder; the second boot deletes that file,
		// and then no OpenURL may be logged.
		Assert.Contains("Application.OpenURL: https://forum.example.com/", TestGame.Log);

		TestGame.Boot(game => File.Delete(Path.Combine(game, "Load", "Forum.url")), 3f);
		// Set by hand because TestGame.Boot is called directly here.
		_mark = TestGame.Log.Length;
		Open("Info");
		TestGame.Do("click Info/Forum");
		Assert.DoesNotContain("Application.OpenURL", TestGame.Log);
		NoErrors();
	}

	static void NewPlayerIntro(Action<string> prepare = null)
	{
		Boot(prepare);
		// The new player is created and made active before Intro is shown, so FirstRun is still
		// true and the test can see the intro's end clear it.
		Plr.Create("Ann", 0);
		Plr.ChangeActive(0, false);
		Assert.True(Reg.Get<bool>("PLAYER", "FirstRun"));
		Open("Intro", 0.6f);
	}

	[Fact]
	public void IntroShowsSubtitlesThenSkipAfterFiveSecondsAndSkipOpensLoc01()
	{
		NewPlayerIntro();
		TestGame.Do("wait 1");
		// Timeline from the show: first subtitle at 1.6 s, second by 4.1 s, and Skip turns enabled
		// between 4.1 s and 6.1 s.
		Assert.Equal(Reg.GetText("Intro", "Intro1"), Text("Intro/2/textSpeak"));
		TestGame.Do("wait 2.5");
		Assert.Equal(Reg.GetText("Intro", "Intro2"), Text("Intro/2/textSpeak"));
		Assert.False(Control("Intro", "Skip").interfaceEnabled);
		TestGame.Do("wait 2");
		Assert.True(Control("Intro", "Skip").interfaceEnabled);

		// Skipping opens Loc_01 and clears FirstRun both in the registry and in the new player's
		// saved file under Players.
		TestGame.Do("click Intro/1/textSkip", "wait 1.5");
		Assert.Equal("Loc_01", Current);
		Assert.False(Reg.Get<bool>("PLAYER", "FirstRun"));
		Hashtable saved = new Hashtable();
		Assert.Equal("", PList.Load(Path.Combine(TestGame.Profiles, "Players", "_1_0041006E006E.xml"), saved));
		Assert.False((bool)saved["FirstRun"]);
		NoErrors();
	}

	[Fact]
	public void IntroClosesByItselfWhenTheVideoEnds()
	{
		NewPlayerIntro();
		// Without a skip, Intro is still current at 8.1 s and has given way to Loc_01 by 9.6 s,
		// when the video ends.
		TestGame.Do("wait 7.5");
		Assert.Equal("Intro", Current);
		TestGame.Do("wait 1.5");
		Assert.Equal("Loc_01", Current);
		Assert.False(Reg.Get<bool>("PLAYER", "FirstRun"));
		NoErrors();

		// With no video file the intro closes at once.
		NewPlayerIntro(game => File.Delete(Path.Combine(game, "Load", "Video", "Intro.ogv")));
		TestGame.Do("wait 1.5");
		Assert.Equal("Loc_01", Current);
		NoErrors();
	}

	[Fact]
	public void ExtrasViewersPageWithWrapAndCounters()
	{
		OpenExtras();
		TestGame.Do("click Extras/ConceptArt", "wait 0.5");
		// Concept art opens at 1/10 with no saved page, and Prev from the first item wraps to the
		// last.
		Assert.Equal("1/10", Text("Extras/ConceptArtSetText"));
		TestGame.Do("click Extras/ConceptArtPrev", "wait 0.5");
		Assert.Equal("10/10", Text("Extras/ConceptArtSetText"));
		// The material is kept so its mainTexture can be compared by reference across page turns.
		Material wall = Go("Extras/WallpapersPlane").renderer.material;
		TestGame.Do("click Extras/WallpapersPrev", "wait 0.5");
		Assert.Equal("6/6", Text("Extras/WallpapersSetText"));
		Texture last = wall.mainTexture;
		Assert.NotNull(last);
		TestGame.Do("click Extras/WallpapersNext", "wait 0.5");
		Assert.Equal("1/6", Text("Extras/WallpapersSetText"));
		Assert.NotSame(last, wall.mainTexture);
		// The neighbours stay loaded: back on 6 it is the same picture.
		TestGame.Do("click Extras/WallpapersPrev", "wait 0.5", "click Extras/ScreensaversNext", "wait 0.5");
		Assert.Same(last, wall.mainTexture);
		// Screensavers start at 1 of 3, so one Next gives 2/3.
		Assert.Equal("2/3", Text("Extras/ScreensaversSetText"));
		Assert.NotNull(Go("Extras/ScreensaversPlane").renderer.material.mainTexture);
		NoErrors();
	}

	[Fact]
	public void ExtrasStayLockedByTheLimitWhateverTheProgress()
	{
		OpenExtras(game =>
		{
			string players = Path.Combine(TestGame.Profiles, "Players");
			string file = Path.Combine(players, "_1_0054.xml");
			// The player file is rewritten as finished with OpenExtras set, and the same content
			// is copied into a PlayersCE folder, so both the SE and CE flags read as open; with
			// limit set, the content still stays locked.
			string finished = File.ReadAllText(file).Replace("<key>Finish</key><integer>0</integer>", "<key>Finish</key><integer>1</integer><key>OpenExtras</key><true/>");
			File.WriteAllText(file, finished);
			Directory.CreateDirectory(Path.Combine(TestGame.Profiles, "PlayersCE"));
			File.WriteAllText(Path.Combine(TestGame.Profiles, "PlayersCE", "1_0054.xml"), finished);
		});
		ExtrasActions extras = Go("Extras").GetComponent<ExtrasActions>();
		Assert.True(extras.openExtrasSE && extras.openExtrasCE && extras.limit);
		Assert.True(Plr.inCE);
		TestGame.Do("click Extras/ConceptArtSet", "wait 1");
		// Each locked item opens LockedCE, and its Ok returns to Extras.
		Assert.Equal("LockedCE", Current);
		TestGame.Do("click LockedCE/Ok", "wait 1", "click Extras/Play", "wait 1");
		Assert.Equal("LockedCE", Current);
		TestGame.Do("click LockedCE/Ok", "wait 1", "click Extras/Close", "wait 1");
		// Closing Extras clears inCE and goes back to the window recorded before Extras opened.
		Assert.False(Plr.inCE);
		Assert.Equal(_before, Current);
		NoErrors();
	}

	[Fact]
	public void ExtrasRestoreTheSavedConceptArtPage()
	{
		// Inserts a Saved dict with ConceptArt 4 into the Extras entry; the match depends on the
		// exact newline and tab layout after the Extras key.
		OpenExtras(game => TestGame.EditObjects(s => s.Replace("<key>Extras</key>\n\t<dict>",
			"<key>Extras</key>\n\t<dict>\n\t\t<key>Saved</key><dict><key>ConceptArt</key><integer>4</integer></dict>")));
		TestGame.Do("click Extras/ConceptArt", "wait 0.5");
		Assert.Equal("4/10", Text("Extras/ConceptArtSetText"));
		NoErrors();
	}
}
