using System.Collections;
using System.Collections.Generic;
using System.IO;
using ObteRia;
using UnityEngine;
using Xunit;

/// <summary>
/// The effects, started as the game starts them: the FX and Do verbs of a window's action list run
/// on a control of the main menu (its callback "Done" added to the menu's window actions), or as a
/// component on an object of a window; then game time runs.
/// </summary>
public class EffectTests
{
	int _done;
	int _logStart;
	BaseMasterInterfaceControl _play;

	/// <summary>
	/// A saved player (so the menu stays), the main menu shown, its "Play" control the sender, a
	/// window action "Done" counted.
	/// </summary>
	GameObject Start(System.Action<string> prepare = null)
	{
		TestGame.Boot(game =>
		{
			string players = Path.Combine(TestGame.Profiles, "Players");
			string plists = Path.Combine(game, "Load", "Plists");
			Directory.CreateDirectory(Path.Combine(players, "1"));
			File.Copy(Path.Combine(plists, "Player.xml"), Path.Combine(players, "_1_0054.xml"));
			File.Copy(Path.Combine(plists, "Shared.xml"), Path.Combine(players, "1", "Shared.xml"));
			File.Copy(Path.Combine(plists, "Objects.xml"), Path.Combine(players, "1", "Objects.xml"));
			if (prepare != null)
			{
				prepare(game);
			}
		}, 2f);
		Assert.Equal("MainMenu", WindowMgr.GetCurrentWindowControl().iName);
		BaseWindowControl menu = WindowMgr.GetWindowControl("MainMenu");
		((Hashtable)menu.iConfig["WindowActions"])["Done"] = "Global: FxDone";
		Msg.AddListener("FxDone", () => _done++);
		_play = (BaseMasterInterfaceControl)menu.GetInterfaceControl("Play");
		_logStart = TestGame.Log.Length;
		return _play.gameObject;
	}

	void Run(string actions)
	{
		ActionRunner.Run(actions, _play);
	}

	static void Wait(float seconds)
	{
		EngineHost.Run(seconds);
	}

	static GameObject Find(string path)
	{
		return EngineHost.FindPath(path);
	}

	/// <summary>No errors since the effect started.</summary>
	void NoErrors()
	{
		Assert.DoesNotContain("Error:", TestGame.Log.Substring(_logStart));
	}

	// ---- FX prefabs: Init restricts input, Kill restores it, the callback runs on the sender's window

	[Fact]
	public void BlackHoleDarkensTheSpotThenCallsBackDisablesTheControlAndFades()
	{
		Start();
		Run("FX: BlackHoleFX, Done");
		Wait(0.8f);
		GameObject hole = Find("MainMenu/Play/blackHole(Clone)");
		Assert.Equal(0.6f, Sprt.GetAlpha(hole), 2);
		Assert.Equal(0, _done);
		Wait(1f);
		Assert.Equal(1, _done);
		Assert.Null(Find("MainMenu/Play/BlackHoleFX(Clone)"));
		Assert.False(_play.interfaceEnabled);
		Assert.True(InputMgr.IsAllowed("Play"));
		Wait(0.7f);
		Assert.True(hole == null);
		Assert.Contains("Action [Global: FxDone] of [MainMenu/MainMenu]", TestGame.Log);
		NoErrors();
	}

	[Fact]
	public void FinalBlackHoleLeavesOnlyTheMenuUsableUntilItsEnd()
	{
		Start();
		Run("FX: BlackHoleFinalFX, Done");
		Wait(0.5f);
		Assert.False(InputMgr.IsAllowed("Play"));
		Assert.True(InputMgr.IsAllowed("Menu"));
		Assert.True(InputMgr.IsAllowed("FarClick"));
		Wait(0.6f);
		Assert.Equal(1, _done);
		Assert.True(InputMgr.IsAllowed("Play"));
		GameObject hole = Find("MainMenu/Play/blackHole(Clone)");
		Assert.Equal(1f, Sprt.GetAlpha(hole), 2);
		Wait(1.1f);
		Assert.True(hole == null);
		NoErrors();
	}

