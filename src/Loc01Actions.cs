/*
 * Runs the scripted moments of a location: the ghost leaving to reveal a character and hand, a
 * repeating smoking animation and limiting the Console to its Menu. Each is triggered by messages
 * sent to this object, and the start and stop handlers use coroutine names so a stop message can
 * cancel a running sequence. Awake loads two particle prefabs, finds the ghost, character and hand
 * controls and creates an anchor on the hand, which the smoking loop rotates.
 */
using UnityEngine;

using System.Collections;

using ObteRia;

public class Loc01Actions : MonoBehaviour
{	
	BaseWindowControl _windowControl = null;
	BaseMasterInterfaceControl _ghost = null;
	BaseMasterInterfaceControl _pers = null;
	BaseMasterInterfaceControl _hand = null;
	
	GameObject _handAnchor = null;
	
	/// <summary>
	/// Loaded in Awake: the engine allows no Resources.Load from a field initializer.
	/// </summary>
	GameObject _smokePrefab = null;
	GameObject _cigarPrefab = null;
	
	void OnEnable()
	{
		Msg.AddListener(this.gameObject, "GhostAway", GhostAway);
		Msg.AddListener(this.gameObject, "StopGhostAway", StopGhostAway);
		
		Msg.AddListener(this.gameObject, "StartSmoking", StartSmoking);
		Msg.AddListener(this.gameObject, "StopSmoking", StopSmoking);
		
		Msg.AddListener(this.gameObject, "SetFirstClick", SetFirstClick);
		Msg.AddListener(this.gameObject, "UnsetFirstClick", UnsetFirstClick);
	}
	
	void OnDisable()
	{
		Msg.RemoveListener(this.gameObject, "GhostAway", GhostAway);
		Msg.RemoveListener(this.gameObject, "StopGhostAway", StopGhostAway);
		
		Msg.RemoveListener(this.gameObject, "StartSmoking", StartSmoking);
		Msg.RemoveListener(this.gameObject, "StopSmoking", StopSmoking);
		
		Msg.RemoveListener(this.gameObject, "SetFirstClick", SetFirstClick);
		Msg.RemoveListener(this.gameObject, "UnsetFirstClick", UnsetFirstClick);
	}
	
	public void Awake()
	{
		_smokePrefab = Resources.Load("Particles/GhostAway") as GameObject;
		_cigarPrefab = Resources.Load("Particles/CigarPuffMini") as GameObject;
		
		_windowControl = this.gameObject.GetComponent<BaseWindowControl>();
		
		_ghost = _windowControl.GetInterfaceControl("Ghost") as BaseMasterInterfaceControl;
		_pers  = _windowControl.GetInterfaceControl("Magnify_Samuel") as BaseMasterInterfaceControl;
		_hand  = _windowControl.GetInterfaceControl("SamuelHand") as BaseMasterInterfaceControl;
		
		// The anchor is created once and rotated by SmokingCor in place of the hand object itself.
		_handAnchor = Sprt.CreateAnchor(_hand.gameObject, new Vector2(304, 447));
	}
	
	void GhostAway(object paramHash)
	{
		// Started by name so StopGhostAway can cancel it, which leaves the scene at whatever step
		// it had reached.
		StartCoroutine("GhostAwayCor");
	}
	
	void StopGhostAway(object paramHash)
	{
		StopCoroutine("GhostAwayCor");
	}

