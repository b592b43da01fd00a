/*
 * Starts a fire particle object with a looping sound beside the owning control and keeps it
 * running until a Kill message arrives. OnKill then stops emission and sound and runs the window
 * callback.
 */
using UnityEngine;
using ObteRia;

public class FireLoop : FXPrefab
{
	public const float delayTime = 2f;
	public const float animateTime = 0.6f;
	
	GameObject _particles;
	
	protected override void OnInit()
	{
		workingControls = "AllControls";
	}
	
	protected override void OnClick()
	{
	}

	protected override void OnStart()
	{
		GameObject go = Resources.Load("FX/_objects/fireLoop") as GameObject;
		
		if(go != null)
		{
			_particles = Instantiate(go) as GameObject;
		}
		
		// A sibling, not a child, so Destroy in Kill does not remove it.
		_particles.transform.parent = gameObject.transform.parent;
		_particles.transform.localPosition = gameObject.transform.localPosition;

		_particles.StartParticlesEmit();
		SoundMgr.PlaySound(_particles, "FireLoop", true, true);
	}
	
	protected override void OnKill()
	{
		_particles.StopParticlesEmit();

		SoundMgr.StopSound(_particles);
		
		CallbackAction();
	}

}
