using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace ObteRia
{
	/// <summary>
	/// The control of a window root. WindowMgr sets it up (Init) before the window's actions classes
	/// wake: config, text objects, interface controls, jump list and sounds.
	/// </summary>
	public class BaseWindowControl : BaseControl
	{
		public static Dictionary<string, BaseWindowControl> iWindowControls = new Dictionary<string, BaseWindowControl>();

		public Dictionary<string, BaseInterfaceControl> iInterfaceControls = new Dictionary<string, BaseInterfaceControl>();
		public Dictionary<string, GameObject> iTextObjects = new Dictionary<string, GameObject>();
		public Hashtable iInterwindowHash = new Hashtable();	// runtime values other windows read and write
		public WindowState iState;

		List<string> _jumps = new List<string>();
		List<BaseMasterInterfaceControl> _madeInactive = new List<BaseMasterInterfaceControl>();

		protected void OnEnable()
		{
			Msg.AddListener(gameObject, "EnableInterface", EnableInterface);
			Msg.AddListener(gameObject, "DisableInterface", DisableInterface);
			Msg.AddListener(gameObject, "EnableInteractive", EnableInteractive);
		}

		protected void OnDisable()
		{
			Msg.RemoveListener(gameObject, "EnableInterface", EnableInterface);
			Msg.RemoveListener(gameObject, "DisableInterface", DisableInterface);
			Msg.RemoveListener(gameObject, "EnableInteractive", EnableInteractive);
		}

		/// <summary>
		/// Set-up by WindowMgr. Config keys read: Controls (control name -> control config), Jumps
		/// (windows to prepare when this one is shown) and Sounds (external sounds "name/sound").
		/// Text objects are the SpriteTextMesh children, keyed by their path in FindChildGO form;
		/// one named "textX" gets the text TEXTS [window][X] when there is one.
		/// </summary>
		internal void Init(string name, Hashtable config)
		{
			iName = name;
			iConfig = config;
			iWindowControls[name] = this;

			foreach (SpriteTextMesh text in gameObject.GetComponentsInChildren<SpriteTextMesh>(true))
			{
				string key = null;
				for (Transform t = text.transform; t != transform; t = t.parent)
				{
					key = XmlConvert.EncodeNmToken(XmlConvert.DecodeName(t.name)) + (key == null ? "" : "/" + key);
				}
				if (key == null)
				{
					continue;
				}
				iTextObjects[key] = text.gameObject;
				string str = text.name.StartsWith("text") ? Reg.GetText(name, text.name.Substring(4)) : null;
				if (!string.IsNullOrEmpty(str))
				{
					text.Text = str;
				}
			}

			Hashtable controls = config["Controls"] as Hashtable;
			if (controls != null)
			{
				List<string> names = new List<string>();
				foreach (object key in controls.Keys)
				{
					names.Add((string)key);
				}
				// A fixed order, so that every run sets the controls up alike
				names.Sort(StringComparer.Ordinal);
				foreach (string control in names)
				{
					CreateControl(control, controls[control] as Hashtable);
				}
			}

			foreach (string jump in CfgList(config, "Jumps"))
			{
				AddJumpPrepare(jump);
			}
			foreach (string sound in CfgList(config, "Sounds"))
			{
				SoundMgr.RegExternalSoundElement(name + "/" + sound);
			}
		}

		/// <summary>
		/// A control from its config: Type (default MasterInterfaceControl) added to the child Path
		/// (default the control name).
		/// </summary>
		void CreateControl(string name, Hashtable cfg)
		{
			string type = Val(cfg, "Type", "MasterInterfaceControl");
			GameObject go = cfg != null ? FindChildGO(gameObject, Val(cfg, "Path", name)) : null;
			Type t = WindowMgr.FindType(type);
			if (cfg == null || go == null || t == null || !typeof(BaseMasterInterfaceControl).IsAssignableFrom(t))
			{
				if (Stat.isDebug) Debug.LogError("Window [" + iName + "]: control [" + name + "] of type [" + type + "] not created");
				return;
			}
			BaseMasterInterfaceControl control = (BaseMasterInterfaceControl)go.AddComponent(t);
			control.Setup(name, gameObject, cfg);
			iInterfaceControls[name] = control;
		}

		/// <summary>
		/// The interface control of that name, or null.
		/// </summary>
		public BaseInterfaceControl GetInterfaceControl(string name)
		{
			BaseInterfaceControl control;
			return name != null && iInterfaceControls.TryGetValue(name, out control) ? control : null;
		}

		/// <summary>
		/// Writes the config into OBJECTS and saves the player's objects table.
		/// </summary>
		public override void SaveConfig()
		{
			Hashtable objects = Reg.GetSection("OBJECTS");
			if (objects != null)
			{
				objects[iName] = iConfig;
			}
			Plr.SaveObjects();
		}

		public void AddJumpPrepare(string windowName)
		{
			if (!_jumps.Contains(windowName))
			{
				_jumps.Add(windowName);
			}
		}

		public void RemoveJumpPrepare(string windowName)
		{
			_jumps.Remove(windowName);
		}

		/// <summary>
		/// A copy of the windows to prepare when this one is shown.
		/// </summary>
		public List<string> GetJumpList()
		{
			return new List<string>(_jumps);
		}

		public void CallMessage(GameObject target, string message, Hashtable param, bool broadcast, bool requireReceiver)
		{
			Msg.Call(target, message, param);
		}

		/// <summary>
		/// Sends a message to a loaded window's root.
		/// </summary>
		public static void CallToWindow(string fromWindow, string toWindow, string action, Hashtable param)
		{
			BaseWindowControl window = WindowMgr.GetWindowControl(toWindow);
			if (window == null)
			{
				if (Stat.isDebug) Debug.LogWarning("CallToWindow from [" + fromWindow + "]: window [" + toWindow + "] not loaded, [" + action + "] dropped");
				return;
			}
			Msg.Call(window.gameObject, action, param);
		}

		/// <summary>
		/// Like CallToWindow, once that window is loaded.
		/// </summary>
		public void WaitAndCallToWindow(string toWindow, string action, Hashtable param)
		{
			StartCoroutine(WaitAndCall(toWindow, action, param));
		}

		IEnumerator WaitAndCall(string toWindow, string action, Hashtable param)
		{
			while (WindowMgr.GetWindowControl(toWindow) == null)
			{
				yield return null;
			}
			CallToWindow(iName, toWindow, action, param);
		}

		/// <summary>
		/// The inventory object held by the cursor flies back to the Console's inventory.
		/// </summary>
		public void ObjectToInventory()
		{
			GameObject held = Cur.GetPlugObject();
			if (held == null)
			{
				return;
			}
			Cur.PlugObject(null);
			Hashtable param = new Hashtable();
			param.Add("ItemToInventory", held);
			CallToWindow(iName, "Console", "ReturnItem", param);
		}

		/// <summary>
		/// Hides the Tips window when it is shown and sends it UnsetTips.
		/// </summary>
		public static void HideTips()
		{
			if (WindowMgr.CheckVizibility("Tips"))
			{
				WindowMgr.GetInstance().Hide("Tips");
				BaseWindowControl tips = WindowMgr.GetWindowControl("Tips");
				CallToWindow(null, "Tips", "UnsetTips", GetEmptyParams(tips.gameObject));
			}
		}

		/// <summary>
		/// Hides the tip, then runs this window's "Switch" action (what follows a skipped tip).
		/// </summary>
		public void HideTipsAndSwitch(object param)
		{
			HideTips();
			CallAction("Switch");
		}

		public void DisableInteractiveExceptList(List<string> except)
		{
			foreach (KeyValuePair<string, BaseInterfaceControl> pair in iInterfaceControls)
			{
				BaseMasterInterfaceControl control = pair.Value as BaseMasterInterfaceControl;
				if (control != null && control.interfaceInteractive && !except.Contains(pair.Key))
				{
					control.ChangeInteractive(false, false, false);
					_madeInactive.Add(control);
				}
			}
		}

		/// <summary>
		/// Restores the controls DisableInteractiveExceptList changed.
		/// </summary>
		public void EnableInteractiveByList()
		{
			foreach (BaseMasterInterfaceControl control in _madeInactive)
			{
				control.ChangeInteractive(true, false, false);
			}
			_madeInactive.Clear();
		}

		/// <summary>
		/// The hint candidate of the current window with the smallest weight that is still to be
		/// found, or null.
		/// </summary>
		public static GameObject GetObjectForHint()
		{
			BaseWindowControl current = WindowMgr.GetCurrentWindowControl();
			GameObject best = null;
			int min = int.MaxValue;
			foreach (KeyValuePair<GameObject, int> pair in hintList)
			{
				HiddenObjectInterfaceControl control = pair.Key != null ? pair.Key.GetComponent<HiddenObjectInterfaceControl>() : null;
				if (control != null && current != null && control.iOwner == current.gameObject && !control.finded && !control.passive
					&& control.interfaceEnabled && pair.Value < min)
				{
					best = pair.Key;
					min = pair.Value;
				}
			}
			return best;
		}

		/// <summary>
		/// Position of the first live control whose config has Hint true, or (-1, -1).
		/// </summary>
		public Vector2 GetPositionForHint()
		{
			foreach (BaseInterfaceControl c in iInterfaceControls.Values)
			{
				BaseMasterInterfaceControl control = c as BaseMasterInterfaceControl;
				if (control != null && control.interfaceEnabled && control.interfaceInteractive && Val(control.iConfig, "Hint", false))
				{
					return control.transform.position;
				}
			}
			return new Vector2(-1f, -1f);
		}

		/// <summary>
		/// Registers the window sound "window/Name" (Internal false: from Load/Sounds).
		/// </summary>
		public void SoundPrepare(Hashtable sndParams)
		{
			string name = iName + "/" + sndParams["Name"];
			float volume = Val(sndParams, "Volume", 1f);
			if (Val(sndParams, "Internal", true))
			{
				SoundMgr.RegSoundElement(name, volume);
			}
			else
			{
				SoundMgr.RegExternalSoundElement(name, volume);
			}
		}

		/// <summary>
		/// First name of the queue SHARED "Actions" [listName]; taken off it when remove is set.
		/// Null when the queue is empty.
		/// </summary>
		public static string GetActionFromShared(string listName, bool remove)
		{
			ArrayList list = Reg.GetShared<ArrayList>("Actions", listName);
			if (list == null || list.Count == 0)
			{
				return null;
			}
			string name = list[0] as string;
			if (remove)
			{
				list.RemoveAt(0);
				Plr.SaveShared();
			}
			return name;
		}

		BaseMasterInterfaceControl ControlFrom(object paramHash)
		{
			Hashtable hash = paramHash as Hashtable;
			return hash != null ? GetInterfaceControl(hash["StringParameter1"] as string) as BaseMasterInterfaceControl : null;
		}

		void EnableInterface(object paramHash)
		{
			BaseMasterInterfaceControl control = ControlFrom(paramHash);
			if (control != null)
			{
				control.ChangeEnabled(true, true);
			}
		}

		void DisableInterface(object paramHash)
		{
			BaseMasterInterfaceControl control = ControlFrom(paramHash);
			if (control != null)
			{
				control.ChangeEnabled(false, false);
			}
		}

		void EnableInteractive(object paramHash)
		{
			BaseMasterInterfaceControl control = ControlFrom(paramHash);
			if (control != null)
			{
				control.ChangeInteractive(true);
			}
		}
	}
}
