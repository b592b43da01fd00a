/*
 * Shows a black hole object beside the control that owns this effect, fades it in, holds it, then
 * runs the window callback and removes itself. OnStart creates the hole and starts DoAnimate.
 * After animateTime plus waitTime, DoAnimate calls End, whose Kill leads to OnKill, which hands
 * the hole to FadeAndDestroy.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class BlackHoleFX : FXPrefab
{
	GameObject _blackHole;

	public float animateTime = 0.6f;
	public float waitTime = 1f;
	public float alpha = 0.6f;
	
	protected override void OnInit()
	{
		workingControls = "AllControls";
	}
	
	protected override void OnClick()
	{
	}
	
	protected override void OnStart()
	{
		GameObject go = Resources.Load("FX/_objects/blackHole") as GameObject;
		
		if(go != null)
		{
			_blackHole = Instantiate(go) as GameObject;
		}
		
		// The hole goes under this object's parent, not under this object, so Destroy in Kill
		// leaves it in place for the fade-out.
		_blackHole.transform.parent = gameObject.transform.parent;
		_blackHole.transform.localPosition = gameObject.transform.localPosition;
		
		_blackHole.FadeShow(false, 1f, 0f, true, true);
		
		StartCoroutine("DoAnimate");
	}
	
	protected override void OnKill()
	{
		// If a Kill message arrives early, this keeps the pending End from running later.
		StopCoroutine("DoAnimate");

		FadeAndDestroy fbd = _blackHole.AddComponent<FadeAndDestroy>();
		fbd.animateTime = animateTime;
	}

	IEnumerator DoAnimate()
	{
		yield return null;

		_blackHole.FadeShow(true, alpha, animateTime, true, false);
		// With the defaults, End comes 0.6 + 1 = 1.6 s after the fade-in starts.
		yield return new WaitForSeconds(animateTime + waitTime);
		
		End();
	}
	
	void End()
	{
		ctrl.DisableIfInterface();
		
		CallbackAction();
		
		Kill();
	}
}
