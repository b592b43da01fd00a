/*
 * Runs a ghost scene that waits for a click in one screen area. After the click it plays the
 * ghost's animation, fades a dark backdrop in and out, and swaps two smoke emitters along the way.
 * OnStart builds the scene and turns on Update2, which steps the phase machine in levelBeh each
 * frame. The last phase calls End, which runs the window callback but leaves removal to a later
 * Kill.
 */
using ObteRia;
using System.Collections;
using UnityEngine;

public class Loc_01_ghost : FXPrefab
{
	public float animateTime = 999994;
	
	/// <summary>
	/// Keeps Update from touching references before Start2 has found them.
	/// </summary>
	bool startUpdate = false;
	
	private bool cursorHand;
	
	private int levelBeh;
	private float levelBehTime;
	private GameObject body;
	
	private float textureTime;
	private float offsetY;
	private GameObject particleTur;
	private GameObject ghostKind;
	private GameObject ghostBlackFon;
	private GameObject ghostSmoke1;
	private GameObject ghostSmoke2;
	private Transform particleTurT;
	private Transform ghostKindT;
	private Transform pivotRot1T;
	private Material ghostBSmat;
	private float cX;
	private float cY;
	private float scale;
	private float scaleD;
	private ParticleEmitter ghostSmoke1pe;
	private ParticleEmitter ghostSmoke2pe;
	private float alpha;
	private Vector2 offset;

	void Awake()
	{
		ghostBlackFon = gameObject.transform.Find("Loc01_Ghost/ghostBlackFon").gameObject;
		ghostBSmat = ghostBlackFon.renderer.material;
		// The backdrop is hidden from the first frame, before OnStart runs.
		ghostBSmat.color = new Color(1f, 1f, 1f, 0f);
	}

	void Update()
	{
		if(startUpdate)
		{
			Update2();
		}
	}
	
	void Update2()
	{
		// The textures move at most once every 0.03 s, whatever the frame rate.
		if(Time.time - textureTime > 0.03f)
		{
			textureTime = Time.time;
			
			offsetY += 0.02f;
			offset = new Vector2(0, offsetY);
			ghostKind.renderer.material.SetTextureOffset("_Clouds", offset);
			
			offset = new Vector2(Random.Range(-0.0001f, 0.001f), Random.Range(-0.01f, 0.01f));
			ghostKind.renderer.material.SetTextureOffset("_MainTex", offset);
		}
		
		// Every phase timing below scales with speed: phase 5 waits 1/1.6 = 0.625 s, and phases 14
		// and 20 each wait 3/1.6 = 1.875 s.
		float speed = 1.6f;
		
		// The phases run -1000 (waiting for a click), 0, 5, 10 (fade in), 14, 20, 30 (fade out),
		// 40 (waiting for the animation to end), then 50 (ended).
		switch(levelBeh)
		{
			case -1000:
				
				cX = Cur.worldPos.x;
				cY = Cur.worldPos.y;
				
				// The cursor is switched only when the pointer crosses the edge of this rectangle,
				// so Cur.Set is not called every frame.
				if(cX > 225f && cX < 308f && cY > 273f && cY < 548f)
				{
					if(!cursorHand)
					{
						cursorHand = true;
						Cur.Set("Hand");
					}
				}
				else
				{
					if(cursorHand)
					{
						cursorHand = false;
						Cur.Set("Default");
					}
				}

				break;
				
			case 0:
				// 0.3 × 1.6 gives an idle speed of 0.48.
				body.animation["idle"].speed = 0.3f * speed;
				body.animation.Play();
				
				levelBehTime = Time.time;
				levelBeh = 5;
				break;
				
			case 5:
				if(Time.time - levelBehTime > 1f / speed)
				{
					levelBeh = 10;
				}
				break;
				
			case 10:
				// Alpha rises 0.48 per second, so from 0 it reaches 0.9 in about 1.9 s.
				alpha = CurveValue3(alpha, 0.9f, 0.3f * speed);
				// The exact comparison works because CurveValue3 snaps to the destination.
				if(alpha == 0.9f)
				{
					levelBeh = 14;
					levelBehTime = Time.time;
					
					ghostSmoke1pe.emit = false;
					ghostSmoke1.transform.parent = null;
					// Like the second smoke at the end, the detached one goes once its particles fade.
					Destroy(ghostSmoke1, 3f);
					ghostSmoke2pe.emit = true;
				}
				break;
				
			case 14:
				if(Time.time - levelBehTime > 3f / speed)
				{
					levelBehTime = Time.time;
					levelBeh = 20;
				}
				break;
				
			case 20:
				if(Time.time - levelBehTime > 3f / speed)
				{
					levelBeh = 30;
				}
				break;
				
			case 30:
				// Alpha falls 1.28 per second, so from 0.9 it reaches 0 in about 0.7 s.
				alpha = CurveValue3(alpha, 0, 0.8f * speed);
				if(alpha == 0)
				{
					levelBeh = 40;
				}
				break;
				
			case 40:
				// Waits for the idle animation started in phase 0 to finish.
				if(!body.animation.isPlaying)
				{
					ghostSmoke2pe.emit = false;
					ghostSmoke2.transform.parent = null;
					Destroy(ghostSmoke2, 3f);
					
					// A phase with no case: the end runs once, even while the object waits for Kill.
					levelBeh = 50;
					End();
				}
				break;
		}
		
		ghostBSmat.color = new Color(1f, 1f, 1f, alpha);
	}
	
