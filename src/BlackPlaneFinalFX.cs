/*
 * Fades in a black plane and keeps it up for blackTime before it runs the window callback and
 * kills the effect. The plane has no parent, so it stays when Kill destroys this object, and
 * OnKill fades it out over 0.5 s.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class BlackPlaneFinalFX : FXPrefab
{
	GameObject _blackPlane;
	
	public float animateTime = 2f;
	public float blackTime = 2f;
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
		GameObject go = Resources.Load("FX/_objects/blackPlane") as GameObject;
		
		if(go != null)
		{
			_blackPlane = Instantiate(go) as GameObject;
		}

		_blackPlane.transform.parent = null;
		// Only z follows this object; x and y are fixed world values.
		_blackPlane.transform.position = new Vector3(512f, 384f, gameObject.transform.position.z);
		
		_blackPlane.FadeShow(false, 1f, 0f, true, true);
		
		StartCoroutine("DoAnimate");
	}
	
	protected override void OnKill()
	{
		StopCoroutine("DoAnimate");
		
		FadeAndDestroy fbd = _blackPlane.AddComponent<FadeAndDestroy>();
		fbd.animateTime = 0.5f;
	}
	
	IEnumerator DoAnimate()
	{
		yield return null;
		
		_blackPlane.FadeShow(true, alpha, animateTime, true, false);

		// With the defaults, End comes 2 + 2 = 4 s after the fade-in starts.
		yield return new WaitForSeconds(animateTime);

		yield return new WaitForSeconds(blackTime);
		
		End();
	}
	
	void End()
	{
		CallbackAction();
		
		Kill();
	}
}
