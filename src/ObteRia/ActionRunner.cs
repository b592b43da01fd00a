using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObteRia
{
	/// <summary>
	/// Runs the action lists of the window configs: "Verb: arg, arg; Verb: arg". Arguments split on
	/// commas outside parentheses; an argument in parentheses is passed without them; a key=value
	/// argument goes to the message's Pairs (and under its key, "Object" as the window's child of that
	/// path). The sender is the control (or window) whose action runs; "the window" is its window.
	///   Call: Message, p1, p2...       message to the window's root {Sender, StringParameter1..n, Pairs}
	///   CallTo: Window, Message, p1... the same to another window's root
	///   Global: Message                global message
	///   Show: Window / Back            WindowMgr Show / ShowPrevious
	///   Enable: Control / Disable: Control / Interactive: Control, true|false   (the state is saved;
	///                                  Enable/Disable also take "Window/Control" of another window)
	///   Action: Name                   another action list of the window
	///   Do: TypeName, (tween), Callback      Do component on the sender (Parse, SetCallback, Init)
	///   FX: PrefabName, Callback       Resources FX/PrefabName under the sender (SetCallback, Init)
	///   Kill: PrefabOrType             Kill message to the window's FX instances of that prefab, Kill()
	///                                  on its Do components of that type
	///   Tips: key=value...             when PLAYER ShowTips: TipsParams and TipsSender of the current
	///                                  window, shows Tips and sends it SetTips
	///   Trigger: Control, Input, Value trigger input (true/false as bool, else text)
	///   Inventory: Item                adds the item to the inventory
	///   Found: Item                    adds the item, queues it for FoundedItems and shows that window
	///   Player: Key, Value             PLAYER value (bool, int or text), saved
	///   Quit                           Main (Reg COMMON "Main") runs its DoQuit
	///   Volume: SndEffect|SndMusic     the sender slider's value as that CONFIG volume: playing sounds
	///                                  (or music) follow it, the config is saved
	///   Slider: Control, SndEffect|SndMusic   the slider shows that CONFIG volume
	///   Music: Name / Ambient: Name    plays on the music / ambient channel; without a name stops it
	/// </summary>
	public static class ActionRunner
	{
		/// <summary>
		/// The action list of that name: a window's from its "WindowActions", a control's from its config.
		/// </summary>
		public static string Find(BaseControl sender, string action)
		{
			Hashtable table = sender.iConfig == null ? null
				: sender is BaseWindowControl ? sender.iConfig["WindowActions"] as Hashtable : sender.iConfig;
			return table != null ? table[action] as string : null;
		}

		public static void Run(string list, BaseControl sender)
		{
			BaseWindowControl window = BaseControl.GetWindowControl(sender);
			foreach (string action in BaseActionsParser.SplitTop(list, ';'))
			{
				int colon = action.IndexOf(':');
				string verb = (colon < 0 ? action : action.Substring(0, colon)).Trim();
				List<string> args = BaseActionsParser.SplitTop(colon < 0 ? null : action.Substring(colon + 1), ',');
				string a0 = Arg(args, 0), a1 = Arg(args, 1), a2 = Arg(args, 2);
				if (Stat.isDebug) Debug.Log("Action [" + action + "] of [" + window.iName + "/" + sender.iName + "]");
				switch (verb)
				{
					case "Call":
						Msg.Call(window.gameObject, a0, Params(sender, args, 1));
						break;
					case "CallTo":
						BaseWindowControl.CallToWindow(window.iName, a0, a1, Params(sender, args, 2));
						break;
					case "Global":
						Msg.Call(a0);
						break;
					case "Show":
						WindowMgr.GetInstance().Show(a0);
						break;
					case "Back":
						WindowMgr.GetInstance().ShowPrevious();
						break;
					case "Enable":
					case "Disable":
						Enable(window, a0, verb == "Enable");
						break;
					case "Interactive":
						Control(window, a0).ChangeInteractive(a1 == "true");
						break;
					case "Action":
						window.CallAction(a0);
						break;
					case "Do":
						Do d = (Do)sender.gameObject.AddComponent(WindowMgr.FindType(a0));
						d.Parse(a1.ParseTween());
						d.SetCallback(window, a2);
						d.Init();
						break;
					case "FX":
						GameObject fx = (GameObject)Object.Instantiate(Resources.Load("FX/" + a0));
						Vector3 pos = fx.transform.position;
						fx.transform.parent = sender.transform;
						fx.transform.localPosition = pos;
						Msg.Call(fx, "SetCallback", a1);
						Msg.Call(fx, "Init");
						break;
					case "Kill":
						foreach (MonoBehaviour b in window.GetComponentsInChildren<MonoBehaviour>())
						{
							if (b is FXPrefab && b.name == a0 + "(Clone)")
							{
								Msg.Call(b.gameObject, "Kill");
							}
							else if (b is Do && b.GetType().Name == a0)
							{
								((Do)b).Kill();
							}
						}
						break;
					case "Tips":
						if (!Reg.Get<bool>("PLAYER", "ShowTips"))
						{
							break;
						}
						BaseWindowControl scene = WindowMgr.GetCurrentWindowControl();
						scene.iInterwindowHash["TipsParams"] = Params(sender, args, 0)["Pairs"];
						scene.iInterwindowHash["TipsSender"] = sender as BaseMasterInterfaceControl;
						WindowMgr.GetInstance().Show("Tips");
						window.WaitAndCallToWindow("Tips", "SetTips", BaseControl.GetEmptyParams(sender.gameObject));
						break;
					case "Trigger":
						((TriggerControl)window.GetInterfaceControl(a0)).Set(a1, a2 == "true" || a2 == "false" ? (object)(a2 == "true") : a2);
						break;
					case "Inventory":
						InventoryMgr.Add(a0);
						break;
					case "Found":
						InventoryMgr.Add(a0);
						Reg.SetSharedToArray<string>("Actions", "FoundedItemsList", a0);
						Plr.SaveShared();
						WindowMgr.GetInstance().Show("FoundedItems");
						break;
					case "Player":
						int number;
						Reg.Set<object>("PLAYER", a0, a1 == "true" || a1 == "false" ? (object)(a1 == "true")
							: int.TryParse(a1, out number) ? (object)number : a1);
						Plr.SaveActive();
						break;
					case "Quit":
						Reg.Get<MonoBehaviour>("COMMON", "Main").StartCoroutine("DoQuit");
						break;
					case "Volume":
						float volume = ((SliderInterfaceControl)sender).Get();
						Reg.Set<float>("CONFIG", a0, volume);
						if (a0 == "SndMusic")
						{
							SoundMgr.MusicVolume(volume);
						}
						else
						{
							SoundMgr.SoundVolume(volume);
						}
						Plr.SaveConfig();
						break;
					case "Slider":
						((SliderInterfaceControl)window.GetInterfaceControl(a0)).Set(Reg.Get<float>("CONFIG", a1));
						break;
					case "Music":
						if (a0 == null) SoundMgr.StopMusic(); else SoundMgr.PlayMusic(a0);
						break;
					case "Ambient":
						if (a0 == null) SoundMgr.StopAmbient(); else SoundMgr.PlayAmbient(a0);
						break;
					default:
						if (Stat.isDebug) Debug.LogError("Unknown action verb [" + verb + "] in [" + action + "]");
						break;
				}
			}
		}

		static string Arg(List<string> args, int i)
		{
			return i < args.Count ? Unwrap(args[i]) : null;
		}

		static string Unwrap(string arg)
		{
			return arg.Length > 1 && arg[0] == '(' && arg[arg.Length - 1] == ')' ? arg.Substring(1, arg.Length - 2).Trim() : arg;
		}

		static BaseMasterInterfaceControl Control(BaseWindowControl window, string name)
		{
			return (BaseMasterInterfaceControl)window.GetInterfaceControl(name);
		}

		/// <summary>
		/// Enables or disables a control of the window, or "Window/Control" of another one; that one's
		/// saved config takes the state when the window is not loaded.
		/// </summary>
		static void Enable(BaseWindowControl window, string path, bool enable)
		{
			int slash = path.IndexOf('/');
			string name = path.Substring(slash + 1);
			BaseWindowControl owner = slash < 0 ? window : WindowMgr.GetWindowControl(path.Substring(0, slash));
			if (owner != null)
			{
				Control(owner, name).ChangeEnabled(enable);
				return;
			}
			Hashtable config = (Hashtable)((Hashtable)WindowMgr.Config(path.Substring(0, slash))["Controls"])[name];
			config["Enabled"] = config["Interactive"] = enable;
			Plr.SaveObjects();
		}

		/// <summary>
		/// Message parameters from the arguments args[from..].
		/// </summary>
		static Hashtable Params(BaseControl sender, List<string> args, int from)
		{
			Hashtable hash = new Hashtable();
			Hashtable pairs = new Hashtable();
			hash["Sender"] = sender;
			hash["Pairs"] = pairs;
			for (int i = from, n = 1; i < args.Count; i++)
			{
				int eq = args[i].IndexOf('=');
				if (eq < 0 || args[i][0] == '(')
				{
					hash["StringParameter" + n++] = Unwrap(args[i]);
					continue;
				}
				string key = args[i].Substring(0, eq).Trim();
				string val = args[i].Substring(eq + 1).Trim();
				pairs[key] = val;
				hash[key] = key == "Object" ? (object)BaseControl.FindChildGO(BaseControl.GetWindowControl(sender).gameObject, val) : val;
			}
			return hash;
		}
	}
}
