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
}