	void Start2()
	{
		cursorHand = false;
		
		levelBeh = -1000;
		alpha = 0;
		
		transform.localPosition = new Vector3(800, 384, 0);
		body = gameObject.transform.Find("Loc01_Ghost").gameObject;
		ghostKind = gameObject.transform.Find("Loc01_Ghost/ghostKind").gameObject;
		ghostBlackFon = gameObject.transform.Find("Loc01_Ghost/ghostBlackFon").gameObject;
		ghostBSmat = ghostBlackFon.renderer.material;
		
		GameObject go = Resources.Load("FX/Res/ghostSmoke") as GameObject;
		ghostSmoke1 = (GameObject)Instantiate(go);
		ghostSmoke1.transform.parent = ghostBlackFon.transform;
		ghostSmoke1.transform.localPosition = new Vector3(30, 0, 400);
		ghostSmoke1pe = ghostSmoke1.GetComponent("ParticleEmitter") as ParticleEmitter;
		
		GameObject go2 = Resources.Load("FX/Res/ghostSmoke2") as GameObject;
		ghostSmoke2 = (GameObject)Instantiate(go2);
		ghostSmoke2.transform.parent = ghostBlackFon.transform;
		ghostSmoke2.transform.localPosition = new Vector3(30, 0, 400);
		ghostSmoke2pe = ghostSmoke2.GetComponent("ParticleEmitter") as ParticleEmitter;
		ghostSmoke2pe.emit = false;
	}
	
	float CurveValue3(float current, float destination, float curve) 
	{
		// Moves current toward destination by curve × deltaTime and snaps to the destination when
		// the step would overshoot. At 0.85 toward 0.9 with curve 0.48 and deltaTime 0.2, the step
		// of 0.096 is larger than 0.05, so exactly 0.9 is returned.
		curve *= Time.deltaTime;

		float dif = curve * Mathf.Sign(destination - current);

		if (Mathf.Abs(dif) > Mathf.Abs(destination - current))
			current = destination;
		else
			current += dif;

		return current;
	}
	
	protected override void OnClick()
	{
		// Only a click in the waiting phase with the hand cursor shown starts the sequence; any
		// other click does nothing.
		if(levelBeh == -1000 && cursorHand)
		{
			Cur.Set("Default");
			
			// Stops the looping wait sound played in OnStart.
			SoundMgr.StopSound(gameObject);
			SoundMgr.PlaySound(null, "Loc_01/TerribleSound", false, false);
			levelBeh = 0;
		}
	}

	protected override void OnInit()
	{
		workingControls = "Menu";
	}

	protected override void OnKill()
	{
		gameObject.StopParticlesEmit();
	}
	
	protected override void OnStart()
	{
		startUpdate = false;
		
		Start2();
		
		SoundMgr.PlaySound(gameObject, "Loc_01/GhostWaitSound", true, true);
		
		startUpdate = true;
	}

	IEnumerator DoAnimate()
	{
		yield return new WaitForSeconds(animateTime);
		
		End();
	}
	
	void End()
	{
		ctrl.DisableIfInterface();
		
		CallbackAction();
	}
}