	[Fact]
	public void LockingBlackHoleCallsBackAfterItsFadeAndHoldsUntilKilled()
	{
		Start();
		Run("FX: BlackHoleLockFX, Done");
		Wait(0.8f);
		Assert.Equal(1, _done);
		Wait(3f);
		GameObject fx = Find("MainMenu/Play/BlackHoleLockFX(Clone)");
		Assert.NotNull(fx);
		Assert.True(InputMgr.IsAllowed("Owl"));
		Assert.False(InputMgr.IsAllowed("Play"));
		Msg.Call(fx, "Kill");
		Assert.True(InputMgr.IsAllowed("Play"));
		Wait(0.8f);
		Assert.Null(Find("MainMenu/Play/blackHole(Clone)"));
		Assert.True(_play.interfaceEnabled);
		NoErrors();
	}

	[Fact]
	public void BlackPlaneCoversTheScreenThenCallsBackAndFades()
	{
		Start();
		Run("FX: BlackPlaneFinalFX, Done");
		Wait(2.2f);
		GameObject plane = Find("blackPlane(Clone)");
		Assert.Equal(new Vector3(512f, 384f, 0f), plane.transform.position);
		Assert.Equal(1f, Sprt.GetAlpha(plane), 2);
		Assert.Equal(0, _done);
		Wait(2f);
		Assert.Equal(1, _done);
		Wait(0.6f);
		Assert.True(plane == null);
		NoErrors();
	}

	[Fact]
	public void FireLoopBurnsWithItsSoundUntilKilled()
	{
		Start();
		Run("FX: FireLoop, Done");
		Wait(3f);
		ParticleEmitter fire = Find("MainMenu/Play/fireLoop(Clone)").GetComponent<ParticleEmitter>();
		Assert.True(fire.emit);
		Assert.True(SoundMgr.IsSoundPlayed("FireLoop"));
		Assert.Equal(0, _done);
		Msg.Call(Find("MainMenu/Play/FireLoop(Clone)"), "Kill");
		Assert.False(fire.emit);
		Assert.False(SoundMgr.IsSoundPlayed("FireLoop"));
		Assert.Equal(1, _done);
		NoErrors();
	}

	[Fact]
	public void GhostAnswersAClickOnItsBoxWithAScreamAndAFadeSequence()
	{
		Start(game =>
		{
			string sounds = Path.Combine(game, "Load", "Sounds");
			Directory.CreateDirectory(Path.Combine(sounds, "Loc_01"));
			File.Copy(Path.Combine(sounds, "FireLoop.ogg"), Path.Combine(sounds, "Loc_01", "GhostWaitSound.ogg"));
			File.Copy(Path.Combine(sounds, "FireLoop.ogg"), Path.Combine(sounds, "Loc_01", "TerribleSound.ogg"));
		});
		// As the location's window registers its sounds.
		SoundMgr.RegExternalSoundElement("Loc_01/GhostWaitSound");
		SoundMgr.RegExternalSoundElement("Loc_01/TerribleSound");
		Run("FX: Loc_01_ghost, Done");
		const string ghost = "MainMenu/Play/Loc_01_ghost(Clone)";
		Wait(0.5f);
		Assert.True(SoundMgr.IsSoundPlayed("Loc_01/GhostWaitSound"));
		TestGame.Do("mouse 600 400", "click " + ghost, "wait 1");
		Assert.True(SoundMgr.IsSoundPlayed("Loc_01/GhostWaitSound"));
		TestGame.Do("mouse 260 400", "click " + ghost, "wait 0.3");
		Assert.False(SoundMgr.IsSoundPlayed("Loc_01/GhostWaitSound"));
		Assert.True(SoundMgr.IsSoundPlayed("Loc_01/TerribleSound"));
		Wait(2.5f);
		Assert.Equal(0.9f, Find(ghost + "/Loc01_Ghost/ghostBlackFon").renderer.material.color.a, 3);
		Assert.Equal(0, _done);
		Wait(5f);
		Assert.Equal(1, _done);
		Assert.Equal(0f, Find(ghost + "/Loc01_Ghost/ghostBlackFon").renderer.material.color.a);
		Assert.False(_play.interfaceEnabled);
		Assert.False(InputMgr.IsAllowed("Play"));
		Msg.Call(Find(ghost), "Kill");
		Assert.True(InputMgr.IsAllowed("Play"));
		NoErrors();
	}

	// ---- Do actions: Parse, SetCallback, Init from the Do verb; the callback when they end

