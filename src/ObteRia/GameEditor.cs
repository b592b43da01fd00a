using ObteRia;
using UnityEngine;

/// <summary>
/// Debug editor, plugged on the Main object while cheats are on: edit mode is on while it is enabled.
/// </summary>
public class GameEditor : MonoBehaviour
{
	void OnEnable()
	{
		Reg.SetEditMode(true);
		if (Stat.isDebug) Debug.Log("Edit mode on");
	}

	void OnDisable()
	{
		Reg.SetEditMode(false);
		if (Stat.isDebug) Debug.Log("Edit mode off");
	}
}
