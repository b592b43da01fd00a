/*
 * Does nothing: both its Start and Update bodies are empty.
 */
using UnityEngine;

public class Loc_05_FX : MonoBehaviour
{
	void Start()
	{
	
	}
	
	void Update()
	{
		
	}
}