	[Fact]
	public void AnimationPlaysOnceThenCallsBack()
	{
		GameObject play = Start();
		Run("Do: DoAnimation, (animation, 'animBat1'), Done");
		Wait(0.5f);
		Assert.True(play.animation.IsPlaying("animBat1"));
		Wait(0.6f);
		Assert.Equal(1, _done);
		Assert.Null(play.GetComponent<DoAnimation>());
		NoErrors();
	}

	[Fact]
	public void MissingAnimationNeverEnds()
	{
		GameObject play = Start();
		Run("Do: DoAnimation, (animation, 'NoSuchClip'), Done");
		Wait(2f);
		Assert.Equal(0, _done);
		Assert.NotNull(play.GetComponent<DoAnimation>());
		Assert.Contains("Error: AnimationClip NoSuchClip not found!", TestGame.Log);
	}

	[Fact]
	public void CursorMoveDragsTheObjectAndReturnsItWhenKilled()
	{
		GameObject play = Start();
		Vector3 start = play.transform.localPosition;
		TestGame.Do("mouse 300 300");
		Run("Do: DoCursorMove, (return, true), Done");
		TestGame.Do("mouse 400 350", "wait 0.1");
		Assert.Equal(start.x + 100f, play.transform.localPosition.x, 2);
		Assert.Equal(start.y + 50f, play.transform.localPosition.y, 2);
		play.GetComponent<DoCursorMove>().Kill();
		Assert.Equal(1, _done);
		TestGame.Do("mouse 500 500", "wait 0.5");
		Assert.Equal(start, play.transform.localPosition);
		NoErrors();
	}

	[Fact]
	public void CursorMoveStaysInsideItsLimitColliderAndComesToTheFront()
	{
		GameObject play = Start();
		GameObject back = Find("MainMenu/back");
		back.transform.localPosition = new Vector3(500f, 400f, 5f);
		back.transform.localScale = new Vector3(200f, 100f, 1f);
		play.transform.localPosition = new Vector3(500f, 400f, 7f);
		TestGame.Do("mouse 500 400");
		Run("Do: DoCursorMove, (limitCollider, 'back', over, true), Done");
		Assert.Equal(0f, play.transform.localPosition.z);
		TestGame.Do("mouse 900 100", "wait 0.1");
		Assert.Equal(599.5f, play.transform.localPosition.x, 2);
		Assert.Equal(350.5f, play.transform.localPosition.y, 2);
		TestGame.Do("mouse 450 420", "wait 0.1");
		Assert.Equal(new Vector3(450f, 420f, 0f), play.transform.localPosition);
		NoErrors();
	}

	[Fact]
	public void DustBurstsForItsTimeThenGoes()
	{
		Start();
		Run("Do: DoDust, (position, (10, 20, 0), animTime, 0.5, size, (2, 3)), Done");
		Wait(0.1f);
		GameObject dust = Find("MainMenu/Play/DustShot1(Clone)");
		Assert.Equal(new Vector3(10f, 20f, 0f), dust.transform.localPosition);
		Assert.Equal(new Vector3(2f, 3f, 1f), dust.transform.localScale);
		Assert.True(dust.particleEmitter.emit);
		Wait(0.5f);
		Assert.False(dust.particleEmitter.emit);
		Assert.Equal(1, _done);
		Wait(1.1f);
		Assert.True(dust == null);
		NoErrors();
	}

	[Fact]
	public void ElectricSparksBurstWithTheirSoundEachCycle()
	{
		Start();
		Random.seed = 1;
		Run("Do: DoElectricSparks, (cycleTime, 1, animTime, 0.3, randomTime, 0), Done");
		Wait(0.1f);
		ParticleEmitter sparks = Find("MainMenu/Play/ElectricSparks(Clone)").particleEmitter;
		Assert.True(sparks.emit);
		Assert.True(SoundMgr.IsSoundPlayed("ElectroSparks"));
		Wait(0.4f);
		Assert.False(sparks.emit);
		Wait(0.7f);
		Assert.True(sparks.emit);
		Assert.Equal(0, _done);
		NoErrors();
	}

