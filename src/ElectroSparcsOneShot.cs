/*
 * Plays one spark burst: emission is off for 0.8 s, then on with two sounds 0.8 s apart, then off
 * again 0.2 s later, when the object is deactivated, 1.8 s in all.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class ElectroSparcsOneShot : MonoBehaviour
{
	void OnDisable()
	{
		StopCoroutine("DoAnimate");
	}
	
	void Start()
	{
		// Start runs once per object, so enabling the object again does not replay the burst.
		StartCoroutine("DoAnimate");
	}

	IEnumerator DoAnimate()
	{
		gameObject.particleEmitter.emit = false;

		yield return new WaitForSeconds(0.8f);
		
		gameObject.particleEmitter.emit = true;
		
		SoundMgr.PlaySound(gameObject, "ElectroSparks3", false, false);
		
		yield return new WaitForSeconds(0.8f);
		
		SoundMgr.PlaySound(gameObject, "ElectroSparks1", false, false);
		
		yield return new WaitForSeconds(0.2f);
		
		gameObject.particleEmitter.emit = false;
		gameObject.active = false;
	}
}
