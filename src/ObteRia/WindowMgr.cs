using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObteRia;

/// <summary>
/// Loads, shows and hides the windows. A window is the tree of its bundle, instantiated parked at
/// hidePos; its config is Reg OBJECTS [name]. Window config keys read here: Actions (its actions
/// classes, else the class name.Replace("_", "") + "Actions" when there is one), Overlay (it shows
/// over the current window and never becomes current), Overlays (overlay windows shown with it; the
/// others hide), Gameplay (a scene: IsGameplay, PLAYER LastWindow) and the WindowActions list Show
/// (run when its show completes).
/// </summary>
public class WindowMgr : MonoBehaviour
{
	public static Vector3 hidePos = new Vector3(0f, 10000f, 0f);

	static WindowMgr _instance;

	public Hashtable loadedWindows = new Hashtable();	// name -> WindowParams of the loaded bundles
	public string currWindowName;
	public bool showInProgress;
	public float windowShowTime = 0.5f;

	BaseWindowControl _current;
	List<string> _history = new List<string>();
	List<string> _loading = new List<string>();

	public static WindowMgr GetInstance()
	{
		if (_instance == null)
		{
			_instance = new GameObject("WindowMgr").AddComponent<WindowMgr>();
		}
		return _instance;
	}

	void Awake()
	{
		BaseWindowControl.iWindowControls.Clear();
		BaseControl.hintList.Clear();
	}

	/// <summary>
	/// The current window (overlays never are).
	/// </summary>
	public static BaseWindowControl GetCurrentWindowControl()
	{
		return _instance != null ? _instance._current : null;
	}

	/// <summary>
	/// A loaded window's control, or null.
	/// </summary>
	public static BaseWindowControl GetWindowControl(string name)
	{
		BaseWindowControl window;
		return name != null && BaseWindowControl.iWindowControls.TryGetValue(name, out window) && window != null ? window : null;
	}

	public static bool IsGameplay()
	{
		BaseWindowControl current = GetCurrentWindowControl();
		return current != null && BaseControl.Val(current.iConfig, "Gameplay", false);
	}

	/// <summary>
	/// The window is shown (its show has completed).
	/// </summary>
	public static bool CheckVizibility(string name)
	{
		BaseWindowControl window = GetWindowControl(name);
		return window != null && window.iState == WindowState.Show;
	}

	/// <summary>
	/// Destroys the loaded windows that are not shown, so that they read OBJECTS anew.
	/// </summary>
	public static void UnloadLocations()
	{
		foreach (string name in new List<string>(BaseWindowControl.iWindowControls.Keys))
		{
			BaseWindowControl window = BaseWindowControl.iWindowControls[name];
			if (window != null && window.iState == WindowState.Show)
			{
				continue;
			}
			BaseWindowControl.iWindowControls.Remove(name);
			if (window != null)
			{
				window.gameObject.SetActive(false);
				Destroy(window.gameObject);
			}
		}
	}

	internal static Type FindType(string name)
	{
		return typeof(WindowMgr).Assembly.GetType(name);
	}

	/// <summary>
	/// Makes the window current (an overlay: shows it over the current one).
	/// </summary>
	public void Show(string windowName, bool force = false)
	{
		ShowWindow(windowName, true);
	}

	/// <summary>
	/// Loads the window, parked and not shown.
	/// </summary>
	public void Prepare(string windowName, bool force = false)
	{
		StartCoroutine(PrepareCor(windowName));
	}

	public void ShowPrevious()
	{
		Back(1);
	}

	public void ShowPreviousTwo()
	{
		Back(2);
	}

	/// <summary>
	/// Hides a shown window (used for overlays).
	/// </summary>
	public void Hide(string windowName)
	{
		BaseWindowControl window = GetWindowControl(windowName);
		if (window != null)
		{
			Hide(window);
		}
	}

	void Back(int steps)
	{
		string name = null;
		for (; steps > 0 && _history.Count > 0; steps--)
		{
			name = _history[_history.Count - 1];
			_history.RemoveAt(_history.Count - 1);
		}
		ShowWindow(name, false);
	}

	void ShowWindow(string name, bool remember)
	{
		if (string.IsNullOrEmpty(name))
		{
			if (Stat.isDebug) Debug.LogError("WindowMgr.Show: no window name");
			return;
		}
		if (Stat.isDebug) Debug.Log("Show window [" + name + "]");
		if (BaseControl.Val(Config(name), "Overlay", false))
		{
			StartCoroutine(ShowOverlay(name));
			return;
		}
		if (remember && _current != null && _current.iName != name)
		{
			_history.Add(_current.iName);
		}
		showInProgress = true;
		StartCoroutine(ShowCor(name));
	}

