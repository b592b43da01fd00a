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

	// Continues a saved game in the window.
	static void Start(string window, System.Action<string> prepare = null)
	{
		TestGame.Continue(window, prepare);
		Assert.Equal(window, WindowMgr.GetCurrentWindowControl().iName);
	}

	// The session so far was clean; the game restarts with the same profile and goes on in the last window.
	static void Resume(string window)
	{
		NoErrors();
		TestGame.Resume();
		Assert.Equal(window, WindowMgr.GetCurrentWindowControl().iName);
	}

	static void Drag(string path, float x, float y, float toX, float toY)
	{
		TestGame.Do("mouse " + x + " " + y, "down " + path, "wait 0.1", "mouse " + toX + " " + toY, "wait 0.2", "up", "wait 0.3");
	}

	static float Y(string path)
	{
		return GameObject.Find(path).transform.localPosition.y;
	}

	// The session logged no error.
	static void NoErrors()
	{
		Assert.DoesNotContain("Error:", TestGame.Log);
	}

	[Fact]
	public void PlummetsSnapToRopeHeightsAndSolveAtTheirMarks()
	{
		Start("Loc_67_zoom1");
		Assert.Equal(376f, Y("Loc_67_zoom1/Plummet1"));
		// A release between heights snaps to the nearest one.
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

	static int Digit(int dial)
	{
		return (int)((Hashtable)Saved("Loc_02_zoom3")["Digits"])[dial.ToString()];
	}

	[Fact]
	public void DialLockWithoutSavedDialsGetsARandomUnsolvedStartAndKeepsIt()
	{
		Start("Loc_02_zoom3");
		Hashtable digits = (Hashtable)Saved("Loc_02_zoom3")["Digits"];
		Assert.Equal(4, digits.Count);
		Assert.NotEqual(6, digits["1"]);
		Resume("Loc_02_zoom3");
		Assert.Equal(digits, (Hashtable)Saved("Loc_02_zoom3")["Digits"]);
		NoErrors();
		// Another new player, other random numbers: another start.
		Start("Loc_02_zoom3", game => Random.seed = 2);
		Assert.NotEqual(digits, (Hashtable)Saved("Loc_02_zoom3")["Digits"]);
	}

	[Fact]
	public void DialLockRollsOneSymbolAPressAndOpensAtItsCode()
	{
		// A saved game whose dials show 7 5 2 1.
		Start("Loc_02_zoom3", game => TestGame.EditObjects(s => s.Replace("<key>Saved</key><dict></dict>",
			"<key>Saved</key><dict><key>Digits</key><dict><key>0</key><integer>7</integer><key>1</key><integer>5</integer>"
			+ "<key>2</key><integer>2</integer><key>3</key><integer>1</integer></dict></dict>")));
		// A press while the dial still rolls is lost; 7 rolls over to 0.
		TestGame.Do("click Loc_02_zoom3/handle4", "click Loc_02_zoom3/handle4", "wait 0.5", "click Loc_02_zoom3/handle1", "wait 0.5");
		Assert.Equal(2, Digit(3));
		Assert.Equal(0, Digit(0));
		Assert.InRange(GameObject.Find("Loc_02_zoom3/collider_1").GetComponent<MeshFilter>().mesh.uv[0].y, 0.875f, 0.88f);
		Texture2D strip = (Texture2D)GameObject.Find("Loc_02_zoom3/collider_1").renderer.sharedMaterial.mainTexture;
		Assert.Equal(64, strip.width);
		Assert.All(strip.GetPixels(0, 0, 64, strip.height), c => Assert.Equal(1f, c.a));

		Resume("Loc_02_zoom3");
		Assert.Equal(2, Digit(3));
		TestGame.Do("click Loc_02_zoom3/handle2", "wait 0.5", "click Loc_02_zoom3/handle4", "wait 0.5");
		Assert.False(Solved("Loc_02_zoom3"));
		TestGame.Do("click Loc_02_zoom3/handle4", "wait 0.5");
		Assert.True(Solved("Loc_02_zoom3"));
		NoErrors();
	}

	static bool Shown(string path)
	{
		return GameObject.Find(path).renderer.enabled;
	}

	// The Console's owl, charged at once (F10), skips a mini-game.
	static void Skip()
	{
		TestGame.Do("key F10", "wait 0.5", "click Console/Hint");
	}

	// Challengers come shuffled: cycles until bullet n (5..12) is loaded on the right.
	static void Challenger(int n)
	{
		string path = "Loc_36/bullets/_x003" + (n > 9 ? "1_" + (n % 10) : n + "_");
		for (int i = 0; i < 8 && !Shown(path); i++)
		{
			TestGame.Do("click Loc_36/change", "wait 0.2");
		}
		Assert.True(Shown(path));
	}

	[Fact]
	public void BulletComparatorMarksSidesAndSkipReplaysAfterReentry()
	{
		Start("Loc_36");
		TestGame.Do("click Loc_36/holderLeft", "click Loc_36/holderRight", "wait 0.2");
		Assert.True(Shown("Loc_36/bullets/_x0031_"));
		Challenger(6);
		TestGame.Do("click Loc_36/buttonCheck", "wait 4.5");
		Assert.True(Shown("Loc_36/_x0031_/x"));
		Assert.Equal(-1, Saved("Loc_36")["curState"]);
		Challenger(5);
		TestGame.Do("click Loc_36/buttonCheck", "wait 4.5");
		Assert.True(Shown("Loc_36/_x0031_/v"));
		Assert.False(Shown("Loc_36/_x0031_/x"));
		Assert.Equal(1, Saved("Loc_36")["curS"]);

		Resume("Loc_36");
		Assert.True(Shown("Loc_36/_x0031_/v"));
		Assert.Equal(1, Saved("Loc_36")["curS"]);
		// The skip is saved at once: left right away, the replay runs on the next entry.
		Skip();
		Assert.True((bool)Saved("Loc_36")["DoAnimate"]);
		Resume("Loc_36");
		TestGame.Do("wait 6");
		Assert.True(Solved("Loc_36"));
		Assert.True(Shown("Loc_36/_x0034_/v"));
		Assert.True((bool)Saved("Loc_36")["solved"]);
		NoErrors();
	}

	// Moves figure n by d places (1 or 2, signed) from place at[n]: press, then pull the cursor into that quadrant.
	static void Frog(int[] at, int n, int d)
	{
		float x = 217.5f + 100 * at[n];
		TestGame.Do("mouse " + x + " 465", "down Loc_53/bats/bat" + n, "wait 0.1",
			"mouse " + (x + (d > 0 ? 60 : -60)) + " " + (d == 1 || d == -1 ? 525 : 405), "wait 0.1", "up", "wait 1.2");
		at[n] += d;
	}

	static readonly int[] FrogSolution = { 2, 1, 3, -2, 4, -1, 2, 2, 1, 2, 0, 1, 3, -2, 4, -2, 5, -2, 2, 1, 1, 2, 0, 2, 4, -1, 5, -2, 0, 1 };

	[Fact]
	public void FrogsSwapSidesInFifteenMovesAndTheHandleResets()
	{
		Start("Loc_53");
		int[] at = { 0, 1, 2, 4, 5, 6 };
		Frog(at, 2, 1);
		// Onto a taken place: nothing moves, no step counted.
		Frog(at, 0, 1);
		at[0] = 0;
		Assert.Equal(14, Saved("Loc_53")["curstep"]);
		Assert.Equal(new ArrayList { 0, 1, -1, 2, 3, 4, 5 }, (ArrayList)Saved("Loc_53")["Places"]);
		TestGame.Do("click Loc_53/anchor_handle/handle", "wait 1");
		Assert.Equal(15, Saved("Loc_53")["curstep"]);
		Assert.Equal(new ArrayList { 0, 1, 2, -1, 3, 4, 5 }, (ArrayList)Saved("Loc_53")["Places"]);

		at = new int[] { 0, 1, 2, 4, 5, 6 };
		Frog(at, 2, 1);
		Frog(at, 3, -2);
		Resume("Loc_53");
		Assert.Equal(13, Saved("Loc_53")["curstep"]);
		for (int i = 4; i < FrogSolution.Length; i += 2)
		{
			Frog(at, FrogSolution[i], FrogSolution[i + 1]);
		}
		Assert.Equal(0, Saved("Loc_53")["curstep"]);
		Assert.Equal(new ArrayList { 3, 4, 5, -1, 0, 1, 2 }, (ArrayList)Saved("Loc_53")["Places"]);
		TestGame.Do("wait 5");
		Assert.True(Solved("Loc_53"));
		NoErrors();
	}

	[Fact]
	public void FrogsOutOfStepsResetTheBoard()
	{
		Start("Loc_53");
		int[] at = { 0, 1, 2, 4, 5, 6 };
		for (int i = 0; i < 14; i++)
		{
			Frog(at, 2, i % 2 == 0 ? 1 : -1);
		}
		Assert.Equal(1, Saved("Loc_53")["curstep"]);
		Frog(at, 2, 1);
		// The fifteenth step leaves the figures unswapped: the handle turns back by itself.
		TestGame.Do("wait 1");
		Assert.Equal(15, Saved("Loc_53")["curstep"]);
		Assert.Equal(new ArrayList { 0, 1, 2, -1, 3, 4, 5 }, (ArrayList)Saved("Loc_53")["Places"]);
		Assert.False(Solved("Loc_53"));
		NoErrors();
	}

	[Fact]
	public void FrogSkipSolvesAlsoWhenLeftAtOnce()
	{
		Start("Loc_53");
		// On the window drawn at half size the pull is still read around the figure.
		GameObject.Find("Loc_53").transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		TestGame.Do("mouse 208.75 232.5", "down Loc_53/bats/bat2", "wait 0.1", "mouse 238.75 262.5", "wait 0.1", "up", "wait 1.2");
		Assert.Equal(new ArrayList { 0, 1, -1, 2, 3, 4, 5 }, (ArrayList)Saved("Loc_53")["Places"]);
		Skip();
		Assert.Equal(0, Saved("Loc_53")["curstep"]);
		Resume("Loc_53");
		TestGame.Do("wait 6");
		Assert.True(Solved("Loc_53"));
		Assert.True((bool)Saved("Loc_53")["solved"]);
		NoErrors();
	}

	static bool On(string control)
	{
		return ((BaseMasterInterfaceControl)WindowMgr.GetCurrentWindowControl().GetInterfaceControl(control)).interfaceEnabled;
	}

	[Fact]
	public void WeightsSwapAndValvesHoldOnlyOnTheRightSums()
	{
		Start("Loc_41");
		// Group 1 weighs 75, not 55: its valve drops back; the big switch then raises the alarm and falls back.
		TestGame.Do("click Loc_41/On1Collider", "wait 1", "click Loc_41/BigSwitch", "wait 1");
		Assert.False(On("On1"));
		Assert.True(On("On1Collider"));
		Assert.True(Shown("Loc_41/red"));
		Assert.False(On("BigOn"));

		Drag("Loc_41/weights/w10", 500, 300, 255, 305);
		Drag("Loc_41/weights/w15", 890, 300, 640, 300);
		TestGame.Do("wait 1");
		Assert.Equal(new ArrayList { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, (ArrayList)Saved("Loc_41")["Places"]);
		Assert.Equal(250f, GameObject.Find("Loc_41/weights/w10").transform.localPosition.x);
		TestGame.Do("click Loc_41/On1Collider", "wait 1", "click Loc_41/On2Collider", "wait 1");

		Resume("Loc_41");
		Assert.True(On("On1") && On("On2"));
		Assert.False(On("On3"));
		TestGame.Do("click Loc_41/On3Collider", "wait 1", "click Loc_41/BigSwitch", "wait 3");
		Assert.True(Solved("Loc_41"));
		Assert.True((bool)Saved("Loc_41")["solved"]);
		NoErrors();
	}

	[Fact]
	public void WeightsSkipReplaysOnTheNextEntry()
	{
		Start("Loc_41");
		Skip();
		Assert.True((bool)Saved("Loc_41")["DoAnimate"]);
		Resume("Loc_41");
		TestGame.Do("wait 5");
		Assert.True(Solved("Loc_41"));
		Assert.Equal(new ArrayList { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, (ArrayList)Saved("Loc_41")["Places"]);
		Assert.Equal(250f, GameObject.Find("Loc_41/weights/w10").transform.localPosition.x);
		NoErrors();
	}

	[Fact]
	public void WeightsOnAHalfSizeWindowFollowTheCursorAndTheSkipPlaysOnce()
	{
		Start("Loc_41");
		// The window drawn at half size: the weights follow the cursor and the skip puts them home.
		GameObject.Find("Loc_41").transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		Drag("Loc_41/weights/w10", 250, 150, 127.5f, 152.5f);
		Assert.Equal(new ArrayList { 0, 1, 2, 3, 4, 8, 6, 7, 5 }, (ArrayList)Saved("Loc_41")["Places"]);
		Skip();
		TestGame.Do("wait 4.2");
		Assert.True(Solved("Loc_41"));
		Assert.Equal(640f, GameObject.Find("Loc_41/weights/w15").transform.localPosition.x);
		// Left as it reports itself solved, the game does not play the skip again on the next entry.
		Resume("Loc_41");
		TestGame.Do("wait 5");
		Assert.DoesNotContain("Action [Player: Loc_41_Solved, true]", TestGame.Log);
		NoErrors();
	}

	// Stone n's saved "x, y, z, angle, cell".
	static string Stone(int n)
	{
		return (string)((ArrayList)Saved("Loc_48")["Places"])[n];
	}

	[Fact]
	public void StonesTurnOnATapDropOnFreeCellsAndSolveWhenAllFit()
	{
		Start("Loc_48");
		TestGame.Do("click Loc_48/Chip01", "wait 0.3");
		Assert.EndsWith(", -180, 1", Stone(1));
		// A taken cell sends the stone back to its own; off the board it has none.
		Drag("Loc_48/Chip05", 573, 516, 426, 663);
		Assert.EndsWith(", 6", Stone(5));
		Drag("Loc_48/Chip06", 426, 516, 900, 400);
		Assert.Equal("900, 400, ", Stone(6).Substring(0, 10));
		Assert.EndsWith(", -1", Stone(6));

		Resume("Loc_48");
		Assert.Equal(900f, GameObject.Find("Loc_48/Chip06").transform.localPosition.x);
		// On the window drawn at half size the stones still follow the cursor.
		GameObject.Find("Loc_48").transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		Drag("Loc_48/Chip05", 286.5f, 258, 215, 260);
		Drag("Loc_48/Chip06", 450, 200, 285, 255);
		Drag("Loc_48/Chip15", 460, 100, 360, 111);
		Assert.Equal("573, 516, ", Stone(6).Substring(0, 10));
		TestGame.Do("click Loc_48/Chip01", "wait 0.3");
		Assert.False(Solved("Loc_48"));
		TestGame.Do("click Loc_48/Chip01", "wait 1");
		Assert.True(Solved("Loc_48"));
		Assert.True((bool)Saved("Loc_48")["solved"]);
		NoErrors();
	}

	[Fact]
	public void StonesSkipPutsThemHomeAlsoWhenLeftAtOnce()
	{
		Start("Loc_48");
		Skip();
		Assert.Equal("720, 222, ", Stone(15).Substring(0, 10));
		Assert.False(Solved("Loc_48"));
		NoErrors();
		// The skip goes on where it was left: the game solves and its location is shown.
		TestGame.Resume();
		TestGame.Do("wait 1");
		Assert.True(Solved("Loc_48"));
		Assert.Equal("Loc_06", WindowMgr.GetCurrentWindowControl().iName);
		NoErrors();
	}
}
