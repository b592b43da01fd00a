using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

namespace ObteRia
{
	/// <summary>
	/// Common base of window and interface controls: name, config, owner, the config action lists,
	/// and the static helpers the game uses.
	/// </summary>
	public class BaseControl : MonoBehaviour
	{
		public string iName;
		public Hashtable iConfig;
		public GameObject iOwner;	// root of the owning window; null for a window
		public bool iAlive;

		// Hidden-object hint candidates with their weights (smaller is better)
		internal static List<KeyValuePair<GameObject, int>> hintList = new List<KeyValuePair<GameObject, int>>();

		/// <summary>
		/// Persists the config. An interface control's config is part of its window's config.
		/// </summary>
		public virtual void SaveConfig()
		{
			BaseWindowControl window = GetWindowControl(this);
			if (window != null && window != this)
			{
				window.SaveConfig();
			}
		}

		/// <summary>
		/// Runs an action list of the config: a window's are in its "WindowActions", a control's are
		/// keys of its own config ("MouseDown", "True", ...).
		/// </summary>
		public void CallAction(string action)
		{
			string list = ActionRunner.Find(this, action);
			if (list == null)
			{
				if (Stat.isDebug && this is BaseWindowControl) Debug.LogWarning("Window [" + iName + "] has no action [" + action + "]");
				return;
			}
			ActionRunner.Run(list, this);
		}

		/// <summary>
		/// Runs an action of another control of the same window.
		/// </summary>
		public void CallActionFor(string controlName, string action)
		{
			BaseWindowControl window = GetWindowControl(this);
			BaseInterfaceControl control = window != null ? window.GetInterfaceControl(controlName) : null;
			if (control != null)
			{
				control.CallAction(action);
			}
		}

		public BaseWindowControl GetWindowControl()
		{
			return GetWindowControl(this);
		}

		/// <summary>
		/// An interface control is disabled; a window is left alone.
		/// </summary>
		public void DisableIfInterface()
		{
			BaseMasterInterfaceControl control = this as BaseMasterInterfaceControl;
			if (control != null)
			{
				control.ChangeEnabled(false, false);
			}
		}

		/// <summary>
		/// Child object by path ("a/b/c"). Each segment matches a child name as written, XML-decoded
		/// ("brovi_x0020_1" is "brovi 1") or XML-encoded.
		/// </summary>
		public static GameObject FindChildGO(GameObject parent, string path, bool logIfMissing = true)
		{
			Transform t = parent != null ? parent.transform : null;
			foreach (string seg in path.Split('/'))
			{
				if (t == null)
				{
					break;
				}
				Transform child = t.Find(seg);
				if (child == null)
				{
					child = t.Find(XmlConvert.DecodeName(seg));
				}
				for (int i = 0; child == null && i < t.childCount; i++)
				{
					if (XmlConvert.EncodeName(t.GetChild(i).name) == seg)
					{
						child = t.GetChild(i);
					}
				}
				t = child;
			}
			if (t == null)
			{
				if (logIfMissing && Stat.isDebug) Debug.LogError("FindChildGO: no [" + path + "] in [" + (parent != null ? parent.name : "null") + "]");
				return null;
			}
			return t.gameObject;
		}

		/// <summary>
		/// Message parameters holding only the sender: the control of go.
		/// </summary>
		public static Hashtable GetEmptyParams(GameObject sender)
		{
			Hashtable hash = new Hashtable();
			hash.Add("Sender", sender.GetControl<BaseControl>());
			return hash;
		}

		/// <summary>
		/// The control itself when it is a window, else the window that owns it.
		/// </summary>
		public static BaseWindowControl GetWindowControl(BaseControl control)
		{
			if (control == null)
			{
				return null;
			}
			BaseWindowControl window = control as BaseWindowControl;
			if (window == null && control.iOwner != null)
			{
				window = control.iOwner.GetComponent<BaseWindowControl>();
			}
			return window;
		}

		/// <summary>
		/// The nearest parent (or go itself) that is a window root.
		/// </summary>
		public static GameObject GetWindowGO(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				if (t.GetComponent<BaseWindowControl>() != null)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// A key=value pair of a message's action, as T.
		/// </summary>
		public static T ParamFromPairs<T>(Hashtable hash, string key, T defaultValue)
		{
			return Val(hash != null ? hash["Pairs"] as Hashtable : null, key, defaultValue);
		}

		public static T CfgRequiredVal<T>(string section, Hashtable cfg, string key)
		{
			if (cfg == null || !cfg.Contains(key))
			{
				if (Stat.isDebug) Debug.LogError(section + ": required value [" + key + "] not found");
				return default(T);
			}
			return Val(cfg, key, default(T));
		}

		public static T CfgOptionalVal<T>(string section, Hashtable cfg, string key)
		{
			return Val(cfg, key, default(T));
		}

		/// <summary>
		/// Marks a diary entry as available.
		/// </summary>
		public static void PutToShared(string page, string side)
		{
			Reg.SetShared<bool>(page, side, true);
		}

		/// <summary>
		/// Registers a hidden object as a hint candidate (BaseWindowControl.GetObjectForHint).
		/// </summary>
		public static void AddToHintList(GameObject go, int priority)
		{
			hintList.RemoveAll(p => (object)p.Key == go);
			hintList.Add(new KeyValuePair<GameObject, int>(go, priority));
		}

		/// <summary>
		/// cfg[key] as T (strings are converted); def when missing or not convertible.
		/// </summary>
		internal static T Val<T>(Hashtable cfg, string key, T def)
		{
			object val = cfg != null ? cfg[key] : null;
			if (val is T)
			{
				return (T)val;
			}
			try
			{
				return val == null ? def : (T)Convert.ChangeType(val, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return def;
			}
		}

		/// <summary>
		/// A comma-separated config list; empty when missing.
		/// </summary>
		internal static List<string> CfgList(Hashtable cfg, string key)
		{
			return BaseActionsParser.SplitTop(cfg != null ? cfg[key] as string : null, ',');
		}
	}
}