	[Fact]
	public void OneShotSparksEndAfterOneBurst()
	{
		Start();
		Run("Do: DoElectricSparks, (oneShot, true, animTime, 0.3, position, (5, 5, 0)), Done");
		Wait(0.5f);
		Assert.Equal(1, _done);
		Assert.Null(_play.GetComponent<DoElectricSparks>());
		Assert.False(Find("MainMenu/Play/ElectricSparks(Clone)").particleEmitter.emit);
		NoErrors();
	}

	[Fact]
	public void EmitAndHideBurstsTheNamedParticlesTurned()
	{
		Start();
		Run("Do: DoEmitAndHide, (prefab, 'Sparks', size, (2, 2, 1), angle, 45, animTime, 0.4), Done");
		Wait(0.1f);
		GameObject burst = Find("MainMenu/Play/Sparks(Clone)");
		Assert.True(burst.particleEmitter.emit);
		Assert.Equal(45f, burst.transform.localEulerAngles.z, 2);
		Wait(0.4f);
		Assert.False(burst.particleEmitter.emit);
		Assert.Equal(1, _done);
		NoErrors();
	}

	[Fact]
	public void FireLoopActionBurnsWithItsSoundUntilKilled()
	{
		GameObject play = Start();
		Run("Do: DoFireLoop, (minSize, 5, maxSize, 8, scaleX, 3, scaleY, 4), Done");
		Wait(2f);
		GameObject fire = Find("MainMenu/Play/AnimFire3(Clone)");
		Assert.Equal(8f, fire.particleEmitter.maxSize);
		Assert.Equal(new Vector3(3f, 4f, 1f), fire.transform.localScale);
		Assert.True(SoundMgr.IsSoundPlayed("FireLoop"));
		play.GetComponent<DoFireLoop>().Kill();
		Assert.False(SoundMgr.IsSoundPlayed("FireLoop"));
		Assert.False(fire.particleEmitter.emit);
		Assert.Equal(1, _done);
		NoErrors();
	}

	[Fact]
	public void FlashingTogglesTheAlphaEachCycle()
	{
		GameObject play = Start();
		Run("Do: DoFlashing, (cycleTime, 1, animTime, 0.2, hiAlpha, 0.8, loAlpha, 0.3), Done");
		Wait(0.5f);
		Assert.Equal(0.8f, Sprt.GetAlpha(play), 3);
		Wait(1f);
		Assert.Equal(0.3f, Sprt.GetAlpha(play), 3);
		play.GetComponent<DoFlashing>().Kill();
		Assert.Equal(1, _done);
		NoErrors();
	}

	[Fact]
	public void SoundThatDoesNotLoopEndsTheAction()
	{
		GameObject play = Start();
		Run("Do: DoLoopSound, (soundName, 'ElectroSparks1', loop, false), Done");
		Wait(0.2f);
		Assert.True(SoundMgr.IsSoundPlayed("ElectroSparks1"));
		Wait(0.6f);
		Assert.Equal(1, _done);
		Assert.Null(play.GetComponent<DoLoopSound>());
		NoErrors();
	}

	[Fact]
	public void LoopedSoundPlaysUntilKilled()
	{
		GameObject play = Start();
		Run("Do: DoLoopSound, (soundName, 'ElectroSparks1'), Done");
		Wait(2f);
		Assert.True(SoundMgr.IsSoundPlayed("ElectroSparks1"));
		play.GetComponent<DoLoopSound>().Kill();
		Assert.False(SoundMgr.IsSoundPlayed("ElectroSparks1"));
		Assert.Equal(1, _done);
		NoErrors();
	}

	[Fact]
	public void PeriodicSoundPlaysEveryCycle()
	{
		Start();
		Run("Do: DoPeriodicSound, (cycleTime, 1, soundName, 'ElectroSparks2'), Done");
		Wait(0.1f);
		Assert.True(SoundMgr.IsSoundPlayed("ElectroSparks2"));
		Wait(0.6f);
		Assert.False(SoundMgr.IsSoundPlayed("ElectroSparks2"));
		Wait(0.4f);
		Assert.True(SoundMgr.IsSoundPlayed("ElectroSparks2"));
		NoErrors();
	}

