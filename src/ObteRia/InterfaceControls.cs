using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObteRia;

namespace ObteRia
{
	/// <summary>
	/// An element of a window's interface.
	/// </summary>
	public class BaseInterfaceControl : BaseControl
	{
		public InterfaceType iInterfaceType;
	}

	/// <summary>
	/// An interface control made from the window config. Its input receiver raises DoMouseEnter,
	/// DoMouseExit, DoMouseDown, DoMouseUp, DoMouseDrag and DoKeyboardInput on this GameObject; they
	/// reach the virtual hooks, whose default runs the config action of the same name without "Do".
	/// On a control with the config key Accept, a press while the cursor holds an inventory object is a
	/// Star press when Accept lists that object (the object is used up and is the work object while the
	/// press's actions run; then the window's config is saved with what the use changed), else a Wrong
	/// press.
	/// Other controls take such a press as a plain one.
	/// </summary>
	public class BaseMasterInterfaceControl : BaseInterfaceControl
	{
		static readonly string[] _events = { "DoMouseEnter", "DoMouseExit", "DoMouseDown", "DoMouseUp", "DoMouseDrag", "DoKeyboardInput" };

		public bool interfaceEnabled;
		public bool interfaceInteractive;
		public Dictionary<InterfaceState, GameObject> iObjects = new Dictionary<InterfaceState, GameObject>();
		public float fadeTime = 0.2f;

		InterfaceState _state;
		List<string> _accept = new List<string>();
		string _workObject = string.Empty;
		int _press;		// kind of the last press: 0 plain, 1 Star, 2 Wrong
		MsgDelegate0[] _handlers;

		protected void OnEnable()
		{
			_handlers = new MsgDelegate0[] { DoMouseEnter, DoMouseExit, MouseDownEvent, MouseUpEvent, DoMouseDrag, DoKeyboardInput };
			for (int i = 0; i < _events.Length; i++)
			{
				Msg.AddListener(gameObject, _events[i], _handlers[i]);
			}
		}

		protected void OnDisable()
		{
			for (int i = 0; i < _events.Length; i++)
			{
				Msg.RemoveListener(gameObject, _events[i], _handlers[i]);
			}
		}

		/// <summary>
		/// Set-up by the window: state objects (children named after an InterfaceState), config,
		/// input receiver, and the saved Enabled / Interactive state (default enabled).
		/// </summary>
		internal void Setup(string name, GameObject owner, Hashtable cfg)
		{
			iName = name;
			iOwner = owner;
			iConfig = cfg;
			foreach (InterfaceState state in Enum.GetValues(typeof(InterfaceState)))
			{
				GameObject go = FindChildGO(gameObject, state.ToString(), false);
				if (go != null)
				{
					iObjects[state] = go;
				}
			}
			ParseConfig();
			DoInit();
			BaseInteractiveControl receiver = AddInteractiveControl(gameObject);
			if (receiver != null)
			{
				receiver.control = this;
			}
			bool enable = Val(cfg, "Enabled", true);
			ChangeEnabled(enable, Val(cfg, "Interactive", enable), true, false);
		}

		protected virtual void ParseConfig()
		{
			_accept = CfgList(iConfig, "Accept");
		}

		protected virtual void DoInit()
		{
		}

		/// <summary>
		/// The input component for the receiver (the GameObject with the collider).
		/// </summary>
		protected virtual BaseInteractiveControl AddInteractiveControl(GameObject receiver)
		{
			BaseInteractiveControl result = receiver.GetComponent<BaseInteractiveControl>();
			if (result == null)
			{
				result = receiver.AddComponent<BaseInteractiveControl>();
			}
			return result;
		}

