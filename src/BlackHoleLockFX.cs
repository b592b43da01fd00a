/*
 * Fades in a black hole beside the owning control while only the menu and owl controls stay
 * usable, then runs the window callback. End does not call Kill, so the hole and the input limit
 * stay until a Kill message reaches this object.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class BlackHoleLockFX : FXPrefab
{
	GameObject _blackHole;
	
	/// <summary>
	/// These are constants, so unlike in the other black hole effects they cannot be changed per
	/// instance.
	/// </summary>
	public const float animateTime = 0.6f;
	public const float alpha = 0.6f;
	
	protected override void OnInit()
	{
		workingControls = "Menu, Owl";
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
		
		FadeAndDestroy fbd = _blackHole.AddComponent<FadeAndDestroy>();
		fbd.animateTime = animateTime;
	}
	
	IEnumerator DoAnimate()
	{
		yield return null;

		_blackHole.FadeShow(true, alpha, animateTime, true, false);
		yield return new WaitForSeconds(animateTime);
		
		End();
	}
	
	void End()
	{
		CallbackAction();
	}
}
