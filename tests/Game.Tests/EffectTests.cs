/*
 * Triggers effects through the same command strings that player input would produce, then checks
 * particle emitters, sprite alpha, transforms, played sounds, input permissions and control state
 * at set times. Open continues a saved player into a location and Start boots to the main menu;
 * each records the log offset that NoErrors reads from. Location tests click a control and wait,
 * so the asserted times follow the effects' own durations. Component tests add a component to
 * MainMenu/Play and advance the engine directly through EngineHost. The final tests build a path
 * object by hand for the PathTest walkers to follow.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObteRia;
using UnityEngine;
using Xunit;

/// <summary>
/// The effects, started as the game starts them: a click on a control of Loc_05, Loc_06 or Loc_01
/// runs the FX or Do verb of its action list, a window action calls back, a Kill verb ends those that
/// wait for one. Components the engine attaches to an object are added to an object of the main menu.
/// </summary>
public class EffectTests
{
	/// <summary>
	/// Log offset set by Open or Start; NoErrors reads only from here on.
	/// </summary>
	int _logStart;

	/// <summary>A saved player continued into the window; prepare may change the game folder's files first.</summary>
	void Open(string window, System.Action<string> prepare = null)
	{
		// The Equal check stops the test early if the saved game did not reach the requested
		// window.
		TestGame.Continue(window, prepare);
		Assert.Equal(window, WindowMgr.GetCurrentWindowControl().iName);
		_logStart = TestGame.Log.Length;
	}

	/// <summary>The main menu shown; its "Play" object carries the component under test.</summary>
	GameObject Start()
	{
		// Boots with a player made for Loc_05 and runs 2 s so the main menu is showing before any
		// component is added.
		TestGame.Boot(game => TestGame.MakePlayer("Loc_05", false), 2f);
		Assert.Equal("MainMenu", WindowMgr.GetCurrentWindowControl().iName);
		_logStart = TestGame.Log.Length;
		return Find("MainMenu/Play");
	}

	static void Do(params string[] commands)
	{
		TestGame.Do(commands);
	}

	static void Wait(float seconds)
	{
		// Advances the engine by the given seconds directly, without a command string; used by
		// tests that add components themselves.
		EngineHost.Run(seconds);
	}

	static GameObject Find(string path)
	{
		return EngineHost.FindPath(path);
	}

	/// <summary>The control at "Window/Name".</summary>
	static BaseMasterInterfaceControl Control(string path)
	{
		// The first path part names the window and the second the control; any further parts are
		// ignored.
		string[] p = path.Split('/');
		return (BaseMasterInterfaceControl)WindowMgr.GetWindowControl(p[0]).GetInterfaceControl(p[1]);
	}

	static bool Allowed(string control)
	{
		return InputMgr.IsAllowed(control);
	}

	static bool Played(string sound)
	{
		return SoundMgr.IsSoundPlayed(sound);
	}

	/// <summary>No errors since the window was reached.</summary>
	void NoErrors()
	{
		Assert.DoesNotContain("Error:", TestGame.Log.Substring(_logStart));
	}

	// ---- FX prefabs: Init restricts input, Kill restores it, the callback runs on the control's window

	[Fact]
	public void PitDarkensThenCallsBackDisablesThePitAndFades()
	{
		// At 0.8 s the black hole clone is at alpha 0.6 and Rope is disabled. By 1.8 s the
		// callback has enabled Rope, disabled Pit, removed the FX and restored input. By 2.5 s the
		// hole has faded and been destroyed.
		Open("Loc_06");
		Do("click Loc_06/Pit", "wait 0.8");
		GameObject hole = Find("Loc_06/Pit/blackHole(Clone)");
		Assert.Equal(0.6f, Sprt.GetAlpha(hole), 2);
		Assert.False(Control("Loc_06/Rope").interfaceEnabled);
		Do("wait 1");
		Assert.True(Control("Loc_06/Rope").interfaceEnabled);
		Assert.False(Control("Loc_06/Pit").interfaceEnabled);
		Assert.Null(Find("Loc_06/Pit/BlackHoleFX(Clone)"));
		Assert.True(Allowed("Mirror"));
		Do("wait 0.7");
		// The == comparison uses Unity's overloaded equality, which reports a destroyed object as
		// null even while the C# reference is still set.
		Assert.True(hole == null);
		NoErrors();
	}

	[Fact]
	public void MirrorBlackHoleLeavesOnlyTheMenuUsableUntilItsEnd()
	{
		Open("Loc_06");
		Do("click Loc_06/Mirror", "wait 0.5");
		// While the mirror's black hole runs, only Menu input is allowed; by 1.1 s Mirror is
		// disabled and input is back.
		Assert.False(Allowed("Pit"));
		Assert.True(Allowed("Menu"));
		Do("wait 0.6");
		Assert.False(Control("Loc_06/Mirror").interfaceEnabled);
		Assert.True(Allowed("Pit"));
		GameObject hole = Find("Loc_06/Mirror/blackHole(Clone)");
		Assert.Equal(1f, Sprt.GetAlpha(hole), 2);
		Do("wait 1.1");
		Assert.True(hole == null);
		NoErrors();
	}

	[Fact]
	public void LockedDoorHoldsItsBlackHoleUntilTheOwlKillsIt()
	{
		Open("Loc_06");
		// The door's lock FX stays until an explicit kill. Clicking Owl removes it at once and
		// restores input, and the hole is gone within 0.8 s.
		Do("click Loc_06/Door", "wait 3");
		Assert.True(Control("Loc_06/Owl").interfaceEnabled);
		Assert.NotNull(Find("Loc_06/Door/BlackHoleLockFX(Clone)"));
		Assert.False(Allowed("Pit"));
		Do("click Loc_06/Owl");
		Assert.Null(Find("Loc_06/Door/BlackHoleLockFX(Clone)"));
		Assert.True(Allowed("Pit"));
		Do("wait 0.8");
		Assert.Null(Find("Loc_06/Door/blackHole(Clone)"));
		Assert.False(Control("Loc_06/Owl").interfaceEnabled);
		Assert.True(Control("Loc_06/Door").interfaceEnabled);
		NoErrors();
	}

	[Fact]
	public void PortalBlacksOutTheScreenThenLeadsToLocationFive()
	{
		Open("Loc_06");
		Do("click Loc_06/Portal", "wait 2.2");
		// The console steps aside while the portal closes.
		Assert.Equal(ConsoleType.None, Reg.Get<ConsoleType>("COMMON", "ConsoleType"));
		GameObject plane = Find("blackPlane(Clone)");
		// The plane sits at 512, 384 with full alpha, covering the view before the switch, and is
		// destroyed after it.
		Assert.Equal(new Vector3(512f, 384f, 0f), plane.transform.position);
		Assert.Equal(1f, Sprt.GetAlpha(plane), 2);
		Do("wait 2.5");
		Assert.Equal("Loc_05", WindowMgr.GetCurrentWindowControl().iName);
		Assert.Equal(ConsoleType.Inventory, Reg.Get<ConsoleType>("COMMON", "ConsoleType"));
		Assert.True(plane == null);
		NoErrors();
	}

	[Fact]
	public void FireplaceBurnsWithItsSoundUntilTheBucketPutsItOut()
	{
		Open("Loc_05");
		// The fireplace's fire and its FireLoop sound keep going. The Bucket click ends both at
		// once, with no wait, and disables the fireplace.
		Do("click Loc_05/Fireplace", "wait 3");
		ParticleEmitter fire = Find("Loc_05/Fireplace/fireLoop(Clone)").GetComponent<ParticleEmitter>();
		Assert.True(fire.emit);
		Assert.True(Played("FireLoop"));
		Assert.False(Control("Loc_05/Fireplace").interfaceInteractive);
		Do("click Loc_05/Bucket");
		Assert.False(fire.emit);
		Assert.False(Played("FireLoop"));
		Assert.False(Control("Loc_05/Fireplace").interfaceEnabled);
		Assert.Null(Find("Loc_05/Fireplace/FireLoop(Clone)"));
		NoErrors();
	}

	[Fact]
	public void GhostAnswersAClickOnItsBoxThenLeavesOnceAndFreesTheScene()
	{
		Open("Loc_01");
		const string ghost = "Loc_01/Ghost/Loc_01_ghost(Clone)";
		// The ghost waits for a click on its box. A click at x 600 keeps it waiting; one at x 260
		// triggers it, replacing the wait sound with TerribleSound.
		Do("click Loc_01/Ghost", "wait 0.5");
		Assert.True(Played("Loc_01/GhostWaitSound"));
		Assert.False(Allowed("ToLoc05"));
		Do("mouse 600 400", "click Loc_01/back", "wait 1");
		Assert.True(Played("Loc_01/GhostWaitSound"));
		Do("mouse 260 400", "click Loc_01/back", "wait 0.3");
		Assert.False(Played("Loc_01/GhostWaitSound"));
		Assert.True(Played("Loc_01/TerribleSound"));
		Do("wait 2.5");
		// About 2.5 s later its background is at 0.9 alpha and ToLoc05 is still disabled. After 5
		// s more the ghost is gone and ToLoc05 is usable.
		Assert.Equal(0.9f, Find(ghost + "/Loc01_Ghost/ghostBlackFon").renderer.material.color.a, 3);
		Assert.False(Control("Loc_01/ToLoc05").interfaceEnabled);
		Do("wait 5");
		Assert.Null(Find(ghost));
		Assert.True(Control("Loc_01/ToLoc05").interfaceEnabled);
		Assert.True(Allowed("ToLoc05"));
		Do("wait 3");
		// Three more seconds pass, then the log must hold exactly one Kill line for the ghost.
		Assert.Single(TestGame.Log.Split('\n'), l => l.Contains("Action [Kill: Loc_01_ghost]"));
		NoErrors();
	}

	[Fact]
	public void GhostLeftAliveByItsCallbackStillEndsOnce()
	{
		// The edit removes the Kill from the GhostGone action, so the callback leaves the ghost
		// alive. Its end must still run exactly once, counted by the Disable: FirstVisit line.
		Open("Loc_01", game => TestGame.EditObjects(s => s.Replace("<key>GhostGone</key><string>Kill: Loc_01_ghost; ", "<key>GhostGone</key><string>")));
		Do("click Loc_01/Ghost", "wait 0.5", "mouse 260 400", "click Loc_01/back", "wait 8");
		Assert.NotNull(Find("Loc_01/Ghost/Loc_01_ghost(Clone)"));
		Assert.Single(TestGame.Log.Split('\n'), l => l.Contains("Action [Disable: FirstVisit]"));
		NoErrors();
	}

	// ---- Do actions: Parse, SetCallback, Init from the Do verb; the callback when they end

	[Fact]
	public void BatFliesOnceThenGoes()
	{
		Open("Loc_06");
		GameObject bat = Find("Loc_06/Bat");
		Do("click Loc_06/Bat", "wait 0.5");
		// The Bat's Do animation plays. By 1.1 s the control is disabled and the DoAnimation
		// component has been removed.
		Assert.True(bat.animation.IsPlaying("animBat1"));
		Do("wait 0.6");
		Assert.False(Control("Loc_06/Bat").interfaceEnabled);
		Assert.Null(bat.GetComponent<DoAnimation>());
		NoErrors();
	}

	[Fact]
	public void LeverFollowsTheCursorInsideTheTableAndReturnsWhenLetGo()
	{
		Open("Loc_06");
		GameObject lever = Find("Loc_06/Lever");
		// Pressed at 500, 400, the lever follows the cursor to 550, 420. Dragged to 900, 100 it
		// stops at 599.5, 350.5 on the table's edge. Released, it returns to 500, 400 with z 7 and
		// enables Hatch.
		Do("mouse 500 400", "down Loc_06/Lever", "mouse 550 420", "wait 0.1");
		Assert.Equal(new Vector3(550f, 420f, 0f), lever.transform.localPosition);
		Do("mouse 900 100", "wait 0.1");
		Assert.Equal(599.5f, lever.transform.localPosition.x, 2);
		Assert.Equal(350.5f, lever.transform.localPosition.y, 2);
		Do("up", "wait 0.5");
		Assert.True(Control("Loc_06/Hatch").interfaceEnabled);
		Assert.Equal(new Vector3(500f, 400f, 7f), lever.transform.localPosition);
		NoErrors();
	}

	[Fact]
	public void CrateRaisesDustForItsTimeThenShowsTheKey()
	{
		Open("Loc_05");
		// The dust clone takes offset 10, 20 and scale 2, 3 and emits for under 0.6 s. It then
		// enables Key and is destroyed within 1.1 s more.
		Do("click Loc_05/Crate", "wait 0.1");
		GameObject dust = Find("Loc_05/Crate/DustShot1(Clone)");
		Assert.Equal(new Vector3(10f, 20f, 0f), dust.transform.localPosition);
		Assert.Equal(new Vector3(2f, 3f, 1f), dust.transform.localScale);
		Assert.True(dust.particleEmitter.emit);
		Do("wait 0.5");
		Assert.False(dust.particleEmitter.emit);
		Assert.True(Control("Loc_05/Key").interfaceEnabled);
		Do("wait 1.1");
		Assert.True(dust == null);
		NoErrors();
	}

	[Fact]
	public void PanelSparksWithTheirSoundEachCycleUntilTheSwitch()
	{
		Open("Loc_05");
		Do("click Loc_05/Panel", "wait 0.1");
		// Sparks emit with their sound, stop by 0.5 s and emit again by 1.2 s. They repeat this
		// cycle until Switch stops them and makes Panel interactive again.
		ParticleEmitter sparks = Find("Loc_05/Panel/ElectricSparks(Clone)").particleEmitter;
		Assert.True(sparks.emit);
		Assert.True(Played("ElectroSparks"));
		Do("wait 0.4");
		Assert.False(sparks.emit);
		Do("wait 0.7");
		Assert.True(sparks.emit);
		Assert.False(Control("Loc_05/Panel").interfaceInteractive);
		Do("click Loc_05/Switch");
		Assert.False(sparks.emit);
		Assert.True(Control("Loc_05/Panel").interfaceInteractive);
		NoErrors();
	}

	[Fact]
	public void SignBurstsIntoTurnedSparksAndGoes()
	{
		Open("Loc_05");
		Do("click Loc_05/Sign", "wait 0.1");
		GameObject burst = Find("Loc_05/Sign/Sparks(Clone)");
		Assert.True(burst.particleEmitter.emit);
		// The burst clone is turned to 45 degrees about z, stops emitting by 0.5 s, and leaves
		// Sign disabled.
		Assert.Equal(45f, burst.transform.localEulerAngles.z, 2);
		Do("wait 0.4");
		Assert.False(burst.particleEmitter.emit);
		Assert.False(Control("Loc_05/Sign").interfaceEnabled);
		NoErrors();
	}

	[Fact]
	public void StoveBurnsWithItsSoundUntilTheBucketPutsItOut()
	{
		// The edit inserts minEmission 12 and maxEmission 14 after maxSize 8 in the stove's
		// parameters; the asserts check that the added values reach the emitter.
		Open("Loc_05", game => TestGame.EditObjects(s => s.Replace("maxSize, 8,", "maxSize, 8, minEmission, 12, maxEmission, 14,")));
		Do("click Loc_05/Stove", "wait 2");
		GameObject fire = Find("Loc_05/Stove/AnimFire3(Clone)");
		Assert.Equal(8f, fire.particleEmitter.maxSize);
		Assert.Equal(14f, fire.particleEmitter.maxEmission);
		Assert.Equal(new Vector3(3f, 4f, 1f), fire.transform.localScale);
		Assert.True(Played("FireLoop"));
		Do("click Loc_05/Bucket");
		Assert.False(Played("FireLoop"));
		Assert.False(fire.particleEmitter.emit);
		Assert.False(Control("Loc_05/Stove").interfaceEnabled);
		NoErrors();
	}

	[Fact]
	public void StoveWithoutItsFireStillCallsBackWhenPutOut()
	{
		// The fire prefab file is deleted before the game loads, so the stove runs with no
		// particle object. The Bucket must still reach the callback that disables Stove.
		Open("Loc_05", game => File.Delete(Path.Combine(game, "Game_Data", "Resources", "Particles", "AnimFire3.prefab")));
		Do("click Loc_05/Stove", "wait 1", "click Loc_05/Bucket");
		Assert.False(Control("Loc_05/Stove").interfaceEnabled);
	}

	[Fact]
	public void LampFlickersBetweenItsAlphasUntilTheSwitch()
	{
		Open("Loc_05");
		GameObject lamp = Find("Loc_05/Lamp");
		Do("click Loc_05/Lamp", "wait 0.5");
		// The lamp's alpha alternates between 0.8 and 0.3. Switch removes DoFlashing and makes
		// Lamp interactive again.
		Assert.Equal(0.8f, Sprt.GetAlpha(lamp), 3);
		Do("wait 1");
		Assert.Equal(0.3f, Sprt.GetAlpha(lamp), 3);
		Do("click Loc_05/Switch", "wait 1");
		Assert.Null(lamp.GetComponent<DoFlashing>());
		Assert.True(Control("Loc_05/Lamp").interfaceInteractive);
		NoErrors();
	}

	[Fact]
	public void RadioPlaysItsLoopUntilTheSwitch()
	{
		Open("Loc_05");
		Do("click Loc_05/Radio", "wait 2");
		Assert.True(Played("ElectroSparks1"));
		Do("click Loc_05/Switch");
		Assert.False(Played("ElectroSparks1"));
		Assert.True(Control("Loc_05/Radio").interfaceInteractive);
		NoErrors();
	}

	[Fact]
	public void ClockSoundsEveryCycleUntilTheSwitch()
	{
		Open("Loc_05");
		// The clock's sound plays, is silent at 0.7 s and plays again at 1.1 s. After Switch it
		// stays silent.
		Do("click Loc_05/Clock", "wait 0.1");
		Assert.True(Played("ElectroSparks2"));
		Do("wait 0.6");
		Assert.False(Played("ElectroSparks2"));
		Do("wait 0.4");
		Assert.True(Played("ElectroSparks2"));
		Do("click Loc_05/Switch", "wait 1.5");
		Assert.False(Played("ElectroSparks2"));
		Assert.True(Control("Loc_05/Clock").interfaceInteractive);
		NoErrors();
	}

	[Fact]
	public void BeltScrollsACopyOfItsTextureAndGetsTheOriginalBack()
	{
		Open("Loc_05");
		GameObject belt = Find("Loc_05/Belt");
		Texture texture = belt.renderer.material.mainTexture;
		Do("click Loc_05/Belt", "wait 1");
		// While scrolling, the belt's material has a different texture object, offset 0.5 on x
		// after 1 s. Switch puts back the very same original texture, checked by reference.
		Assert.NotSame(texture, belt.renderer.material.mainTexture);
		Assert.Equal(0.5f, belt.renderer.material.GetTextureOffset("_MainTex").x, 1);
		Do("click Loc_05/Switch");
		Assert.Same(texture, belt.renderer.material.mainTexture);
		Assert.True(Control("Loc_05/Belt").interfaceInteractive);
		NoErrors();
	}

	[Fact]
	public void WatchmanTurnsHisHandAndPuffsEachCycle()
	{
		Open("Loc_06");
		Do("click Loc_06/Watchman", "wait 0.5");
		GameObject anchor = Find("Loc_06/WatchmanAnchor");
		// The watchman's anchor stands at 100, 200 turned to 340 degrees, with a puff at 30, 40.
		// It is back at 0 degrees by 1.35 s, and by 1.85 s a second puff exists.
		Assert.Equal(new Vector3(100f, 200f, 0f), anchor.transform.localPosition);
		Assert.Equal(340f, anchor.transform.localEulerAngles.z, 1);
		Assert.Equal(new Vector3(30f, 40f, 0f), Find("Loc_06/CigarPuffMini(Clone)").transform.localPosition);
		Do("wait 0.85");
		Assert.Equal(0f, anchor.transform.localEulerAngles.z, 1);
		Do("wait 0.5");
		Assert.Equal(2, anchor.transform.parent.GetComponentsInChildren<ParticleEmitter>().Count(e => e.name == "CigarPuffMini(Clone)"));
		NoErrors();
	}

	[Fact]
	public void StarGrowsSpinsAndGoes()
	{
		Open("Loc_06");
		GameObject star = Find("Loc_06/Star");
		Do("click Loc_06/Star", "wait 0.5");
		// The star reaches scale 1, near-full alpha and some rotation by 0.5 s. It shrinks below
		// 0.9 by 0.8 s and is destroyed by 1.1 s, after which the scene can still be left.
		Assert.Equal(1f, star.transform.localScale.x, 1);
		Assert.InRange(Sprt.GetAlpha(star), 0.9f, 1f);
		Assert.NotEqual(0f, star.transform.localEulerAngles.z);
		Do("wait 0.3");
		Assert.True(star.transform.localScale.x < 0.9f);
		Do("wait 0.3");
		Assert.True(star == null);
		Do("click Loc_06/ToLoc05", "wait 1");
		NoErrors();
	}

	// ---- other effect components, attached to an object of a window

	[Fact]
	public void HardCursorDispersesAndComesBack()
	{
		GameObject go = Start();
		// The system cursor hides while 1024 particles fly, 32 x 32 = 1024. By 3.1 s the cursor is
		// back, and both the particle object and the component are gone.
		go.AddComponent<DisperseCursHard>();
		Wait(0.5f);
		Assert.False(Screen.showCursor);
		// One particle a pixel of the 32x32 cursor.
		Assert.Equal(1024, Find("DisperseCursor(Clone)").GetComponent<ParticleEmitter>().particles.Length);
		Wait(2.6f);
		Assert.True(Screen.showCursor);
		Assert.Null(Find("DisperseCursor(Clone)"));
		Assert.Null(go.GetComponent<DisperseCursHard>());
		// A second burst, from the kept pixels, is as large as the first.
		go.AddComponent<DisperseCursHard>();
		Wait(0.5f);
		Assert.Equal(new Vector3(32f, 32f, 1f), Find("DisperseCursor(Clone)").transform.localScale);
		NoErrors();
	}

	[Fact]
	public void SpriteCursorDispersesAndComesBack()
	{
		GameObject go = Start();
		// The sprite is given the HardCurs texture as the source image to break into particles,
		// and its renderer is hidden while they fly.
		go.renderer.material.mainTexture = Resources.Load("Cursors/HardCurs") as Texture;
		go.AddComponent<DisperseCursor>();
		Wait(0.5f);
		Assert.False(go.renderer.enabled);
		Assert.Equal(1024, Find("DisperseCursor(Clone)").GetComponent<ParticleEmitter>().particles.Length);
		Wait(2.6f);
		Assert.True(go.renderer.enabled);
		Assert.Null(Find("DisperseCursor(Clone)"));
		Assert.Null(go.GetComponent<DisperseCursor>());
		NoErrors();
	}

	[Fact]
	public void ParticleFliesAndSpinsAfterFly()
	{
		GameObject go = Start();
		ParticleFly fly = go.AddComponent<ParticleFly>();
		Vector3 start = go.transform.localPosition;
		Wait(0.5f);
		// Until Fly is called the component does not move the object.
		Assert.Equal(start, go.transform.localPosition);
		fly.Fly(new Vector2(10f, 0f));
		Wait(1f);
		float dx = go.transform.localPosition.x - start.x;
		// Fly with 10, 0 moves it between 10.5 and 13.5 units along x within 1 s and leaves it
		// rotated about z.
		Assert.InRange(dx, 10.5f, 13.5f);
		Assert.NotEqual(0f, go.transform.localEulerAngles.z);
		NoErrors();
	}

	[Fact]
	public void FramesJumpUpAndBack()
	{
		GameObject go = Start();
		Vector3 start = go.transform.localPosition;
		FramesJumping jumping = go.AddComponent<FramesJumping>();
		float high = 0f, last = 0f;
		int rests = 0;
		// 120 single engine steps, recording the height above the start after each one.
		for (int i = 0; i < 120; i++)
		{
			EngineHost.Step();
			float dy = go.transform.localPosition.y - start.y;
			high = System.Math.Max(high, dy);
			if (dy == 0f)
			{
				rests++;
			}
			else if (last != 0f)
			{
				// A jump holds its height until the object comes back.
				Assert.Equal(last, dy);
			}
			last = dy;
		}
		// The peak height must be between 2.5 and 5, with more than 10 steps at rest. Disabling
		// the component puts the object back at its start.
		Assert.True(high >= 2.5f && high <= 5f);
		Assert.True(rests > 10);
		jumping.enabled = false;
		Assert.Equal(start, go.transform.localPosition);
		NoErrors();
	}

	[Fact]
	public void ElectricGroupFlickersWithSparksAndSound()
	{
		GameObject go = Start();
		GameObject back = Find("MainMenu/back");
		ElectricFlashingGroup group = go.AddComponent<ElectricFlashingGroup>();
		// The group is given the back sprite to flicker. Within 0.05 s one of the three spark
		// sounds plays, and after 1 s more sparks exist under Play while back's alpha is 1.
		group.objArray = new GameObject[] { back };
		Wait(0.05f);
		Assert.True(SoundMgr.IsSoundPlayed("ElectroSparks") || SoundMgr.IsSoundPlayed("ElectroSparks2") || SoundMgr.IsSoundPlayed("ElectroSparks3"));
		Wait(1f);
		Assert.NotNull(Find("MainMenu/Play/Sparks(Clone)"));
		Assert.Equal(1f, Sprt.GetAlpha(back), 3);
		// Stop removes the component within 0.1 s.
		group.Stop();
		Wait(0.1f);
		Assert.Null(go.GetComponent<ElectricFlashingGroup>());
		NoErrors();
	}

	[Fact]
	public void OneShotSparksPlayTheirTwoSoundsAndSwitchOff()
	{
		GameObject go = Start();
		ParticleEmitter emitter = go.AddComponent<ParticleEmitter>();
		go.AddComponent<ElectroSparcsOneShot>();
		// The emitter is off at 0.5 s and on at 0.9 s with ElectroSparks3. ElectroSparks1 plays by
		// 1.7 s, and by 1.9 s the object is deactivated.
		Wait(0.5f);
		Assert.False(emitter.emit);
		Wait(0.4f);
		Assert.True(emitter.emit);
		Assert.True(SoundMgr.IsSoundPlayed("ElectroSparks3"));
		Wait(0.8f);
		Assert.True(SoundMgr.IsSoundPlayed("ElectroSparks1"));
		Wait(0.2f);
		Assert.False(go.activeSelf);
		NoErrors();
	}

	[Fact]
	public void FlashingShowsAndHidesTheSprite()
	{
		GameObject go = Start();
		Sprt.Alpha(go, 0f);
		Flashing flashing = go.AddComponent<Flashing>();
		// With flashTime 0.5 the sprite rises from 0 to 1 by 0.8 s and is back at 0 by 1.3 s.
		// After Stop it stays at 0.
		flashing.flashTime = 0.5f;
		Wait(0.8f);
		Assert.Equal(1f, Sprt.GetAlpha(go), 3);
		Wait(0.5f);
		Assert.Equal(0f, Sprt.GetAlpha(go), 3);
		flashing.Stop();
		Wait(1f);
		Assert.Equal(0f, Sprt.GetAlpha(go), 3);
		NoErrors();
	}

	[Fact]
	public void FadeAndDestroyFadesOutThenDestroys()
	{
		GameObject go = Start();
		// With animateTime 0.5, alpha is about halfway (0.3 to 0.7) at 0.25 s and the object is
		// destroyed by 0.6 s.
		go.AddComponent<FadeAndDestroy>().animateTime = 0.5f;
		Wait(0.25f);
		Assert.InRange(Sprt.GetAlpha(go), 0.3f, 0.7f);
		Wait(0.35f);
		Assert.True(go == null);
		NoErrors();
	}

	[Fact]
	public void RotateXTurnsAboutX()
	{
		GameObject go = Start();
		go.AddComponent<RotateX>();
		Wait(0.5f);
		// An x angle of 27 to 33 degrees after 0.5 s means a turn of about 60 degrees a second.
		Assert.InRange(go.transform.localEulerAngles.x, 27f, 33f);
		NoErrors();
	}

	// ---- debug helpers, driven with the host's input

	[Fact]
	public void DrileCameraTiltsOnDAndSpringsBack()
	{
		Start();
		new GameObject("Drile").AddComponent<DrileCamera>();
		Transform cam = Camera.main.transform;
		// The D key parents the camera to a DrileCameraCentre object. Within 1.5 s the camera is
		// unparented, the centre is destroyed and the camera sits at 512, 384.
		TestGame.Do("wait 0.1", "key D", "wait 0.05");
		Assert.Equal("DrileCameraCentre", cam.parent.name);
		TestGame.Do("wait 1.5");
		Assert.Null(cam.parent);
		Assert.Null(Find("DrileCameraCentre"));
		Assert.Equal(new Vector3(512f, 384f, 0f), cam.position);
		NoErrors();
	}

	[Fact]
	public void CubeMouseLogsTheMouse()
	{
		Start();
		Find("MainMenu/back").AddComponent<CubeMouse>();
		TestGame.Do("click MainMenu/back");
		string log = TestGame.Log;
		// All four mouse messages must appear in enter, down, up, exit order. IndexOf gives -1 for
		// an absent one, which fails the first check for enter and the ordering checks for the
		// others.
		int enter = log.IndexOf("OnMouseEnter"), down = log.IndexOf("OnMouseDown"), up = log.IndexOf("OnMouseUp"), exit = log.IndexOf("OnMouseExit");
		Assert.True(enter >= 0 && enter < down && down < up && up < exit);
		NoErrors();
	}

	/// <summary>
	/// The iTweenPath registers itself when enabled, so iTweenPath.GetPath can find these nodes
	/// under the name Walk.
	/// </summary>
	static GameObject Walker(List<Vector3> nodes)
	{
		GameObject go = new GameObject("Walker");
		iTweenPath path = go.AddComponent<iTweenPath>();
		path.pathName = "Walk";
		path.nodes = nodes;
		return go;
	}

	/// <summary>The walker reaches the path's end within its move time of 1 s, then its start.</summary>
	static void AssertTravels(GameObject go)
	{
		// Positions are compared exactly: the path end 100, 100, 0 and then the origin must each
		// be reached within 1.05 s.
		Assert.True(EngineHost.RunUntil(() => go.transform.position == new Vector3(100f, 100f, 0f), 1.05f));
		Assert.True(EngineHost.RunUntil(() => go.transform.position == Vector3.zero, 1.05f));
	}

	[Fact]
	public void PathTestGoesAlongThePathAndBack()
	{
		Start();
		GameObject go = Walker(new List<Vector3> { new Vector3(0f, 0f, 0f), new Vector3(100f, 0f, 0f), new Vector3(100f, 100f, 0f) });
		PathTest test = go.AddComponent<PathTest>();
		test.pathName = "Walk";
		AssertTravels(go);
		Wait(0.5f);
		// 0.5 s after getting back to the origin the walker is away from it again, so PathTest
		// keeps travelling.
		Assert.NotEqual(Vector3.zero, go.transform.position);
		NoErrors();
	}

	[Fact]
	public void PathTest1PingPongsAlongThePath()
	{
		Start();
		GameObject go = Walker(new List<Vector3> { new Vector3(0f, 0f, 0f), new Vector3(100f, 0f, 0f), new Vector3(100f, 100f, 0f) });
		PathTest1 test = go.AddComponent<PathTest1>();
		test.pathName = "Walk";
		AssertTravels(go);
		// Two round trips in a row show PathTest1 repeats going to the end and back.
		AssertTravels(go);
		NoErrors();
	}
}
