/*
 * Drives mini-game windows through TestGame's scripted commands (clicks, mouse moves, key presses
 * and waits) and checks results through Reg. Each game's own state sits under
 * OBJECTS/<window>/Saved/MiniGame, and its solved flag under PLAYER/<window>_Solved. Most facts
 * play a few moves, call Restart to reload from the profile saved so far, check that the state
 * came back, then finish the puzzle. Skip charges the Console's owl and presses it. Unsaved is
 * passed to Continue's prepare callback to strip saved lists, so the first-play defaults get
 * exercised.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
		// Three casts in turn: the window's entry in OBJECTS, its Saved table, then the MiniGame
		// table inside that. A window with no entry gives a null that the next index dereferences,
		// so the failure is a NullReferenceException rather than a failed assertion.
		return (Hashtable)((Hashtable)((Hashtable)Reg.GetSection("OBJECTS")[window])["Saved"])["MiniGame"];
	}

	static bool Solved(string window)
	{
		// Anything other than a boxed true, null included, counts as unsolved, so this reads false
		// before the game has stored the key at all.
		return Reg.Get<object>("PLAYER", window + "_Solved") is bool b && b;
	}

	static string Ints(object list)
	{
		// Joins each element's ToString with commas, so an ArrayList of 1, 1, 0, 0 compares as
		// "1,1,0,0". Keyed tables such as Chips are read by key in the facts instead.
		return string.Join(",", ((IEnumerable)list).Cast<object>());
	}

	static void Start(string window)
	{
		TestGame.Continue(window);
	}

	/// <summary>Starts the game again with the profile saved so far and continues it.</summary>
	static void Restart(string window)
	{
		TestGame.Resume();
	}

	/// <summary>The saved player's games hold no saved lists under these keys (for Continue's prepare).</summary>
	static void Unsaved(params string[] keys)
	{
		foreach (string key in keys)
		{
			// Regex.Replace removes every occurrence of the key, in any window's entry, together
			// with its array. The lazy match ends at the first closing array tag after the key, so
			// later arrays are left alone.
			TestGame.EditObjects(s => Regex.Replace(s, "<key>" + key + "</key><array>.*?</array>", ""));
		}
	}

	static void Clean(string window)
	{
		NoErrors();
		// Besides an error-free log, the named window must be the current one, which shows that
		// Continue landed on it.
		Assert.Equal(window, WindowMgr.GetCurrentWindowControl().iName);
	}

	static void NoErrors()
	{
		// The log accumulates over the whole run, so any earlier error also fails this check, not
		// just one from the last steps.
		Assert.DoesNotContain("Error:", TestGame.Log);
	}

	/// <summary>The Console's owl, charged at once by the quick-charge cheat key, skips the game.</summary>
	static void Skip(string window)
	{
		// The 2.5 s wait lets F10 charge the owl before Hint is pressed. The 6 s wait must outlast
		// the skip before the flags are read.
		TestGame.Do("key F10", "wait 2.5", "click Console/Hint", "wait 6");
		Assert.True(Solved(window));
		// Both the player-level flag and the game's own saved Solved must be set; either one
		// without the other fails.
		Assert.True((bool)Saved(window)["Solved"]);
		NoErrors();
	}

	[Fact]
	public void Loc10DialsInOrderSolveAndAWrongTurnResets()
	{
		// A first play without saved turns starts from none.
		TestGame.Continue("Loc_10", game => Unsaved("Turns"));
		Clean("Loc_10");
		// Each press raises that dial's entry in Turns by one, so Dial1 then Dial2 give 1,1,0,0.
		TestGame.Do("click Loc_10/Dial1", "wait 1", "click Loc_10/Dial2", "wait 1");
		Assert.Equal("1,1,0,0", Ints(Saved("Loc_10")["Turns"]));
		Restart("Loc_10");
		Assert.Equal("1,1,0,0", Ints(Saved("Loc_10")["Turns"]));
		// Dial3 at this point is a wrong turn: every count drops back to 0 and StartInputAllow is
		// logged.
		TestGame.Do("click Loc_10/Dial3", "wait 1");
		Assert.Equal("0,0,0,0", Ints(Saved("Loc_10")["Turns"]));
		Assert.Contains("Action [Global: StartInputAllow] of [Loc_10/Loc_10]", TestGame.Log);
		// Dial1 once, Dial2 three times, Dial3 once and Dial4 twice give counts 1,3,1,2. The extra
		// wait lets the solve finish before Solved is read.
		foreach (int d in new[] { 1, 2, 2, 2, 3, 4, 4 })
		{
			TestGame.Do("click Loc_10/Dial" + d, "wait 1");
		}
		Assert.Equal("1,3,1,2", Ints(Saved("Loc_10")["Turns"]));
		TestGame.Do("wait 1");
		Assert.True(Solved("Loc_10"));
		NoErrors();
		// A solved game leaves its window, so Loc_10 is no longer current.
		Assert.NotEqual("Loc_10", WindowMgr.GetCurrentWindowControl().iName);
	}

	[Fact]
	public void Loc35Zoom2RollersSolveAtThreeAndSeven()
	{
		Start("Loc_35_zoom2");
		Clean("Loc_35_zoom2");
		// The dials' strip is cut from the bar's picture, its pixels with it.
		Texture2D strip = (Texture2D)WindowMgr.GetCurrentWindowControl().GetComponent<Loc35zoom2Actions>().shkalaTexture;
		Assert.Equal(700, strip.height);
		// The strip must keep the bar's height of 700 and stay fully opaque across its left 60
		// columns.
		Assert.All(strip.GetPixels(0, 0, 60, 700), c => Assert.Equal(1f, c.a));
		for (int i = 0; i < 12; i++)
		{
			TestGame.Do("click Loc_35_zoom2/Roll1", "wait 0.5");
		}
		TestGame.Do("click Loc_35_zoom2/Roll2", "wait 0.5", "click Loc_35_zoom2/Roll2", "wait 0.5");
		// After twelve Roll1 presses and two Roll2 presses, both rollers read 3. Four more Roll2
		// presses after the restart bring the second roller to 7, the solving pair.
		Assert.Equal("3,3", Ints(Saved("Loc_35_zoom2")["Chips"]));
		Restart("Loc_35_zoom2");
		for (int i = 0; i < 4; i++)
		{
			TestGame.Do("click Loc_35_zoom2/Roll2", "wait 0.5");
		}
		TestGame.Do("wait 1");
		Assert.Equal("3,7", Ints(Saved("Loc_35_zoom2")["Chips"]));
		Assert.True(Solved("Loc_35_zoom2"));
		NoErrors();
	}

	[Fact]
	public void Loc82GearsSlideIntoFreeSlots()
	{
		Start("Loc_82");
		Clean("Loc_82");
		Transform gear1 = EngineHost.FindPath("Loc_82/Gear1").transform;
		Vector3 at = gear1.localPosition;
		TestGame.Do("click Loc_82/Gear1", "wait 0.5");
		// Clicking Gear1 leaves both its position and its slot entry unchanged.
		Assert.Equal(at, gear1.localPosition);
		// Chips maps a gear number, as a string key, to the slot index it occupies.
		Assert.Equal(1, (int)((Hashtable)Saved("Loc_82")["Chips"])["1"]);
		TestGame.Do("click Loc_82/Gear4", "wait 0.5");
		Assert.Equal(0, (int)((Hashtable)Saved("Loc_82")["Chips"])["4"]);
		Restart("Loc_82");
		Assert.Equal(0, (int)((Hashtable)Saved("Loc_82")["Chips"])["4"]);
		// This thirteen-click sequence leaves every gear in its solved slot.
		foreach (int g in new[] { 0, 2, 3, 1, 2, 3, 4, 0, 3, 2, 1, 4, 2 })
		{
			TestGame.Do("click Loc_82/Gear" + g, "wait 0.5");
		}
		TestGame.Do("wait 1");
		Assert.True(Solved("Loc_82"));
		NoErrors();
	}

	[Fact]
	public void AGameIsEnteredFromItsLocationAndLeftWhenTheOwlSkipsIt()
	{
		TestGame.Continue("Loc_06");
		// A game visited before stays loaded meanwhile.
		TestGame.Do("click Loc_06/Zoom_Loc_41", "wait 2", "click Loc_41/Close", "wait 2", "click Loc_06/Zoom_Loc_62", "wait 2");
		Assert.Equal("Loc_62", WindowMgr.GetCurrentWindowControl().iName);
		// Only the owl solves it.
		TestGame.Do("wait 3");
		Assert.False(Solved("Loc_62"));
		TestGame.Do("key F10", "wait 2.5", "click Console/Hint", "wait 6");
		Assert.True(Solved("Loc_62"));
		Assert.Equal("Loc_06", WindowMgr.GetCurrentWindowControl().iName);
		// Its entry is closed for good.
		Assert.False(ZoomEnabled("Loc_62"));
		Restart("Loc_06");
		Assert.False(ZoomEnabled("Loc_62"));
		// Only the skipped game's entry closes; Loc_65's entry stays open.
		Assert.True(ZoomEnabled("Loc_65"));
		// The skip solved no other game.
		TestGame.Do("click Loc_06/Zoom_Loc_41", "wait 6");
		Assert.False(Solved("Loc_41"));
	}

	[Fact]
	public void TheSkullFoundInTheLocationAndTheStickersOpenLoc16sRings()
	{
		// A first play without saved rings turns them from the scene's layout.
		TestGame.Continue("Loc_05", game => Unsaved("Skulls", "Runes"));
		TestGame.Do("click Loc_05/Skull", "wait 2", "click FoundedItems/Close", "wait 2");
		Assert.Contains("Skull", InventoryMgr.GetObjectList());
		// The skull is taken from the first inventory slot and dropped on CheckSkull. This sets
		// Loc_16_Skull and removes the skull from the inventory.
		TestGame.Do("click Loc_05/ToLoc06", "wait 2", "click Loc_06/Zoom_Loc_16", "wait 2", "click Loc_16/Bag", "wait 1",
			"click Console/border_Inv/Inventory1", "wait 0.5", "click Loc_16/CheckSkull", "wait 1");
		Assert.True(Reg.Get<bool>("PLAYER", "Loc_16_Skull"));
		Assert.DoesNotContain("Skull", InventoryMgr.GetObjectList());
		// The stickers afterwards show one sticker each and do not place the skull again.
		for (int i = 0; i < 5; i++)
		{
			Use("Stickers", "Loc_16/CheckStickers");
		}
		Assert.Single(TestGame.Log.Split('\n'), l => l.StartsWith("Action [Player: Loc_16_Skull, true]"));
		// The pre-game's outcome is saved at once: it is there after a restart.
		Restart("Loc_16");
		// UpRot being interactive after the restart shows that the rings' game opens from the
		// saved pre-game outcome.
		Assert.True(((BaseMasterInterfaceControl)WindowMgr.GetCurrentWindowControl().GetInterfaceControl("UpRot")).interfaceInteractive);
		TestGame.Do("click Loc_16/UpRot", "wait 1.5");
		Assert.Equal("1,2,3,4,5,0", Ints(Saved("Loc_16")["Runes"]));
		Restart("Loc_16");
		Assert.Equal("1,2,3,4,5,0", Ints(Saved("Loc_16")["Runes"]));
		// Twelve moves and rotations solve the rings. The 1.5 s gaps let each turn finish before
		// the next press.
		foreach (string b in "DownMove DownRot DownMove DownRot DownMove DownRot DownRot DownRot DownMove DownRot DownRot DownMove".Split(' '))
		{
			TestGame.Do("click Loc_16/" + b, "wait 1.5");
		}
		TestGame.Do("wait 6");
		Assert.True(Solved("Loc_16"));
		NoErrors();
	}

	static bool ZoomEnabled(string window)
	{
		// Always reads Loc_06's Zoom_ control, even while another window is current.
		return ((BaseMasterInterfaceControl)WindowMgr.GetWindowControl("Loc_06").GetInterfaceControl("Zoom_" + window)).interfaceEnabled;
	}

	[Fact]
	public void AGameContinuedAndSolvedGoesToItsLocationWithTheEntryClosed()
	{
		Start("Loc_65");
		Skip("Loc_65");
		Assert.Equal("Loc_06", WindowMgr.GetCurrentWindowControl().iName);
		Assert.False(ZoomEnabled("Loc_65"));
		// The skip leaves Boxes in order, from 0 through 24.
		Assert.Equal(string.Join(",", Enumerable.Range(0, 25)), Ints(Saved("Loc_65")["Boxes"]));
	}

	[Fact]
	public void Loc82SkipMovesTheGearsHome()
	{
		Start("Loc_82");
		Skip("Loc_82");
		Hashtable chips = (Hashtable)Saved("Loc_82")["Chips"];
		// Reads gears 0 to 4 by string key. The skip leaves them in slots 0, 1, 3, 5 and 4.
		Assert.Equal("0,1,3,5,4", string.Join(",", new[] { "0", "1", "2", "3", "4" }.Select(k => chips[k])));
	}

	[Fact]
	public void Loc65HandlesTurnBlocksHome()
	{
		// A first play without saved handles turns them from the scene's positions.
		TestGame.Continue("Loc_65", game => Unsaved("Ctrls"));
		Clean("Loc_65");
		string start = Ints(Saved("Loc_65")["Boxes"]);
		TestGame.Do("click Loc_65/Handles/han11", "wait 1.5");
		Assert.NotEqual(start, Ints(Saved("Loc_65")["Boxes"]));
		Restart("Loc_65");
		Assert.Equal(1, (int)((ArrayList)Saved("Loc_65")["Ctrls"])[10]);
		TestGame.Do("click Loc_65/Handles/han6", "wait 1.5", "click Loc_65/Handles/han1", "wait 4");
		Assert.Equal(string.Join(",", Enumerable.Range(0, 25)), Ints(Saved("Loc_65")["Boxes"]));
		Assert.True(Solved("Loc_65"));
		NoErrors();
		Assert.Equal(300f, EngineHost.FindPath("Loc_65/box/box1").transform.localPosition.x);
	}

	/// <summary>Holds an inventory item on the cursor and presses a control with it.</summary>
	static void Use(string item, string path)
	{
		// A bare GameObject named after the item is plugged onto the cursor, so no inventory slot
		// is involved; the click hands it to the control.
		Cur.PlugObject(new GameObject(item));
		TestGame.Do("click " + path, "wait 0.5");
	}

	/// <summary>
	/// xy holds x,y pairs. The first pair is where the press happens, each later pair is one move
	/// followed by 0.1 s, and the release follows the last pair.
	/// </summary>
	static void Drag(string path, params float[] xy)
	{
		TestGame.Do("mouse " + xy[0] + " " + xy[1], "down " + path);
		for (int i = 2; i < xy.Length; i += 2)
		{
			TestGame.Do("mouse " + xy[i] + " " + xy[i + 1], "wait 0.1");
		}
		TestGame.Do("up", "wait 0.5");
	}

	[Fact]
	public void Loc25MagicBoxesStartTheGameAndCardsSwap()
	{
		TestGame.Continue("Loc_25", game => TestGame.WriteInventory("Skull", "MagicBox1", "MagicBox2"));
		Clean("Loc_25");
		TestGame.Do("click Loc_25/cards/_x0031_", "wait 0.5");
		// A card clicked before the magic box is used leaves LastCard at -1, meaning no card is
		// selected.
		Assert.Equal(-1, (int)Saved("Loc_25")["LastCard"]);
		// Used while the strip still fades in: the emptied third slot is redrawn without an error.
		TestGame.Do("click Loc_25/Bag", "wait 1", "click Console/border_Inv/Inventory2", "click Loc_25/CheckCards", "wait 0.5");
		Assert.True(Reg.Get<bool>("PLAYER", "Loc_25_MagicBox1"));
		Assert.DoesNotContain("Error:", TestGame.Log);
		// The card the box showed is saved with the use: it is there after a restart.
		Restart("Loc_25");
		Assert.True(((BaseMasterInterfaceControl)WindowMgr.GetCurrentWindowControl().GetInterfaceControl("Card4")).interfaceEnabled);
		Use("MagicBox2", "Loc_25/CheckCards");
		Assert.True(((BaseMasterInterfaceControl)WindowMgr.GetCurrentWindowControl().GetInterfaceControl("Card6")).interfaceInteractive);
		TestGame.Do("click Loc_25/cards/_x0034_", "wait 0.5");
		Assert.Equal(3, (int)Saved("Loc_25")["LastCard"]);
		TestGame.Do("click Loc_25/cards/_x0034_", "wait 0.5");
		// A second click on the same card clears the selection back to -1.
		Assert.Equal(-1, (int)Saved("Loc_25")["LastCard"]);
		TestGame.Do("click Loc_25/cards/_x0031_", "wait 0.5");
		Restart("Loc_25");
		// The selection made just before the restart comes back from the save.
		Assert.Equal(0, (int)Saved("Loc_25")["LastCard"]);
		TestGame.Do("click Loc_25/cards/_x0033_", "wait 5");
		Assert.Equal("2,0,5,4,8,6,3,1,7", Ints(Saved("Loc_25")["Places"]));
		Assert.True(Solved("Loc_25"));
		NoErrors();
	}

	[Fact]
	public void Loc08ChipsSlideAlongFreeEdges()
	{
		Start("Loc_08");
		Clean("Loc_08");
		// Dragging Chip0 upward along its edge moves it into slot 1.
		Drag("Loc_08/Chip0", 375.5f, 650f, 376.5f, 533f);
		Assert.Equal(1, (int)((Hashtable)Saved("Loc_08")["Chips"])["0"]);
		// Chip7 goes left and then down, ending in slot 3.
		Drag("Loc_08/Chip7", 493f, 340f, 375f, 340f, 375.5f, 407f);
		Assert.Equal(3, (int)((Hashtable)Saved("Loc_08")["Chips"])["7"]);
		Restart("Loc_08");
		Assert.Equal(375.5f, EngineHost.FindPath("Loc_08/Chip7").transform.localPosition.x);
		Drag("Loc_08/Chip2", 681f, 340f, 588f, 435f, 491f, 530f);
		TestGame.Do("wait 4");
		Assert.True(Solved("Loc_08"));
		NoErrors();
	}

	[Fact]
	public void Loc24PiecesFillTheBoard()
	{
		Start("Loc_24");
		Clean("Loc_24");
		float[][] init = { new[] { 180f, 650f }, new[] { 180f, 470f }, new[] { 180f, 300f }, new[] { 850f, 650f }, new[] { 850f, 470f }, new[] { 850f, 300f }, new[] { 180f, 230f } };
		float[][] done = { new[] { 412.5f, 607f }, new[] { 586f, 538f }, new[] { 654f, 572.5f }, new[] { 412.5f, 503.5f }, new[] { 378f, 364.5f }, new[] { 516f, 364.5f }, new[] { 620.5f, 365.5f } };
		Drag("Loc_24/Chip0", init[0][0], init[0][1], done[0][0] + 10f, done[0][1] - 8f);
		// Dropped 10 px right and 8 px low, the chip still snaps exactly to its target at 412.5,
		// 607.
		Assert.StartsWith("412.5, 607", (string)((ArrayList)Saved("Loc_24")["ChipsCurrPos"])[0]);
		Drag("Loc_24/Chip3", init[3][0], init[3][1], done[0][0], done[0][1]);
		// The target is already taken by Chip0, so Chip3 returns to its start at 850, 650.
		Assert.StartsWith("850, 650", (string)((ArrayList)Saved("Loc_24")["ChipsCurrPos"])[3]);
		Restart("Loc_24");
		Assert.Equal(412.5f, EngineHost.FindPath("Loc_24/Chip0").transform.localPosition.x);
		// On the window drawn at half size the chips still follow the cursor.
		EngineHost.FindPath("Loc_24").transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		for (int i = 1; i < 7; i++)
		{
			// Start and target points are both halved to match the 0.5 scale.
			Drag("Loc_24/Chip" + i, init[i][0] / 2, init[i][1] / 2, done[i][0] / 2, done[i][1] / 2);
		}
		TestGame.Do("wait 1");
		Assert.True(Solved("Loc_24"));
		NoErrors();
	}

	[Fact]
	public void Loc24ChipsWithoutASavedLayoutGoBackWhereTheyStood()
	{
		TestGame.Continue("Loc_24", game =>
		{
			Unsaved("ChipsInitPos", "ChipsCurrPos");
			string bundle = Path.Combine(game, "Load", "Bundles", "Loc_24.unity3d");
			// Gives Chip3 and Chip4 explicit scene positions, because no saved layout exists to
			// supply them.
			File.WriteAllText(bundle, File.ReadAllText(bundle).Replace("Chip3\n", "Chip3 @ 850, 650, 0\n").Replace("Chip4\n", "Chip4 @ 850, 470, 0\n"));
		});
		Clean("Loc_24");
		// Dropped off the board, a chip goes back; the chips not moved are saved where they stand.
		Drag("Loc_24/Chip3", 850f, 650f, 850f, 300f);
		Assert.Equal(850f, EngineHost.FindPath("Loc_24/Chip3").transform.localPosition.x);
		Assert.StartsWith("850, 470", (string)((ArrayList)Saved("Loc_24")["ChipsCurrPos"])[4]);
		NoErrors();
	}

	[Theory]
	[InlineData("Loc_08")]
	[InlineData("Loc_10")]
	[InlineData("Loc_16")]
	[InlineData("Loc_24")]
	[InlineData("Loc_25")]
	[InlineData("Loc_35_zoom2")]
	public void SkipSolvesTheGameThroughItsFinalMove(string window)
	{
		// Skip's own assertions form the whole check for each listed game.
		Start(window);
		Skip(window);
	}
}