	[Fact]
	public void SmokingTurnsTheHandAndPuffsEachCycle()
	{
		Start();
		Run("Do: DoSmoking, (pauseTime, 1, randomTime, 0, smokeTime, 0.5, handAngle, -20, handAnchor, (100, 200), smokePos, (30, 40)), Done");
		Wait(0.5f);
		GameObject anchor = Find("MainMenu/PlayAnchor");
		Assert.Equal(new Vector3(100f, 200f, 0f), anchor.transform.localPosition);
		Assert.Equal(340f, anchor.transform.localEulerAngles.z, 1);
		Assert.Equal(new Vector3(30f, 40f, 0f), Find("MainMenu/CigarPuffMini(Clone)").transform.localPosition);
		Wait(1f);
		Assert.Equal(0f, anchor.transform.localEulerAngles.z, 1);
		Wait(0.5f);
		Assert.Equal(2, anchor.transform.parent.GetComponentsInChildren<ParticleEmitter>().Length);
		NoErrors();
	}

	[Fact]
	public void TextureScrollsACopyAndPutsTheOriginalBack()
	{
		GameObject play = Start();
		Texture texture = Resources.Load("Cursors/HardCurs") as Texture;
		play.renderer.material.mainTexture = texture;
		Run("Do: DoTextureScroll, (scrollSpeed, 0.5), Done");
		Wait(1f);
		Assert.NotSame(texture, play.renderer.material.mainTexture);
		Assert.Equal(0.5f, play.renderer.material.GetTextureOffset("_MainTex").x, 1);
		play.GetComponent<DoTextureScroll>().Kill();
		Assert.Same(texture, play.renderer.material.mainTexture);
		Assert.Equal(1, _done);
		NoErrors();
	}

	[Fact]
	public void RedStarGrowsSpinsAndGoes()
	{
		GameObject star = Start();
		star.AddComponent<RedStar>();
		Wait(1f);
		Assert.Equal(1f, star.transform.localScale.x, 1);
		Assert.Equal(1f, Sprt.GetAlpha(star), 1);
		Assert.NotEqual(0f, star.transform.localEulerAngles.z);
		Wait(0.6f);
		Assert.True(star.transform.localScale.x < 0.9f);
		Wait(0.5f);
		Assert.True(star == null);
		NoErrors();
	}

	// ---- other effect components, attached to an object of a window

	[Fact]
	public void HardCursorDispersesAndComesBack()
	{
		GameObject go = Start();
		go.AddComponent<DisperseCursHard>();
		Wait(0.5f);
		Assert.False(Screen.showCursor);
		Assert.NotNull(Find("DisperseCursor(Clone)"));
		Wait(2.6f);
		Assert.True(Screen.showCursor);
		Assert.Null(Find("DisperseCursor(Clone)"));
		Assert.Null(go.GetComponent<DisperseCursHard>());
		NoErrors();
	}

	[Fact]
	public void SpriteCursorDispersesAndComesBack()
	{
		GameObject go = Start();
		go.renderer.material.mainTexture = Resources.Load("Cursors/HardCurs") as Texture;
		go.AddComponent<DisperseCursor>();
		Wait(0.5f);
		Assert.False(go.renderer.enabled);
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
		Assert.Equal(start, go.transform.localPosition);
		fly.Fly(new Vector2(10f, 0f));
		Wait(1f);
		float dx = go.transform.localPosition.x - start.x;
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
		float high = 0f;
		int rests = 0;
		for (int i = 0; i < 120; i++)
		{
			EngineHost.Step();
			float dy = go.transform.localPosition.y - start.y;
			high = System.Math.Max(high, dy);
			if (dy == 0f)
			{
				rests++;
			}
		}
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
		group.objArray = new GameObject[] { back };
		Wait(0.05f);
		Assert.True(SoundMgr.IsSoundPlayed("ElectroSparks") || SoundMgr.IsSoundPlayed("ElectroSparks2") || SoundMgr.IsSoundPlayed("ElectroSparks3"));
		Wait(1f);
		Assert.NotNull(Find("MainMenu/Play/Sparks(Clone)"));
		Assert.Equal(1f, Sprt.GetAlpha(back), 3);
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
		int enter = log.IndexOf("OnMouseEnter"), down = log.IndexOf("OnMouseDown"), up = log.IndexOf("OnMouseUp"), exit = log.IndexOf("OnMouseExit");
		Assert.True(enter >= 0 && enter < down && down < up && up < exit);
		NoErrors();
	}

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
		AssertTravels(go);
		NoErrors();
	}
}
