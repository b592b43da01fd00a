/*
 * Runs the same black hole sequence as BlackHoleFX, except that only the menu stays usable, End
 * waits just animateTime, and DisableIfInterface is never called.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class BlackHoleFinalFX : FXPrefab
{
	GameObject _blackHole;

	public float animateTime = 1f;
	public float alpha = 1f;
	
	protected override void OnInit()
	{
		workingControls = "Menu";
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
		
		_blackHole.transform.parent = gameObject.transform.parent;
		_blackHole.transform.localPosition = gameObject.transform.localPosition;
		
		_blackHole.FadeShow(false, 1f, 0f, true, true);
		
		StartCoroutine("DoAnimate");
	}
	
	protected override void OnKill()
	{
		StopCoroutine("DoAnimate");
		
		// The hole is a sibling, so it outlives this object; it is passed to WaitAndDestroy with a
		// wait of 1 instead of FadeAndDestroy.
		WaitAndDestroy wds = _blackHole.AddComponent<WaitAndDestroy>();
		wds.waitTime = 1f;
	}
	
	IEnumerator DoAnimate()
	{
		yield return null;

		_blackHole.FadeShow(true, alpha, animateTime, true, false);

		// With the default of 1 s, End follows as soon as the fade-in call's time has passed.
		yield return new WaitForSeconds(animateTime);
		
		End();
	}
	
	void End()
	{
		CallbackAction();
		
		Kill();
	}
}
