using System.Collections;
using System.Linq;
using ObteRia;
using UnityEngine;
using Xunit;

public class MiniGame3Tests
{
	static Hashtable Saved(string window)
	{
		return (Hashtable)((Hashtable)Reg.GetSection("OBJECTS")[window])["Saved"];
	}

	static int[] Ints(object list)
	{
		return ((ArrayList)list).Cast<int>().ToArray();
	}

	static BaseWindowControl Window(string name)
	{
		return WindowMgr.GetWindowControl(name);
	}

	static void Start(string window, System.Action<string> prepare = null)
	{
		TestGame.Continue(window, prepare);
	}

	/// <summary>Leaves the game and continues it: the window is made anew from the saved profile.</summary>
	static void Reenter()
	{
		TestGame.Resume();
	}

	static void Press(string window, params string[] controls)
	{
		foreach (string c in controls)
		{
			TestGame.Do("click " + window + "/" + c, "wait 1");
		}
	}

	/// <summary>The Console's owl, charged at once by the debug quick-charge key, skips the mini-game.</summary>
	static void Skip(float seconds)
	{
		TestGame.Do("key F10", "wait 2.5", "click Console/Hint", "wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	static int Solved(string window)
	{
		return TestGame.Log.Split('\n').Count(l => l.Contains("Action [Show: Loc_06] of [" + window + "/" + window + "]"));
	}

	static void Clean(string window)
	{
		// Errors of this window, or exceptions anywhere.
		Assert.DoesNotContain(TestGame.Log.Split('\n'), l => l.StartsWith("Error:")
			&& (l.Contains("Exception") || l.Contains(window) || l.Contains(window.Replace("_", ""))));
	}

	[Fact]
	public void Loc102zoom3StonesInOrderWithResetAndResume()
	{
		Start("Loc_102_zoom3");
		Press("Loc_102_zoom3", "Stone5Control", "Stone2Control", "Stone1Control");
		// The wrong third stone: DoReset makes every stone pressable again.
		Assert.Contains("Action [Enable: Stone1Control] of [Loc_102_zoom3/Loc_102_zoom3]", TestGame.Log);
		Assert.True(((BaseMasterInterfaceControl)Window("Loc_102_zoom3").GetInterfaceControl("Stone5Control")).interfaceEnabled);
		Press("Loc_102_zoom3", "Stone5Control", "Stone2Control");
		Assert.Equal(new[] { 5, 2 }, Ints(Saved("Loc_102_zoom3")["places"]));

		Reenter();
		// The last stone pressed stays down too.
		Assert.False(((BaseMasterInterfaceControl)Window("Loc_102_zoom3").GetInterfaceControl("Stone2Control")).interfaceEnabled);
		Press("Loc_102_zoom3", "Stone4Control", "Stone1Control", "Stone3Control");
		TestGame.Do("wait 1");
		Assert.True((bool)Saved("Loc_102_zoom3")["solved"]);
		Assert.Equal(1, Solved("Loc_102_zoom3"));
		Clean("Loc_102_zoom3");
	}

	[Fact]
	public void Loc102zoom3SkipPressesTheRest()
	{
		Start("Loc_102_zoom3");
		// A wrong third stone resets the sequence before the new first one.
		Press("Loc_102_zoom3", "Stone5Control", "Stone2Control", "Stone1Control", "Stone5Control");
		// A stone pressed while the skip plays is not taken.
		TestGame.Do("key F10", "wait 2.5", "click Console/Hint", "wait 0.7", "click Loc_102_zoom3/Stone3Control", "wait 2");
		Assert.Equal(new[] { 5, 2, 4, 1, 3 }, Ints(Saved("Loc_102_zoom3")["places"]));
		Assert.Equal(1, Solved("Loc_102_zoom3"));

		// The game ends before the way back to Loc_06 is done: the next start leaves once more.
		Reenter();
		TestGame.Do("wait 1");
		Assert.Equal(1, Solved("Loc_102_zoom3"));
		Clean("Loc_102_zoom3");
	}

	[Fact]
	public void Loc86TilesSlideIntoTheGapUntilHome()
	{
		Start("Loc_86");
		// Rows 0 and 1 and columns 0 and 1 are home: the arrow stands at the fourth segment.
		Assert.Equal(260f, GameObject.Find("Loc_86/arrow").transform.localPosition.x);
		GameObject chip23 = GameObject.Find("Loc_86/Chip23");
		Vector3 start = chip23.transform.localPosition;
		// Chip1 is nowhere near the gap: nothing moves.
		Press("Loc_86", "Chip1", "Chip23");
		Assert.Equal(-1, Ints(Saved("Loc_86")["chips"])[19]);
		Assert.Equal(22, Ints(Saved("Loc_86")["chips"])[24]);
		Assert.NotEqual(start, chip23.transform.localPosition);

		Reenter();
		Press("Loc_86", "Chip24", "Chip19", "Chip23", "Chip24", "Chip19", "Chip18", "Chip13");
		TestGame.Do("wait 1.5");
		Assert.Equal(-1, Ints(Saved("Loc_86")["chips"])[12]);
		Assert.True((bool)Saved("Loc_86")["solved"]);
		Assert.Equal(1, Solved("Loc_86"));
		Clean("Loc_86");
	}

	[Fact]
	public void Loc86SkipSlidesAllHome()
	{
		Start("Loc_86");
		// Not charged yet: no skip.
		TestGame.Do("click Console/Hint", "wait 1");
		Assert.Equal(0, Solved("Loc_86"));
		Skip(2);
		Assert.Equal(Enumerable.Range(0, 12).Concat(new[] { -1 }).Concat(Enumerable.Range(12, 12)).ToArray(), Ints(Saved("Loc_86")["chips"]));
		Assert.Equal(1, Solved("Loc_86"));
		Clean("Loc_86");
	}

	static readonly int[,] _slots109 = { { 360, 520 }, { 460, 520 }, { 560, 520 }, { 660, 520 }, { 360, 400 }, { 460, 400 }, { 560, 400 }, { 660, 400 } };

	/// <summary>Drags gear n (chip n-1) from one slot to another by the raw mouse, as Loc109 reads it.</summary>
	static void Gear(int n, int from, int to)
	{
		TestGame.Do("mouse " + _slots109[from, 0] + " " + _slots109[from, 1], "down Loc_109/gear" + n,
			"mouse " + (_slots109[from, 0] + _slots109[to, 0]) / 2 + " " + (_slots109[from, 1] + _slots109[to, 1]) / 2,
			"mouse " + _slots109[to, 0] + " " + _slots109[to, 1], "up", "wait 0.6");
	}

	[Fact]
	public void Loc109GearsSwapWithinTheCountdown()
	{
		Start("Loc_109");
		// Slot 7 is no neighbour of slot 1: the gear goes back and the countdown stays.
		Gear(1, 1, 7);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Ints(Saved("Loc_109")["chips"]));
		Assert.Equal(7, (int)Saved("Loc_109")["curstep"]);
		Gear(1, 1, 0);
		Gear(2, 2, 1);
		Gear(6, 6, 2);
		Gear(3, 3, 6);
		Assert.Equal(new[] { 0, 1, 6, 4, 5, 2 }, Ints(Saved("Loc_109")["chips"]));
		Assert.Equal(3, (int)Saved("Loc_109")["curstep"]);

		Reenter();
		Gear(5, 5, 3);
		Gear(2, 1, 5);
		Gear(4, 4, 1);
		Gear(1, 0, 4);
		TestGame.Do("wait 4");
		Assert.Equal(new[] { 4, 5, 6, 1, 3, 2 }, Ints(Saved("Loc_109")["chips"]));
		Assert.True((bool)Saved("Loc_109")["solved"]);
		Assert.Equal(1, Solved("Loc_109"));
		Clean("Loc_109");
	}

	[Fact]
	public void Loc109ResetThenSkip()
	{
		Start("Loc_109");
		Gear(1, 1, 0);
		TestGame.Do("click Loc_109/Reset", "wait 1");
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Ints(Saved("Loc_109")["chips"]));
		Assert.Equal(6, (int)Saved("Loc_109")["curstep"]);
		Skip(5);
		Assert.Equal(new[] { 4, 5, 6, 1, 2, 3 }, Ints(Saved("Loc_109")["chips"]));
		Assert.Equal(1, Solved("Loc_109"));
		Clean("Loc_109");
	}