	/// <summary>
	/// SetFromConfig, the transition, then the window left hides, input is allowed again, iState Show,
	/// ShowWindowComplete and the jump list prepared (for the window and its overlays),
	/// ShowNextWindowComplete to the window left, the Show actions; currWindowName changes last.
	/// </summary>
	IEnumerator ShowCor(string name)
	{
		Msg.Call("StopInputAllow");
		Msg.Call("HintTrailOff");
		yield return StartCoroutine(PrepareCor(name));
		BaseWindowControl window = GetWindowControl(name);
		if (window == null)
		{
			showInProgress = false;
			Msg.Call("StartInputAllow");
			yield break;
		}
		List<string> overlays = BaseControl.CfgList(window.iConfig, "Overlays");
		foreach (string overlay in overlays)
		{
			yield return StartCoroutine(PrepareCor(overlay));
		}
		BaseWindowControl previous = _current;
		List<BaseWindowControl> shown = new List<BaseWindowControl>();
		shown.Add(window);
		foreach (string overlay in overlays)
		{
			BaseWindowControl o = GetWindowControl(overlay);
			if (o != null && o.iState != WindowState.Show)
			{
				shown.Add(o);
			}
		}
		foreach (BaseWindowControl w in shown)
		{
			Msg.Call(w.gameObject, "SetFromConfig");
			Place(w.gameObject, true);
		}
		yield return new WaitForSeconds(windowShowTime);

		foreach (BaseWindowControl w in new List<BaseWindowControl>(BaseWindowControl.iWindowControls.Values))
		{
			if (w != null && w != window && !overlays.Contains(w.iName) && (w.iState == WindowState.Show || w == previous))
			{
				Hide(w);
			}
		}
		_current = window;
		showInProgress = false;
		if (BaseControl.Val(window.iConfig, "Gameplay", false) && Plr.GetActive() != string.Empty)
		{
			Reg.Set<string>("PLAYER", "LastWindow", name);
			Plr.SaveActive();
		}
		Msg.Call("StartInputAllow");
		for (int i = shown.Count - 1; i >= 0; i--)
		{
			Complete(shown[i]);
		}
		if (previous != null && previous != window)
		{
			Msg.Call(previous.gameObject, "ShowNextWindowComplete");
		}
		// The Show actions still see the window left as currWindowName
		ActionRunner.Run(ActionRunner.Find(window, "Show"), window);
		currWindowName = name;
	}

	IEnumerator ShowOverlay(string name)
	{
		yield return StartCoroutine(PrepareCor(name));
		BaseWindowControl window = GetWindowControl(name);
		if (window == null || window.iState == WindowState.Show)
		{
			yield break;
		}
		Msg.Call(window.gameObject, "SetFromConfig");
		Place(window.gameObject, true);
		yield return new WaitForSeconds(windowShowTime);
		Complete(window);
		ActionRunner.Run(ActionRunner.Find(window, "Show"), window);
	}

	void Complete(BaseWindowControl window)
	{
		window.iState = WindowState.Show;
		window.gameObject.ControlAlive(true);
		Msg.Call(window.gameObject, "ShowWindowComplete");
		foreach (string jump in window.GetJumpList())
		{
			Prepare(jump);
		}
	}

	void Hide(BaseWindowControl window)
	{
		Place(window.gameObject, false);
		window.iState = WindowState.Hide;
		window.gameObject.ControlAlive(false);
	}

	/// <summary>
	/// Shown at (0, 0), hidden at hidePos; the window keeps its z.
	/// </summary>
	static void Place(GameObject go, bool show)
	{
		Vector3 pos = show ? Vector3.zero : hidePos;
		pos.z = go.transform.position.z;
		go.transform.position = pos;
	}

	/// <summary>
	/// Loads the window's bundle if needed and makes the window: WindowControl set up first, then
	/// its actions classes (their Awake and OnEnable run here).
	/// </summary>
	IEnumerator PrepareCor(string name)
	{
		while (_loading.Contains(name))
		{
			yield return null;
		}
		if (GetWindowControl(name) != null)
		{
			yield break;
		}
		_loading.Add(name);
		WindowParams wp = loadedWindows[name] as WindowParams;
		if (wp == null)
		{
			BundleLoadParams blp = BundleLoadParams.Create(name);
			yield return StartCoroutine(BundleMgr.GetInstance().Load(blp));
			if (blp.err == null)
			{
				wp = WindowParams.Create(name, blp);
				loadedWindows[name] = wp;
			}
		}
		if (wp != null)
		{
			GameObject go = (GameObject)Instantiate(wp.bundleLoadParams.bundle.mainAsset);
			go.name = name;
			Place(go, false);
			Hashtable config = Config(name);
			go.AddComponent<WindowControl>().Init(name, config);
			List<string> actions = BaseControl.CfgList(config, "Actions");
			if (!config.Contains("Actions") && FindType(name.Replace("_", "") + "Actions") != null)
			{
				actions.Add(name.Replace("_", "") + "Actions");
			}
			foreach (string action in actions)
			{
				Type type = FindType(action);
				if (type != null)
				{
					go.AddComponent(type);
				}
				else if (Stat.isDebug) Debug.LogError("Window [" + name + "]: no actions class [" + action + "]");
			}
			// Its sounds are loaded before the window is shown.
			foreach (string sound in BaseControl.CfgList(config, "Sounds"))
			{
				yield return StartCoroutine(SoundMgr.GetInstance().WaitLoad(name + "/" + sound));
			}
			if (Stat.isDebug) Debug.Log("Window [" + name + "] prepared");
		}
		_loading.Remove(name);
	}

	/// <summary>
	/// Reg OBJECTS [name], made empty when missing.
	/// </summary>
	internal static Hashtable Config(string name)
	{
		Hashtable objects = Reg.GetSection("OBJECTS");
		if (objects == null)
		{
			Reg.SetSection("OBJECTS", new Hashtable());
			objects = Reg.GetSection("OBJECTS");
		}
		Hashtable config = objects[name] as Hashtable;
		if (config == null)
		{
			config = new Hashtable();
			objects[name] = config;
		}
		return config;
	}
}
