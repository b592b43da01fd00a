using System.Collections;
using System.Linq;
using ObteRia;
using UnityEngine;
using Xunit;

/// <summary>
/// The mini-games on MGActions: moves, solving, LocationSolved, state kept on re-entry, skip.
/// </summary>
public class MiniGameTests
{
	static Hashtable Saved(string window)
	{
		return (Hashtable)((Hashtable)((Hashtable)Reg.GetSection("OBJECTS")[window])["Saved"])["MiniGame"];
	}

	static bool Solved(string window)
	{
		return Reg.Get<object>("PLAYER", window + "_Solved") is bool b && b;
	}

	static string Ints(object list)
	{
		return string.Join(",", ((IEnumerable)list).Cast<object>());
	}

	/// <summary>Continues a saved game in the window; the menu's Play, else the window shown by name.</summary>
	static void Start(string window)
	{
		TestGame.Continue(window);
		Enter(window);
	}

	static void Enter(string window)
	{
		if (WindowMgr.GetCurrentWindowControl() == null || WindowMgr.GetCurrentWindowControl().iName != window)
		{
			WindowMgr.GetInstance().Show(window);
			TestGame.Do("wait 2");
		}
	}

	/// <summary>Starts the game again with the profile saved so far and continues it.</summary>
	static void Restart(string window)
	{
		TestGame.Boot(keepProfiles: true);
		TestGame.Do("click MainMenu/Play", "wait 2");
		Enter(window);
	}

	static void Clean(string window)
	{
		Assert.DoesNotContain(TestGame.Log.Split('\n'), l => l.StartsWith("Error:") && !l.Contains("Console"));
		Assert.Equal(window, WindowMgr.GetCurrentWindowControl().iName);
	}

	static void Skip(string window)
	{
		Msg.Call("QuickSolve");
		TestGame.Do("wait 6");
		Assert.True(Solved(window));
		Assert.True((bool)Saved(window)["Solved"]);
	}

	[Fact]
	public void Loc62IsSolvedOnlyBySkip()
	{
		Start("Loc_62");
		Clean("Loc_62");
		TestGame.Do("wait 3");
		Assert.False(Solved("Loc_62"));
		Skip("Loc_62");
	}

	[Fact]
	public void Loc10DialsInOrderSolveAndAWrongTurnResets()
	{
		Start("Loc_10");
		Clean("Loc_10");
		TestGame.Do("click Loc_10/Dial1", "wait 1", "click Loc_10/Dial2", "wait 1");
		Assert.Equal("1,1,0,0", Ints(Saved("Loc_10")["Turns"]));
		Restart("Loc_10");
		Assert.Equal("1,1,0,0", Ints(Saved("Loc_10")["Turns"]));
		TestGame.Do("click Loc_10/Dial3", "wait 1");
		Assert.Equal("0,0,0,0", Ints(Saved("Loc_10")["Turns"]));
		Assert.Contains("Action [Global: StartInputAllow] of [Loc_10/Loc_10]", TestGame.Log);
		foreach (int d in new[] { 1, 2, 2, 2, 3, 4, 4 })
		{
			TestGame.Do("click Loc_10/Dial" + d, "wait 1");
		}
		Assert.Equal("1,3,1,2", Ints(Saved("Loc_10")["Turns"]));
		TestGame.Do("wait 1");
		Assert.True(Solved("Loc_10"));
		Assert.NotEqual("Loc_10", WindowMgr.GetCurrentWindowControl().iName);
	}

	[Fact]
	public void Loc35Zoom2RollersSolveAtThreeAndSeven()
	{
		Start("Loc_35_zoom2");
		Clean("Loc_35_zoom2");
		for (int i = 0; i < 12; i++)
		{
			TestGame.Do("click Loc_35_zoom2/Roll1", "wait 0.5");
		}
		TestGame.Do("click Loc_35_zoom2/Roll2", "wait 0.5", "click Loc_35_zoom2/Roll2", "wait 0.5");
		Assert.Equal("3,3", Ints(Saved("Loc_35_zoom2")["Chips"]));
		Restart("Loc_35_zoom2");
		for (int i = 0; i < 4; i++)
		{
			TestGame.Do("click Loc_35_zoom2/Roll2", "wait 0.5");
		}
		TestGame.Do("wait 1");
		Assert.Equal("3,7", Ints(Saved("Loc_35_zoom2")["Chips"]));
		Assert.True(Solved("Loc_35_zoom2"));
	}

	[Fact]
	public void Loc35Zoom2Skip()
	{
		Start("Loc_35_zoom2");
		Skip("Loc_35_zoom2");
	}

	[Fact]
	public void Loc82GearsSlideIntoFreeSlots()
	{
		Start("Loc_82");
		Clean("Loc_82");
		Transform gear1 = EngineHost.FindPath("Loc_82/Gear1").transform;
		Vector3 at = gear1.localPosition;
		TestGame.Do("click Loc_82/Gear1", "wait 0.5");
		Assert.Equal(at, gear1.localPosition);
		Assert.Equal(1, (int)((Hashtable)Saved("Loc_82")["Chips"])["1"]);
		TestGame.Do("click Loc_82/Gear4", "wait 0.5");
		Assert.Equal(0, (int)((Hashtable)Saved("Loc_82")["Chips"])["4"]);
		Restart("Loc_82");
		Assert.Equal(0, (int)((Hashtable)Saved("Loc_82")["Chips"])["4"]);
		foreach (int g in new[] { 0, 2, 3, 1, 2, 3, 4, 0, 3, 2, 1, 4, 2 })
		{
			TestGame.Do("click Loc_82/Gear" + g, "wait 0.5");
		}
		TestGame.Do("wait 1");
		Assert.True(Solved("Loc_82"));
	}

	[Fact]
	public void Loc65HandlesTurnBlocksHome()
	{
		Start("Loc_65");
		Clean("Loc_65");
		string start = Ints(Saved("Loc_65")["Boxes"]);
		TestGame.Do("click Loc_65/Handles/han11", "wait 1.5");
		Assert.NotEqual(start, Ints(Saved("Loc_65")["Boxes"]));
		Restart("Loc_65");
		Assert.Equal(0, (int)((ArrayList)Saved("Loc_65")["Ctrls"])[10]);
		TestGame.Do("click Loc_65/Handles/han6", "wait 1.5", "click Loc_65/Handles/han1", "wait 4");
		Assert.Equal(string.Join(",", Enumerable.Range(0, 25)), Ints(Saved("Loc_65")["Boxes"]));
		Assert.True(Solved("Loc_65"));
		Assert.Equal(EngineHost.FindPath("Loc_65/box/box1").transform.localPosition.x, 300f);
	}

	[Fact]
	public void Loc65Skip()
	{
		Start("Loc_65");
		Skip("Loc_65");
		Assert.Equal(string.Join(",", Enumerable.Range(0, 25)), Ints(Saved("Loc_65")["Boxes"]));
	}
}
