using System.Collections;
using ObteRia;
using UnityEngine;
using Xunit;

public class MiniGame2Tests
{
	static Hashtable Saved(string window)
	{
		return (Hashtable)((Hashtable)Reg.GetSection("OBJECTS")[window])["Saved"];
	}

	static bool Solved(string window)
	{
		return Reg.Get<bool>("PLAYER", window + "_Solved");
	}

	// Continues a saved game in the window; Play is pressed again if the menu was not ready for the first press.
	static void Start(string window)
	{
		TestGame.Continue(window);
		Play(window);
	}

	static void Play(string window)
	{
		if (WindowMgr.GetCurrentWindowControl() == null || WindowMgr.GetCurrentWindowControl().iName != window)
		{
			TestGame.Do("wait 1", "click MainMenu/Play", "wait 2");
		}
		Assert.Equal(window, WindowMgr.GetCurrentWindowControl().iName);
	}

	// The game restarts with the same profile and goes on in the last window.
	static void Resume(string window)
	{
		TestGame.Boot(keepProfiles: true);
		TestGame.Do("click MainMenu/Play", "wait 2");
		Play(window);
	}

	static void Drag(string path, float x, float y, float toX, float toY)
	{
		TestGame.Do("mouse " + x + " " + y, "down " + path, "wait 0.1", "mouse " + toX + " " + toY, "wait 0.2", "up", "wait 0.3");
	}

	static float Y(string path)
	{
		return GameObject.Find(path).transform.localPosition.y;
	}

	static void NoErrors()
	{
		// Sounds other parts own may still be missing.
		foreach (string line in TestGame.Log.Split('\n'))
		{
			Assert.True(!line.StartsWith("Error:") || line.StartsWith("Error: Error loading audio"), line);
		}
	}

	[Fact]
	public void PlummetsSnapToRopeHeightsAndSolveAtTheirMarks()
	{
		Start("Loc_67_zoom1");
		Assert.Equal(376f, Y("Loc_67_zoom1/Plummet1"));
		// A release between heights snaps to the nearest one; a release on another plummet leaves the drag alone.
		Drag("Loc_67_zoom1/Plummet1Ctrl", 400, 376, 400, 430);
		Assert.Equal(436f, Y("Loc_67_zoom1/Plummet1"));
		Assert.Equal(new ArrayList { 2, 2, 2, 0 }, (ArrayList)Saved("Loc_67_zoom1")["Places"]);
		Assert.False(Solved("Loc_67_zoom1"));

		Resume("Loc_67_zoom1");
		Assert.Equal(436f, Y("Loc_67_zoom1/Plummet1"));
		Assert.Equal(436f, Y("Loc_67_zoom1/Plummet2"));
		Drag("Loc_67_zoom1/Plummet2Ctrl", 480, 436, 480, 412);
		Assert.Equal(406f, Y("Loc_67_zoom1/Plummet2"));
		Drag("Loc_67_zoom1/Plummet3Ctrl", 560, 436, 560, 380);
		Assert.False(Solved("Loc_67_zoom1"));
		Drag("Loc_67_zoom1/Plummet4Ctrl", 640, 376, 640, 400);
		Assert.Equal(new ArrayList { 2, 1, 0, 1 }, (ArrayList)Saved("Loc_67_zoom1")["Places"]);
		Assert.True(Solved("Loc_67_zoom1"));
		NoErrors();
	}
}