		/// <summary>
		/// Shows or hides the control and sets whether it takes input. freeze applies at once
		/// without a fade; savePrevActive writes the state to the config and saves the window's;
		/// changeColor greys a shown control that takes no input.
		/// </summary>
		public void ChangeEnabled(bool isEnable, bool? isInteractive = null, bool freeze = false, bool savePrevActive = true, bool changeColor = true)
		{
			bool interactive = isInteractive ?? isEnable;
			bool recolor = changeColor && isEnable && (interactive != interfaceInteractive || freeze);
			interfaceEnabled = isEnable;
			interfaceInteractive = interactive;
			// The saved state is written, and the window saved, only when it changes.
			if (savePrevActive && (!Equals(iConfig["Enabled"], isEnable) || !Equals(iConfig["Interactive"], interactive)))
			{
				iConfig["Enabled"] = isEnable;
				iConfig["Interactive"] = interactive;
				SaveConfig();
			}
			ChangeEnabledStateGO(gameObject, isEnable, freeze ? 0f : fadeTime);
			if (recolor && renderer != null && renderer.sharedMaterial != null)
			{
				Color color = interactive ? Color.white : Color.grey;
				color.a = Sprt.GetAlpha(gameObject);
				Sprt.SetColor(gameObject, color);
			}
			ChangeState(interactive ? InterfaceState.ActiveVisible : InterfaceState.PassiveVisible);
		}

		public void ChangeInteractive(bool isInteractive, bool freeze = false, bool savePrevActive = true)
		{
			ChangeEnabled(interfaceEnabled, isInteractive, freeze, savePrevActive);
		}

		/// <summary>
		/// Fades go's renderer in or out over time seconds (at once for 0).
		/// </summary>
		public void ChangeEnabledStateGO(GameObject go, bool enable, float time)
		{
			Renderer r = go != null ? go.renderer : null;
			if (r == null)
			{
				return;
			}
			if (r.sharedMaterial == null)
			{
				r.enabled = enable;
			}
			else
			{
				Sprt.AnimateAlpha(go, enable ? 1f : 0f, time, false, false);
			}
		}

		/// <summary>
		/// Shows the state object of toState (when the control has one) and hides the other
		/// exclusive ones; the Marker stays shown while the control is.
		/// </summary>
		protected virtual void ChangeState(InterfaceState toState)
		{
			if (toState != InterfaceState.Marker && iObjects.ContainsKey(toState))
			{
				_state = toState;
			}
			foreach (KeyValuePair<InterfaceState, GameObject> pair in iObjects)
			{
				if (pair.Value != null && pair.Value.renderer != null)
				{
					pair.Value.renderer.enabled = interfaceEnabled && (pair.Key == _state || pair.Key == InterfaceState.Marker);
				}
			}
		}

		public GameObject GetStateGO(InterfaceState state)
		{
			GameObject go;
			return iObjects.TryGetValue(state, out go) ? go : null;
		}

		/// <summary>
		/// Cursor over the named control of this window: its config key Cursor, default Hand.
		/// </summary>
		public void TuneCursor(string name)
		{
			BaseInterfaceControl control = name == iName ? this : GetWindowControl(this).GetInterfaceControl(name);
			Cur.Set(Val(control != null ? control.iConfig : null, "Cursor", Cur.Types.Hand.ToString()));
		}

		/// <summary>
		/// The inventory object used on this control while its Star press's actions run; empty otherwise.
		/// </summary>
		public string GetWorkObject()
		{
			return _workObject;
		}

		void MouseDownEvent()
		{
			GameObject held = Cur.GetPlugObject();
			_press = held == null || _accept.Count == 0 ? 0 : _accept.Contains(held.name) ? 1 : 2;
			if (_press == 1)
			{
				_workObject = held.name;
				InventoryMgr.Remove(held.name);
				Cur.PlugObject(null);
				Destroy(held);
				Msg.Call("FarClickPlainDisable");
				BaseWindowControl.CallToWindow(iName, "Console", "DrawInventory", null);
				DoMouseDownStar();
				_workObject = string.Empty;
				SaveConfig();
			}
			else if (_press == 2)
			{
				DoMouseDownWrong();
			}
			else
			{
				DoMouseDown();
			}
		}

