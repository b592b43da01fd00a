using System.Collections.Generic;
using UnityEngine;
using ObteRia;

/// <summary>
/// Input gate of the interface controls (StopInputAllow / StartInputAllow / StopInputAllowEx),
/// the far-click and hidden-object planes, the Escape key and, with SETTINGS Debug, the cheat keys:
/// F9 toggles cheat mode (CheatsEnable / CheatsDisable), F10 quick charge (QuickChargeEnable /
/// QuickChargeDisable).
/// </summary>
public class InputMgr : MonoBehaviour
{
	public const KeyCode cheatsKey = KeyCode.F9;
	public const KeyCode quickChargeKey = KeyCode.F10;

	static InputMgr _instance;
	static bool _allow = true;
	static List<string> _except;	// names still allowed while input is stopped ("FarClick", "AllControls")
	static bool _farClickPlane;
	static bool _hoClickPlane;
	internal static bool clickTaken;	// a control took the current mouse press

	public static InputMgr GetInstance()
	{
		if (_instance == null)
		{
			_instance = new GameObject("InputMgr").AddComponent<InputMgr>();
		}
		return _instance;
	}

	/// <summary>
	/// Whether input may reach the control (or plane) of that name.
	/// </summary>
	public static bool IsAllowed(string name)
	{
		return _allow || (_except != null && (_except.Contains(name) || _except.Contains("AllControls")));
	}

	void Awake()
	{
		_allow = true;
		_except = null;
		_farClickPlane = _hoClickPlane = clickTaken = false;
	}

	void OnEnable()
	{
		Msg.AddListener("StopInputAllow", StopInputAllow);
		Msg.AddListener("StartInputAllow", StartInputAllow);
		Msg.AddListener("StopInputAllowEx", StopInputAllowEx);
		Msg.AddListener("FarClickPlainEnable", FarClickPlainEnable);
		Msg.AddListener("FarClickPlainDisable", FarClickPlainDisable);
		Msg.AddListener("HOClickPlainEnable", HOClickPlainEnable);
		Msg.AddListener("HOClickPlainDisable", HOClickPlainDisable);
	}

	void OnDisable()
	{
		Msg.RemoveListener("StopInputAllow", StopInputAllow);
		Msg.RemoveListener("StartInputAllow", StartInputAllow);
		Msg.RemoveListener("StopInputAllowEx", StopInputAllowEx);
		Msg.RemoveListener("FarClickPlainEnable", FarClickPlainEnable);
		Msg.RemoveListener("FarClickPlainDisable", FarClickPlainDisable);
		Msg.RemoveListener("HOClickPlainEnable", HOClickPlainEnable);
		Msg.RemoveListener("HOClickPlainDisable", HOClickPlainDisable);
	}

	void StopInputAllow()
	{
		_allow = false;
		_except = null;
	}

	void StartInputAllow()
	{
		_allow = true;
		_except = null;
	}

	void StopInputAllowEx(object names)
	{
		_allow = false;
		_except = names as List<string>;
	}

	void FarClickPlainEnable()
	{
		_farClickPlane = true;
	}

	void FarClickPlainDisable()
	{
		_farClickPlane = false;
	}

	void HOClickPlainEnable()
	{
		_hoClickPlane = true;
	}

	void HOClickPlainDisable()
	{
		_hoClickPlane = false;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Msg.Call("Escape");
		}
		if (Stat.isDebug && Input.GetKeyDown(cheatsKey))
		{
			bool on = !Reg.GetCheatMode();
			Reg.SetCheatMode(on);
			Debug.Log("Cheats " + (on ? "on" : "off"));
			Msg.Call(on ? "CheatsEnable" : "CheatsDisable");
		}
		if (Stat.isDebug && Input.GetKeyDown(quickChargeKey))
		{
			bool on = !Reg.Get<bool>("COMMON", "QuickCharge");
			Reg.Set<bool>("COMMON", "QuickCharge", on);
			Debug.Log("Quick charge " + (on ? "on" : "off"));
			Msg.Call(on ? "QuickChargeEnable" : "QuickChargeDisable");
		}
		// A press that met no control lands on the planes that are on
		if (Input.GetMouseButtonDown(0))
		{
			if (!clickTaken && _farClickPlane && IsAllowed("FarClick"))
			{
				Msg.Call("FarClick");
			}
			if (!clickTaken && _hoClickPlane && _allow)
			{
				Msg.Call("HOClickPenalty");
			}
			clickTaken = false;
		}
	}
}