	[Fact]
	public void Loc109GearsKeepTheirSlotsWithNoSavedList()
	{
		Start("Loc_109", game => TestGame.EditObjects(s => s.Replace("<key>chips</key><array><integer>1</integer>"
			+ "<integer>2</integer><integer>3</integer><integer>4</integer><integer>5</integer><integer>6</integer></array>", "")));
		// Slot 2 holds gear 2: gear 1 goes back.
		Gear(1, 1, 2);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Ints(Saved("Loc_109")["chips"]));
		Clean("Loc_109");
	}

	static Vector3 Glass(int i)
	{
		return ((ArrayList)Saved("Loc_103")["chips"])[i].ToString().ParseVector3();
	}

	/// <summary>Drags glass piece i from where it lies to (x, y); home is a 5x5 grid from (250, 220) by 120 and 100.</summary>
	static void Glass(int i, int x, int y)
	{
		Vector3 p = Glass(i);
		TestGame.Do("mouse " + (int)p.x + " " + (int)p.y, "down Loc_103/Chip" + i, "mouse " + (x + 10) + " " + (y + 10),
			"mouse " + x + " " + y, "up", "wait 0.3");
	}

	static void GlassHome(int from, int to)
	{
		for (int i = from; i < to; i++)
		{
			Glass(i, 250 + 120 * (i % 5) + 12, 220 + 100 * (i / 5) - 12);
		}
	}

	[Fact]
	public void Loc103GlassPiecesSnapHome()
	{
		Start("Loc_103");
		// Dropped on the picture far from its home: back to where it lay.
		Glass(0, 730, 620);
		Assert.Equal(new Vector2(930, 80), (Vector2)Glass(0));
		GlassHome(0, 12);
		Assert.Equal(new Vector2(370, 420), (Vector2)Glass(11));

		Reenter();
		Assert.Equal(new Vector2(370, 420), (Vector2)GameObject.Find("Loc_103/Chip11").transform.localPosition);
		GlassHome(12, 25);
		TestGame.Do("wait 6");
		Assert.True((bool)Saved("Loc_103")["solved"]);
		Assert.Equal(1, Solved("Loc_103"));
		Clean("Loc_103");
	}

	[Fact]
	public void Loc103SkipPutsAllHome()
	{
		Start("Loc_103");
		// A piece dropped home while the picture slides, and one after: the picture slides once.
		Skip(2.5f);
		TestGame.Do("click Loc_103/Chip3", "wait 2", "click Loc_103/Chip4", "wait 2");
		Assert.Equal(700f, GameObject.Find("Loc_103/pieces").transform.localPosition.x);
		Assert.Equal(new Vector2(730, 620), (Vector2)Glass(24));
		Assert.True((bool)Saved("Loc_103")["solved"]);
		Assert.Equal(1, Solved("Loc_103"));
		Clean("Loc_103");
	}

	/// <summary>Holds ring n with the cursor at that angle (degrees anticlockwise from up) round the centre.</summary>
	static void Ring(int n, float angle)
	{
		double r = angle * System.Math.PI / 180;
		TestGame.Do("mouse " + (int)System.Math.Round(511 - 100 * System.Math.Sin(r)) + " " + (int)System.Math.Round(431.5 + 100 * System.Math.Cos(r)),
			"down Loc_77/anchorChip0" + n + "/Chip0" + n, "wait 1", "up", "wait 0.2");
	}

	[Fact]
	public void Loc77CoupledRingsTurnToZero()
	{
		Start("Loc_77");
		// Ring 4 drags ring 3 twice as far the other way.
		Ring(4, 0);
		Assert.Equal(new[] { 30, 60, 90, 270, 0 }, Ints(Saved("Loc_77")["angles"]));
		Ring(3, 0);
		Assert.Equal(new[] { 30, 60, 0, 0, 0 }, Ints(Saved("Loc_77")["angles"]));

		Reenter();
		Assert.Equal(60f, GameObject.Find("Loc_77/anchorChip01").transform.localEulerAngles.z, 0.01f);
		Ring(1, 30);
		Assert.Equal(new[] { 330, 30, 0, 0, 0 }, Ints(Saved("Loc_77")["angles"]));
		Ring(0, 0);
		TestGame.Do("wait 2");
		Assert.True((bool)Saved("Loc_77")["solved"]);
		Assert.Equal(1, Solved("Loc_77"));
		Clean("Loc_77");
	}

	[Fact]
	public void Loc77SkipTurnsAllRingsHome()
	{
		Start("Loc_77");
		// A ring held while the lamp lights up is not taken.
		Skip(0.8f);
		Ring(0, 90);
		TestGame.Do("wait 1");
		Assert.Equal(new[] { 0, 0, 0, 0, 0 }, Ints(Saved("Loc_77")["angles"]));
		Assert.True((bool)Saved("Loc_77")["DoAnimate"]);
		Assert.Equal(1, Solved("Loc_77"));
		Clean("Loc_77");
	}

	static readonly float[,] _home71 = { { 619.375f, 541.875f }, { 350.625f, 595.625f }, { 431.25f, 515f }, { 458.125f, 380.625f },
		{ 511.875f, 595.625f }, { 619.375f, 353.75f }, { 565.625f, 703.125f }, { 592.5f, 622.5f }, { 350.625f, 353.75f },
		{ 619.375f, 434.375f }, { 538.75f, 461.25f }, { 323.75f, 461.25f }, { 350.625f, 649.375f } };

	static Vector3 Piece(int i)
	{
		return GameObject.Find("Loc_71/Chip" + i.ToString("00")).transform.localPosition;
	}

	/// <summary>Drags piece i from where it lies to the centre for the cells of piece 'at' in the packed board.</summary>
	static void Piece(int i, int at)
	{
		Vector3 p = Piece(i);
		TestGame.Do("mouse " + (int)p.x + " " + (int)p.y, "down Loc_71/Chip" + i.ToString("00"),
			"mouse " + (int)_home71[at, 0] + " " + (int)_home71[at, 1], "up", "wait 0.3");
	}

	[Fact]
	public void Loc71PiecesFillTheBoard()
	{
		Start("Loc_71");
		Piece(12, 12);
		// Cells taken: the piece goes back where it lay.
		Piece(11, 12);
		Assert.Equal(new Vector2(879.5f, 616.5f), (Vector2)Piece(11));
		for (int i = 0; i < 6; i++)
		{
			Piece(i, i);
		}

		Reenter();
		Assert.Equal(new Vector2(619.375f, 353.75f), (Vector2)Piece(5));
		for (int i = 6; i < 12; i++)
		{
			Piece(i, i);
		}
		TestGame.Do("wait 2.5");
		Assert.True((bool)Saved("Loc_71")["solved"]);
		Assert.Equal(1, Solved("Loc_71"));
		Clean("Loc_71");
	}

	[Fact]
	public void Loc71SkipPacksAllPieces()
	{
		Start("Loc_71");
		Piece(0, 3);
		Skip(2.5f);
		Assert.Equal(new Vector2(619.375f, 541.875f), (Vector2)Piece(0));
		Assert.True((bool)Saved("Loc_71")["DoAnimate"]);
		Assert.Equal(1, Solved("Loc_71"));
		Clean("Loc_71");
	}

	[Fact]
	public void SkipElsewhereLeavesTheOtherGamesUnsolved()
	{
		Start("Loc_71");
		Piece(0, 3);
		TestGame.Do("click Loc_71/Close", "wait 2", "click Loc_06/Zoom_Loc_77", "wait 2", "click Loc_77/Close", "wait 2",
			"click Loc_06/Zoom_Loc_102_zoom3", "wait 2", "click Loc_102_zoom3/Close", "wait 2", "click Loc_06/Zoom_Loc_36", "wait 2", "click Loc_36/Close", "wait 2",
			"click Loc_06/Zoom_Loc_86", "wait 2");
		Skip(3);
		Assert.Equal(1, Solved("Loc_86"));
		foreach (string game in new[] { "Loc_71", "Loc_77", "Loc_102_zoom3", "Loc_36" })
		{
			Assert.True(Saved(game) == null || !(bool)Saved(game)["DoAnimate"], game);
		}
		TestGame.Do("click Loc_06/Zoom_Loc_71", "wait 4");
		Assert.Equal(0, Solved("Loc_71"));
		Assert.False((bool)Saved("Loc_71")["solved"]);
		Clean("Loc_71");
	}
}