	IEnumerator GhostAwayCor()
	{
		// Smoke Flush
		
		GameObject smoke = Instantiate(_smokePrefab, _pers.gameObject.transform.position + new Vector3(-15f,  25f, -30f), Quaternion.identity) as GameObject;
		// The smoke is parented to the _pers object so it follows it.
		if(smoke != null)
		{
			smoke.transform.parent = _pers.gameObject.transform;
		}
		
		// Swim faster
		VertexSwiming vs = _ghost.gameObject.GetComponent<VertexSwiming>();
		// A larger radius and a shorter step make the ghost sway faster before it leaves.
		vs.swimRadius = 20f;
		vs.stepTime = 0.2f;
		
		yield return new WaitForSeconds(0.5f);
		
		// Out of sight
		Vector3 pos = new Vector3(_ghost.gameObject.transform.localPosition.x, 1000f , _ghost.gameObject.transform.localPosition.z);
		// Keeps local x and z and moves y to 1000 over 4 s at constant speed, while the fade below
		// runs over 2 s at the same time.
		iTween.MoveTo(_ghost.gameObject, iTween.Hash("name", "GhostAway", "time", 4f, "islocal", true, "position", pos, "easetype", "linear"));
		Sprt.FadeShow(_ghost.gameObject, false, 1f, 2f);
		
		ParticleEmitter emiter = _ghost.gameObject.GetComponentInChildren(typeof(ParticleEmitter)) as ParticleEmitter;
		if(emiter != null)
		{
			// Stops new particles without removing those already emitted.
			emiter.emit = false;
		}
		
		// Samuel opacity
		yield return new WaitForSeconds(0.8f);
		// The character and hand fade in 1.3 s after the sequence starts.
		Sprt.FadeShow(_pers.gameObject, true, 1f, 2f);
		Sprt.FadeShow(_hand.gameObject, true, 1f, 2f);
		
		// Activate
		yield return new WaitForSeconds(2f);

		
		// Enabled 3.3 s after the start, and the ghost is disabled 2 s later.
		_pers.ChangeEnabled(true, true, false, true);
		_hand.ChangeEnabled(true, true, false, true);
		
		yield return new WaitForSeconds(2f);
		_ghost.ChangeEnabled(false, false, false, true);
		
		// Saves the window config only when the whole sequence completes, about 5.3 s after it
		// starts.
		_windowControl.SaveConfig();
	}
	
	void StartSmoking(object paramHash)
	{
		StartCoroutine("SmokingCor");
	}
	
	void StopSmoking(object paramHash)
	{
		StopCoroutine("SmokingCor");
	}
	
	IEnumerator SmokingCor()
	{
		// Each cycle tilts the anchor to -20 degrees in 0.3 s, spawns a puff under _pers at local
		// (12, 114, -5), holds 8 s, tilts back and waits 1.5 s, for 9.5 s per cycle; enabled is
		// checked only at the start of a cycle.
		while(enabled)
		{
			iTween.RotateTo(_handAnchor, iTween.Hash("name", "Smoking", "z", -20, "easetype", iTween.EaseType.linear, "time", 0.3f));
			
			// Each cycle adds a new puff, and none is destroyed here.
			GameObject cigar = Instantiate(_cigarPrefab) as GameObject;
			if(cigar != null)
			{
				cigar.transform.parent = _pers.gameObject.transform;
				cigar.transform.localPosition = new Vector3(12f, 114f, -5f);
			}
			
			yield return new WaitForSeconds(8f);
			iTween.RotateTo(_handAnchor, iTween.Hash("name", "Smoking", "z", 0, "easetype", iTween.EaseType.linear, "time", 0.3f));
			
			yield return new WaitForSeconds(1.5f);
		}
	}
	
	void SetFirstClick(object paramHash)
	{
		// Everything on the Console except "Menu" becomes non-interactive.
		System.Collections.Generic.List<string> exept = new System.Collections.Generic.List<string>();
		exept.Add("Menu");
		
		BaseWindowControl consoleBwc = WindowMgr.GetWindowControl("Console");
		consoleBwc.DisableInteractiveExceptList(exept);
	}
	
	void UnsetFirstClick(object paramHash)
	{
		BaseWindowControl consoleBwc = WindowMgr.GetWindowControl("Console");
		// Re-enables Console interaction, paired with SetFirstClick.
		consoleBwc.EnableInteractiveByList();
	}
}