		void MouseUpEvent()
		{
			if (_press == 1)
			{
				DoMouseUpStar();
			}
			else if (_press == 2)
			{
				DoMouseUpWrong();
			}
			else
			{
				DoMouseUp();
			}
		}

		protected virtual void DoMouseEnter()
		{
			TuneCursor(iName);
			SoundMgr.PlaySound(null, "ButtonCursorUp");
			ChangeState(InterfaceState.Over);
			CallAction("MouseEnter");
		}

		protected virtual void DoMouseExit()
		{
			Cur.Set(Cur.Types.Default);
			ChangeState(InterfaceState.ActiveVisible);
			CallAction("MouseExit");
		}

		protected virtual void DoMouseDown()
		{
			Press("MouseDown");
		}

		protected virtual void DoMouseDownWrong()
		{
			Press("MouseDownWrong");
		}

		protected virtual void DoMouseDownStar()
		{
			Press("MouseDownStar");
		}

		protected virtual void DoMouseUp()
		{
			Release("MouseUp");
		}

		protected virtual void DoMouseUpWrong()
		{
			Release("MouseUpWrong");
		}

		protected virtual void DoMouseUpStar()
		{
			Release("MouseUpStar");
		}

		protected virtual void DoMouseDrag()
		{
			CallAction("MouseDrag");
		}

		protected virtual void DoKeyboardInput()
		{
		}

		void Press(string action)
		{
			TuneCursor(iName);
			SoundMgr.PlaySound(null, "ButtonPressed");
			ChangeState(InterfaceState.Pressed);
			CallAction(action);
		}

		void Release(string action)
		{
			Cur.Set(Cur.Types.Default);
			ChangeState(InterfaceState.Over);
			CallAction(action);
		}
	}
}

/// <summary>
/// The plain interface control (a button); the control classes of the game derive from it.
/// </summary>
public class MasterInterfaceControl : BaseMasterInterfaceControl
{
}

/// <summary>
/// An object of a hidden-object scene. Config keys: SetNum (its object set), KeyObjectNum (0 for an
/// ordinary object, k for the key object of step k), Finded (saved). A press on a live object finds
/// it: it fades out, the found trail flies to its Console item, then FindHiddenObject goes to the
/// window.
/// </summary>
public class HiddenObjectInterfaceControl : MasterInterfaceControl
{
	public int setNum;
	public int keyObjectNum;
	public bool finded;
	public bool findedComplete;
	public bool passive;
	public GameObject consoleItem;
	public GameObject foundTrail;
	public float trailTime = 1f;

	protected override void ParseConfig()
	{
		base.ParseConfig();
		iInterfaceType = InterfaceType.HiddenObject;
		setNum = Val(iConfig, "SetNum", 0);
		keyObjectNum = Val(iConfig, "KeyObjectNum", 0);
		finded = findedComplete = Val(iConfig, "Finded", false);
	}

	protected override void DoMouseDown()
	{
		if (passive || finded)
		{
			return;
		}
		finded = true;
		iConfig["Finded"] = true;
		StartCoroutine(Found());
	}

	IEnumerator Found()
	{
		SoundMgr.PlaySound(null, "HiddenObjectFound");
		Msg.Call("HintTrailOff");
		ChangeEnabled(false, false);
		if (foundTrail != null && consoleItem != null)
		{
			GameObject trail = (GameObject)Instantiate(foundTrail, transform.position, Quaternion.identity);
			iTween.MoveTo(trail, iTween.Hash("position", consoleItem.transform.position, "time", trailTime));
			yield return new WaitForSeconds(trailTime);
			Destroy(trail);
		}
		findedComplete = true;
		if (Stat.isDebug) Debug.Log("Hidden object [" + iName + "] found");
		Msg.Call(iOwner, "FindHiddenObject", GetEmptyParams(gameObject));
	}
}
