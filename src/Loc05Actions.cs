/*
 * Defines a MonoBehaviour whose enable, disable and Awake handlers run no code.
 */
using UnityEngine;


using ObteRia;

public class Loc05Actions : MonoBehaviour
{
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	public void Awake()
	{
	}
}
