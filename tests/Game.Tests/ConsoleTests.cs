/*
 * Drives the game through TestGame command strings (clicks, waits, keys and mouse moves), then
 * checks state read back from WindowMgr, the Reg registry, scene objects and the log. Most tests
 * begin with Start, which continues into Loc_03_HO and records the log length so that NoErrors
 * only inspects output written afterwards. The helpers read the scene's hidden-object controls and
 * saved config through the window's iInterwindowHash and iConfig tables, and SolveSet clicks every
 * listed object until FoundedItems opens. The last tests continue into Loc_05, or edit the game's
 * object data before continuing, to reach Console behaviour started from a world location.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObteRia;
using UnityEngine;
using Xunit;

/// <summary>
/// The Console overlay, the hidden-object scene Loc_03_HO, found items, tips, pause and the
/// dialogue faces, played from a saved game that continues in Loc_03_HO.
/// </summary>
public class ConsoleTests
{
	/// <summary>
	/// Window name of the hidden-object scene, and also the path prefix for its objects in click
	/// commands, as in "Loc_03_HO/back".
	/// </summary>
	const string HO = "Loc_03_HO";

	/// <summary>
	/// Must run before the helpers below are used. The Equal check stops the test early if the
	/// saved game opened some other window, and _from is taken after the load so that loading
	/// output is not counted by NoErrors.
	/// </summary>
	static void Start()
	{
		TestGame.Continue(HO);
		Assert.Equal(HO, Current);
		_from = TestGame.Log.Length;
	}

	/// <summary>
	/// Log offset where the current test's own output begins; it is set by Start, and NoErrors
	/// reads only from here on.
	/// </summary>
	static int _from;

	/// <summary>
	/// Name of the window WindowMgr currently shows, compared with names such as "FoundedItems",
	/// "TipsYesNo" or "GamePause" to tell where play has moved.
	/// </summary>
	static string Current
	{
		get { return WindowMgr.GetInstance().currWindowName; }
	}

	static BaseWindowControl Window(string name)
	{
		return WindowMgr.GetWindowControl(name);
	}

	/// <summary>
	/// Map from object name to control for the objects the scene asks for now, stored by the scene
	/// under "HOControlSet". It is read fresh on each use because solving a set replaces it with
	/// the next set's objects.
	/// </summary>
	static Dictionary<string, HiddenObjectInterfaceControl> HOSet
	{
		get { return (Dictionary<string, HiddenObjectInterfaceControl>)Window(HO).iInterwindowHash["HOControlSet"]; }
	}

	/// <summary>
	/// The scene's saved-state table, holding keys such as CurrentHOSet and SolvedHOSet that are
	/// checked after a set is solved.
	/// </summary>
	static Hashtable Saved
	{
		get { return (Hashtable)Window(HO).iConfig["Saved"]; }
	}

	/// <summary>
	/// Reads a SpriteTextMesh label by hierarchy path; if GameObject.Find returns null, the call
	/// throws and the test fails.
	/// </summary>
	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<SpriteTextMesh>().Text;
	}

	static void SolveSet()
	{
		// The keys are copied first because the last click replaces the set being walked. The 1.5
		// s wait after each click lets that find finish before the next one.
		foreach (string name in HOSet.Keys.ToList())
		{
			TestGame.Do("click " + HO + "/" + name, "wait 1.5");
		}
	}

	/// <summary>Solves the current set and takes the found item from FoundedItems.</summary>
	static void FindItem()
	{
		SolveSet();
		// The 1 s wait lets FoundedItems open before its Close button is clicked, and the 2 s wait
		// lets the scene come back.
		TestGame.Do("wait 1", "click FoundedItems/Close", "wait 2");
	}

	static void NoErrors()
	{
		// Only the log after _from is searched, so errors printed while loading the saved game do
		// not fail the test.
		Assert.DoesNotContain("Error:", TestGame.Log.Substring(_from));
	}

	[Fact]
	public void FoundObjectsAreStruckOffAndTheLastSolvesTheScene()
	{
		Start();
		// The saved game chooses the active set. With sets numbered 1 and 2, 3 - set is the other
		// one (1 gives 2, 2 gives 1), which is checked after the solve.
		int set = (int)Saved["CurrentHOSet"];
		Assert.Equal(4, HOSet.Count);
		Assert.Equal("4", Text("Console/border_HO/textCount"));
		// Key objects carry set number 0, while every other object carries the current set's
		// number.
		Assert.All(HOSet.Values, c => Assert.Equal(c.iName.StartsWith("Key") ? 0 : set, c.setNum));
		string first = HOSet.Keys.First();
		TestGame.Do("click " + HO + "/" + first, "wait 1.5");
		// Finding one object lowers the console counter from 4 to 3 and adds a Stroke child to its
		// console label. The label's text stays the registry text for that object.
		Assert.Equal("3", Text("Console/border_HO/textCount"));
		Assert.NotNull(HOSet[first].consoleItem.transform.Find("Stroke"));
		Assert.Equal(Reg.GetText(HO, first), HOSet[first].consoleItem.GetComponent<SpriteTextMesh>().Text);

		// Solving the rest opens FoundedItems with the Key, records the set in SolvedHOSet and
		// sets CurrentHOSet to 0 until the scene is back.
		SolveSet();
		Assert.Equal("FoundedItems", Current);
		Assert.Contains("Action [Found: Key] of [Loc_03_HO/Loc_03_HO]", TestGame.Log);
		Assert.Equal(new ArrayList { set }, Saved["SolvedHOSet"]);
		Assert.Equal(0, Saved["CurrentHOSet"]);

		// Back in the scene the other set is up, with the second key object.
		TestGame.Do("click FoundedItems/Close", "wait 2");
		// On return the other set is active, its key object is Key2, and the counter is back at 4.
		Assert.Equal(3 - set, (int)Saved["CurrentHOSet"]);
		Assert.Contains("Key2", HOSet.Keys);
		Assert.Equal("4", Text("Console/border_HO/textCount"));
		NoErrors();
	}

	static string CursorType()
	{
		// Reads Cur's private static _type by reflection, since the cursor type has no public
		// getter here; "Penalty" marks a punished misclick.
		return (string)typeof(Cur).GetField("_type", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
	}

	[Fact]
	public void MisclickIsPenalisedAboveEasyOnly()
	{
		Start();
		// At the starting difficulty a click on the background leaves the cursor unpunished. Once
		// PLAYER/Difficulty is 1, the same click turns the cursor to Penalty.
		TestGame.Do("click " + HO + "/back");
		Assert.NotEqual("Penalty", CursorType());
		Reg.Set<int>("PLAYER", "Difficulty", 1);
		TestGame.Do("click " + HO + "/back");
		Assert.Equal("Penalty", CursorType());
		// A found object is no misclick.
		TestGame.Do("mouse 0 0", "click " + HO + "/" + HOSet.Keys.First(), "wait 1.5");
		Assert.NotEqual("Penalty", CursorType());
		// Solved, the scene stops penalising.
		Cur.Set(Cur.Types.Default);
		// The cursor was reset to Default just before, so a Penalty after the close could only
		// come from the click on the solved scene.
		SolveSet();
		TestGame.Do("click FoundedItems/Close", "wait 0.1", "click " + HO + "/back");
		Assert.NotEqual("Penalty", CursorType());
	}

	[Fact]
	public void FoundItemGoesToTheInventoryAndIsPickedAndReturned()
	{
		Start();
		FindItem();
		Assert.Equal(HO, Current);
		Assert.Equal(new List<string> { "Key" }, InventoryMgr.GetObjectList());
		// After the close, the shared FoundedItemsList in Actions yields no entry and the Key is
		// no longer a child of FoundedItems.
		Assert.Null(Reg.GetShared<ArrayList>("Actions", "FoundedItemsList").Cast<object>().FirstOrDefault());
		Assert.Null(GameObject.Find("FoundedItems").transform.Find("Key"));

		// The Bag click switches the Console to its inventory strip, where the Key is shown in
		// slot Inventory1.
		TestGame.Do("click " + HO + "/Bag", "wait 1");
		Assert.Equal(ConsoleType.Inventory, Reg.Get<ConsoleType>("COMMON", "ConsoleType"));
		GameObject slot = GameObject.Find("Console/border_Inv/Inventory1");
		Assert.True(slot.renderer.enabled);
		// Holding the mouse down shows the item's tip. Releasing it plugs the Key onto the cursor
		// and makes the slot non-interactive while the Key is held.
		TestGame.Do("down Console/border_Inv/Inventory1", "wait 0.2");
		Assert.Equal("Old key", Text("Console/border_Inv/Inventory1/InvTips"));
		TestGame.Do("up", "wait 0.5");
		Assert.Equal("Key", Cur.GetPlugObjectName());
		Assert.False(slot.GetComponent<BaseMasterInterfaceControl>().interfaceInteractive);

		// A far click sends it back into its slot.
		TestGame.Do("click " + HO + "/back", "wait 1");
		// A click on the background empties the cursor, makes the slot interactive again and
		// leaves the inventory unchanged.
		Assert.Equal("", Cur.GetPlugObjectName());
		Assert.True(slot.GetComponent<BaseMasterInterfaceControl>().interfaceInteractive);
		Assert.Equal(new List<string> { "Key" }, InventoryMgr.GetObjectList());
		NoErrors();
	}

	[Fact]
	public void HintOwlPointsAtAnObjectAndRecharges()
	{
		Start();
		// QuickCharge is set before the hint is used; the owl is then expected to be usable again
		// about 3.2 s after its click.
		Reg.Set<bool>("COMMON", "QuickCharge", true);
		BaseMasterInterfaceControl hint = (BaseMasterInterfaceControl)Window("Console").GetInterfaceControl("Hint");
		// GetObjectForHint chooses the hint target, which must be one of the current set's
		// objects.
		GameObject target = BaseWindowControl.GetObjectForHint();
		Assert.Contains(target.name, HOSet.Keys);
		TestGame.Do("click Console/Hint", "wait 1.2");
		Assert.False(hint.interfaceInteractive);
		Transform eye = GameObject.Find("Console/border_Right/Hint_Owl_Eyes/anchor0").transform;
		// The eye anchor has to come more than 1 unit nearer the target during the 2 s wait, which
		// shows it moves toward the object.
		float before = Vector2.Distance(eye.position, target.transform.position);
		TestGame.Do("wait 2");
		Assert.True(Vector2.Distance(eye.position, target.transform.position) < before - 1f);
		Assert.True(hint.interfaceInteractive);
		// Finding an object takes the trails away.
		TestGame.Do("click " + HO + "/" + target.name, "wait 1.5");
		Assert.Null(GameObject.Find("Console/border_Right/Hint_Owl_Eyes/anchor0"));
		NoErrors();
	}

	[Fact]
	public void HintWithNothingToPointAtShowsAThoughtThatAFarClickHides()
	{
		Start();
		// The hint is clicked after the Bag is opened. In that state it shows the thought text in
		// PlaneFieldUp and sets ShowThought, instead of pointing at an object.
		TestGame.Do("click " + HO + "/Bag", "wait 1", "click Console/Hint", "wait 0.5");
		Assert.Equal("There is nothing to do here right now.", Text("Console/PlaneFieldUp/TextFieldUp"));
		Assert.True(Reg.Get<bool>("COMMON", "ShowThought"));
		// A background click clears ShowThought and deactivates PlaneFieldUp.
		TestGame.Do("click " + HO + "/back", "wait 0.5");
		Assert.False(Reg.Get<bool>("COMMON", "ShowThought"));
		Assert.False(GameObject.Find("Console").transform.Find("PlaneFieldUp").gameObject.activeSelf);
	}

	[Fact]
	public void HardDifficultyHasNoHintAndCheatsChargeIt()
	{
		Start();
		BaseMasterInterfaceControl hint = (BaseMasterInterfaceControl)Window("Console").GetInterfaceControl("Hint");
		// At Difficulty 2 a hint click leaves the owl non-interactive with no eye trail. F9 makes
		// it interactive again within 3 s.
		Reg.Set<int>("PLAYER", "Difficulty", 2);
		TestGame.Do("click Console/Hint", "wait 0.5");
		Assert.False(hint.interfaceInteractive);
		Assert.Null(GameObject.Find("Console/border_Right/Hint_Owl_Eyes/anchor0"));
		TestGame.Do("key F9", "wait 3");
		Assert.True(hint.interfaceInteractive);
	}

	[Fact]
	public void DialoguePlaysItsLinesAndEndsInItsCallback()
	{
		Start();
		// Clicking a character opens its Dlg_ window and switches the Console to the dialogue
		// layout, showing the first line.
		TestGame.Do("click " + HO + "/Martin", "wait 1");
		Assert.Equal("Dlg_Martin", Current);
		Assert.Equal(ConsoleType.Dialogue, Reg.Get<ConsoleType>("COMMON", "ConsoleType"));
		Assert.Equal("Good evening.", Text("Console/border_Dialogue/textDlgMessage"));
		GameObject mouth = GameObject.Find("Dlg_Martin/rot");
		bool opened = false;
		// The mouth (rot) is polled 30 times at 0.05 s, 1.5 s in all. The test passes if the mouth
		// is seen open at least once, since it is visible only on some frames.
		for (int i = 0; i < 30; i++)
		{
			TestGame.Do("wait 0.05");
			opened |= mouth.renderer.enabled;
		}
		Assert.True(opened);
		TestGame.Do("click Console/NextDialogue", "wait 0.5");
		Assert.Equal("Farewell.", Text("Console/border_Dialogue/textDlgMessage"));
		// TalkedMartin is still false on the last line. It is set only by the callback run after
		// the final Next click, which also closes the mouth and returns to the scene.
		Assert.False(Reg.Get<bool>("PLAYER", "TalkedMartin"));
		TestGame.Do("click Console/NextDialogue", "wait 1");
		Assert.True(Reg.Get<bool>("PLAYER", "TalkedMartin"));
		Assert.Equal(HO, Current);
		Assert.False(mouth.renderer.enabled);
		NoErrors();
	}

	/// <summary>
	/// The mouth sits at a different depth under each face's window, so its path below
	/// Dlg_&lt;face&gt; is passed with the face.
	/// </summary>
	[Theory]
	[InlineData("Monah", "monah/rot")]
	[InlineData("Monah2", "rot")]
	[InlineData("Wulf", "Wulf/rot")]
	public void EveryFaceTalksAndSkipEndsTheDialogue(string face, string mouthPath)
	{
		Start();
		TestGame.Do("click " + HO + "/" + face, "wait 1");
		Assert.Equal("Dlg_" + face, Current);
		GameObject mouth = GameObject.Find("Dlg_" + face + "/" + mouthPath);
		bool opened = false;
		for (int i = 0; i < 20; i++)
		{
			TestGame.Do("wait 0.05");
			opened |= mouth.renderer.enabled;
		}
		Assert.True(opened);
		TestGame.Do("click Console/SkipDialogue", "wait 1");
		Assert.True(Reg.Get<bool>("PLAYER", "Talked" + face));
		Assert.Equal(HO, Current);
		// Talked to again, the first line is heard again on the dialogue channel.
		TestGame.Do("wait 2", "click " + HO + "/" + face, "wait 0.5");
		Assert.True(GameObject.Find("DialoguePlayer").GetComponent<AudioSource>().isPlaying);
		NoErrors();
	}

	[Fact]
	public void TipShowsAndAFarClickHidesIt()
	{
		Start();
		TestGame.Do("click " + HO + "/Note", "wait 1");
		// While Tips shows, input is limited: Cup is refused but Hint stays allowed.
		Assert.True(WindowMgr.CheckVizibility("Tips"));
		Assert.Equal(Reg.GetText("Tips", "1"), Text("Tips/border/textTips"));
		Assert.False(InputMgr.IsAllowed("Cup"));
		Assert.True(InputMgr.IsAllowed("Hint"));
		TestGame.Do("click " + HO + "/back", "wait 1");
		Assert.False(WindowMgr.CheckVizibility("Tips"));
		Assert.True(InputMgr.IsAllowed("Cup"));
		// Once its tip is hidden the Note control is disabled, so that tip is not shown again from
		// it.
		Assert.False(((BaseMasterInterfaceControl)Window(HO).GetInterfaceControl("Note")).interfaceEnabled);
		NoErrors();
	}

	[Theory]
	[InlineData(HO + "/back")]
	[InlineData("Console/Hint")]
	public void ATipTheSceneShowsHidesOnAFarClickOrItsControl(string click)
	{
		// The prepare callback rewrites the scene's set-up action in the object data so it also
		// shows tip 1, with skip on and Hint as its control. The tip therefore opens on entry
		// without any click.
		TestGame.Continue(HO, game => TestGame.EditObjects(s => s.Replace("ChooseObjectSetOf, 2; CallTo: Console, SetHOConsole",
			"ChooseObjectSetOf, 2; CallTo: Console, SetHOConsole; Tips: number=1, skip=true, control=Hint")));
		TestGame.Do("wait 1");
		Assert.True(WindowMgr.CheckVizibility("Tips"));
		// Either a background click or the tip's own control (Hint) hides it and lifts the input
		// limit.
		TestGame.Do("click " + click, "wait 1");
		Assert.False(WindowMgr.CheckVizibility("Tips"));
		Assert.True(InputMgr.IsAllowed("Cup"));
		NoErrors();
	}

	[Fact]
	public void SkippingTipsAsksWhetherToShowThem()
	{
		Start();
		TestGame.Do("click " + HO + "/Note", "wait 1", "click Tips/SkipTips", "wait 1");
		Assert.Equal("TipsYesNo", Current);
		TestGame.Do("click TipsYesNo/No", "wait 1");
		Assert.Equal(HO, Current);
		Assert.False(Reg.Get<bool>("PLAYER", "ShowTips"));
		// Reads the player's profile file to check that ShowTips was written to disk, not only set
		// in the registry.
		Assert.Contains("<key>ShowTips</key>", System.IO.File.ReadAllText(System.IO.Path.Combine(TestGame.Profiles, "Players", "_1_0054.xml")));
		// No tip shows any more.
		TestGame.Do("click " + HO + "/Note", "wait 1");
		Assert.False(WindowMgr.CheckVizibility("Tips"));
		NoErrors();
	}

	[Fact]
	public void EscapeOpensThePauseAndReturnsTheHeldItem()
	{
		Start();
		FindItem();
		TestGame.Do("click " + HO + "/Bag", "wait 1", "click Console/border_Inv/Inventory1", "wait 0.5");
		Assert.Equal("Key", Cur.GetPlugObjectName());
		// Escape opens GamePause and returns the held Key to the inventory. A second Escape goes
		// back to the scene and records it as LastWindow.
		TestGame.Do("key Escape", "wait 1");
		Assert.Equal("GamePause", Current);
		Assert.Equal("", Cur.GetPlugObjectName());
		Assert.Equal(new List<string> { "Key" }, InventoryMgr.GetObjectList());
		TestGame.Do("key Escape", "wait 1");
		Assert.Equal(HO, Current);
		Assert.Equal(HO, Reg.Get<string>("PLAYER", "LastWindow"));
		// The Console's menu button opens it too: it has no Accept, so the held item does not stop it.
		TestGame.Do("click " + HO + "/Bag", "wait 1", "click Console/border_Inv/Inventory1", "wait 0.5");
		Assert.Equal("Key", Cur.GetPlugObjectName());
		TestGame.Do("click Console/border_Left/Menu", "wait 1");
		Assert.Equal("GamePause", Current);
		Assert.Equal("", Cur.GetPlugObjectName());
		Assert.Equal(new List<string> { "Key" }, InventoryMgr.GetObjectList());
		NoErrors();
	}

	[Fact]
	public void DiaryMessageFlashesTheDiaryUntilItIsOpened()
	{
		Start();
		FindItem();
		// The found item sets the shared flag 3/Left, while DiaryMessages 3/Left stays false. The
		// Console's saved DiaryMsgAnim turns the diary glow on.
		Assert.True(Reg.GetShared<bool>("3", "Left"));
		Assert.False(Reg.GetShared<bool>("DiaryMessages", "3/Left"));
		Hashtable saved = (Hashtable)Window("Console").iConfig["Saved"];
		Assert.Equal(true, saved["DiaryMsgAnim"]);
		Assert.True(GameObject.Find("Console/border_Left/DiaryAnim/DiaryAnchor/Diary_Glow").renderer.enabled);
		// Opening DiaryBook clears DiaryMsgAnim both in the Console's live config and in the
		// OBJECTS section of the registry.
		TestGame.Do("click Console/border_Left/DiaryAnim/DiaryAnchor/Diary1", "wait 1.5");
		Assert.Equal("DiaryBook", Current);
		Assert.Equal(false, saved["DiaryMsgAnim"]);
		Assert.Equal(false, ((Hashtable)((Hashtable)Reg.GetSection("OBJECTS")["Console"])["Saved"])["DiaryMsgAnim"]);
		TestGame.Do("click DiaryBook/Close", "wait 1");
		Assert.Equal(HO, Current);
		NoErrors();
	}

	[Fact]
	public void CheatsMarkTheObjectsToFind()
	{
		Start();
		HiddenObjectInterfaceControl cup = HOSet.Values.First();
		// F9 toggles the marking. The first press swaps the object's material to HOMarked and
		// starts changing its scale; the second restores the material and a scale of one.
		TestGame.Do("key F9", "wait 0.5");
		Assert.Equal("HOMarked", cup.renderer.sharedMaterial.name);
		Vector3 a = cup.transform.localScale;
		TestGame.Do("wait 0.4");
		Assert.NotEqual(a, cup.transform.localScale);
		TestGame.Do("key F9", "wait 0.5");
		Assert.NotEqual("HOMarked", cup.renderer.sharedMaterial.name);
		Assert.Equal(Vector3.one, cup.transform.localScale);
	}

	// ---- the Console's parts that a location of the world starts

	[Fact]
	public void NoteFliesIntoTheDiaryAndLeavesItsMessage()
	{
		// Clicking Loc_05's Note blocks Portrait input while the note is in flight (checked at 0.5
		// s) and allows it again by 2.5 s.
		TestGame.Continue("Loc_05");
		TestGame.Do("click Loc_05/Note", "wait 0.5");
		Assert.False(InputMgr.IsAllowed("Portrait"));
		TestGame.Do("wait 2");
		Assert.True(InputMgr.IsAllowed("Portrait"));
		Assert.True(Reg.GetShared<bool>("2", "Left"));
		// The log line records a diary message without flashing, yet the Diary_Glow renderer is
		// checked as enabled just below.
		Assert.Contains("DiaryMessage (2, Left) from ctrl [Note] in window [Loc_05] with NO flashing", TestGame.Log);
		Assert.False(((BaseMasterInterfaceControl)Window("Loc_05").GetInterfaceControl("Note")).interfaceEnabled);
		Assert.True(GameObject.Find("Console/border_Left/DiaryAnim/DiaryAnchor/Diary_Glow").renderer.enabled);
	}

	[Fact]
	public void PortraitThoughtsChangeAtEveryLook()
	{
		TestGame.Continue("Loc_05");
		string shown = null;
		// Four looks in a row: each thought text must be non-empty and differ from the one shown
		// just before.
		for (int i = 0; i < 4; i++)
		{
			TestGame.Do("click Loc_05/Portrait", "wait 0.5");
			string text = Text("Console/PlaneFieldUp/TextFieldUp");
			Assert.NotEqual(shown, text);
			Assert.NotEqual("", text);
			shown = text;
		}
	}

	[Fact]
	public void AnEighthItemMakesTheStripScroll()
	{
		// Seven items are written to the inventory before continuing, so Matches becomes the
		// eighth.
		TestGame.Continue("Loc_05", game => TestGame.WriteInventory("Skull", "MagicBox1", "MagicBox2", "Stickers", "Key", "Candle", "Rope"));
		BaseMasterInterfaceControl right = (BaseMasterInterfaceControl)Window("Console").GetInterfaceControl("InventoryRight");
		Assert.False(right.interfaceEnabled);
		// After the close the strip has scrolled so Matches fills slot 7, and Right stays
		// disabled. One Left click shows Skull in slot 1 and enables Right; Right then moves one
		// step back, showing MagicBox1 in slot 1.
		TestGame.Do("click Loc_05/Matches", "wait 2", "click FoundedItems/Close", "wait 2");
		// The strip moves on to show the new item in the last slot.
		Assert.Equal("Matches", GameObject.Find("Console/border_Inv/Inventory7").renderer.material.mainTexture.name);
		Assert.False(right.interfaceEnabled);
		TestGame.Do("click Console/border_Inv/InventoryLeft", "wait 0.5");
		Assert.Equal("Skull", GameObject.Find("Console/border_Inv/Inventory1").renderer.material.mainTexture.name);
		Assert.True(right.interfaceEnabled);
		TestGame.Do("click Console/border_Inv/InventoryRight", "wait 0.5");
		Assert.Equal("MagicBox1", GameObject.Find("Console/border_Inv/Inventory1").renderer.material.mainTexture.name);
	}
}
