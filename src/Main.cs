/*
 * Starts the game. Awake loads settings, texts, screen, cursor and survey data into the shared
 * registry, and Start fetches the managers, registers the first sounds and opens either the splash
 * or the main menu. It also turns cheat components on and off by message, passes application pause
 * on to the game as messages and paused audio, and holds a quit sequence that may open a survey
 * page.
 */
using ObteRia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Main : MonoBehaviour
{
	public bool showSplashInEditor = false;

	private BundleMgr _bndmgr;
	private WindowMgr _winmgr;
	private SoundMgr _sndmgr;
	private InputMgr _inpmgr;
	private InventoryMgr _invmgr;

	private string _surveyURL;
	private bool _doQuit;

	public bool pauseState = false;
	public bool focusState = true;

	void OnEnable()
	{
		Msg.AddListener("CheatsEnable", CheatsEnable);
		Msg.AddListener("CheatsDisable", CheatsDisable);
	}

	void OnDisable()
	{
		Msg.RemoveListener("CheatsEnable", CheatsEnable);
		Msg.RemoveListener("CheatsDisable", CheatsDisable);
	}

	void CheatsEnable()
	{
		gameObject.Plug<FPS>();
		gameObject.Plug<GameEditor>();
		gameObject.Plug<DetectLeaks>();
	}

	void CheatsDisable()
	{
		gameObject.UnplugAll<FPS>();
		gameObject.UnplugAll<GameEditor>();
		gameObject.UnplugAll<DetectLeaks>();
	}

	public void Awake()
	{
		// Outside the editor the game does not keep running in the background; the editor keeps
		// its own setting.
		if(!Application.isEditor)
		{
			Application.runInBackground = false;
		}

		Init();
	}

	public void Start()
	{
		// Start comes after Awake, so the registry that Init filled is ready for the manager
		// entries below.
		Plr.Init();

		_invmgr = InventoryMgr.GetInstance();
		Reg.Set<InventoryMgr>("MANAGERS", "InventoryMgr", _invmgr);

		_inpmgr = InputMgr.GetInstance();
		Reg.Set<InputMgr>("MANAGERS", "InputMgr", _inpmgr);

		_bndmgr = BundleMgr.GetInstance();
		Reg.Set<BundleMgr>("MANAGERS", "BundleMgr", _bndmgr);

		_winmgr = WindowMgr.GetInstance();
		Reg.Set<WindowMgr>("MANAGERS", "WindowMgr", _winmgr);

		_sndmgr = SoundMgr.GetInstance();
		Reg.Set<SoundMgr>("MANAGERS", "SoundMgr", _sndmgr);

		// LoadSoundsExternal yields only after its loop, so every sound is registered before
		// StartCoroutine returns.
		StartCoroutine(LoadSoundsExternal());

		Reg.Set<bool>("COMMON", "ShowSplashInEditor", showSplashInEditor);

		// Outside the editor the splash is always shown; in the editor it is shown only when
		// showSplashInEditor is set.
		if(!Application.isEditor || showSplashInEditor)
		{
			_winmgr.Show("Splash", false);
		}
		else
		{
			_winmgr.Show("MainMenu", false);
		}
	}

	IEnumerator DoQuit()
	{
		if(Stat.isDebug) Debug.Log("Do unhook window");

		WinAPI.UnsetWindowHook();

		if(Reg.isInitialized && Reg.Get<bool>("SETTINGS", "Survey"))
		{
			if(Stat.isDebug) Debug.Log("Do open URL");

			OpenSurveyURL();
		}

		yield return new WaitForEndOfFrame();

		if(Stat.isDebug) Debug.Log("Do quit");

		_doQuit = true;
		Application.Quit();
	}

	void Init()
	{
		bool isDouble = Sys.CheckDouble();

		if(Sys.actualProcess != null)
		{
			WinAPI.app_hWnd = WinAPI.GetWindowByProcessID(Sys.actualProcess.Id);
		}

		// When CheckDouble reports another copy, the window found for Sys.actualProcess is brought
		// forward and the application asks to quit.
		if(isDouble)
		{
			Application.runInBackground = true;
			WinAPI.SetForeground(WinAPI.app_hWnd);
			Application.Quit();
		}

		// Reg.Init must come before every Reg call, and SETTINGS must be loaded before Stat.Init
		// reads its Debug flag.
		Reg.Init();
		Reg.Set<Main>("COMMON", "Main", this);

		string file = PList.Url("Settings");
		Reg.Load("SETTINGS", file);

		Stat.Init(Reg.Get<bool>("SETTINGS", "Debug"));

		if (Stat.isDebug)
		{
			Debug.Log("Settings loaded from: " + file);
			Debug.Log("Stat initialized", gameObject);
			Debug.Log("Survey: " + Reg.Get<bool>("SETTINGS", "Survey"));
		}

		string strLn = Reg.Get<string>("SETTINGS", "Language");
		// The Language setting picks the text folder: a value such as en gives Texts/en/Texts.
		string strTxt = "Texts/" + strLn + "/Texts";
		file = PList.Url(strTxt);

		Reg.Load("TEXTS", file);

		WinAPI.CheckSoundCard();

		// The CONFIG entries below are read only after Plr.LoadConfig has run.
		Plr.LoadConfig();

		StartCoroutine(Scr.ChangeRes(Reg.Get<bool>("CONFIG", "FullScreen"), Reg.Get<bool>("SETTINGS", "ScreenAsDesk"), true));

		int cSize = Reg.Get<int>("SETTINGS", "CursorSize");
		Cur.Init(Reg.Get<bool>("CONFIG", "CustomCursor"), new Vector2(cSize, cSize));

		if (Reg.Get<bool>("SETTINGS", "Survey"))
		{
			LoadSurveyURL();
		}
	}

	static Hashtable GetFirstSoundList()
	{
		Hashtable soundList = new Hashtable
		{
			{ "ButtonCursorUp", 1f },
			{ "ButtonPressed", 1f },
			{ "WndClose", 1f },

			{ "Musics/MusicMenu", 1f },
			{ "Ambients/RainWind", 1f },

			{ "SoundTest", 1f },

			{ "No", 1f },
			{ "HiddenObjectFound", 1f },
			{ "HiddenObjectPenalty", 1f },
			{ "ItemFound", 1f },
			{ "ConsoleSlideUp", 1f },
			{ "ZoomClose", 1f },
			{ "ZoomOpen", 1f },
			{ "DiaryClose", 1f },
			{ "DiaryOpen", 1f },
			{ "HintFly", 1f },
			{ "Crow1", 1f },
			{ "Crow2", 1f },
			{ "ElectroSparks", 1f },
			{ "ElectroSparks1", 1f },
			{ "ElectroSparks2", 1f },
			{ "ElectroSparks3", 1f },
			{ "FireLoop", 1f },
			{ "WritingPen", 1f },

			{ "Footsteps", 1f }
		};

		return soundList;
	}

	IEnumerator LoadSoundsExternal()
	{
		Hashtable soundList = GetFirstSoundList();

		foreach(string soundName in soundList.Keys)
		{
			// The values must be boxed floats, because unboxing to float fails for any other
			// numeric type.
			float soundValue = (float)soundList[soundName];

			SoundMgr.RegExternalSoundElement(soundName, soundValue);
		}

		yield return null;
	}

	void LoadSurveyURL()
	{
		// In a build the file sits one folder above the data folder; in the editor it sits inside
		// it.
		string fileName = Application.isEditor ? "/Survey.txt" : "/../Survey.txt";
		fileName = Application.dataPath + fileName;

		if(System.IO.File.Exists(fileName))
		{
			System.IO.StreamReader sr = new System.IO.StreamReader(fileName);
			_surveyURL = sr.ReadLine();
			sr.Close();

			if(Stat.isDebug) Debug.Log("Survey URL: " + _surveyURL);
		}
	}

	void OpenSurveyURL()
	{
		if(!string.IsNullOrEmpty(_surveyURL) && !Application.isEditor)
		{
			Application.OpenURL(_surveyURL);
		}
	}

	public void OnApplicationPause(bool state)
	{
		pauseState = state;

		// Pausing takes effect only outside the editor; in the editor only pauseState changes.
		if(state)
		{
			PauseOn();
		}
		else
		{
			PauseOff();
		}
	}

	public void OnApplicationFocus(bool state)
	{
		focusState = state;
	}

	void PauseOn()
	{
		if(!Application.isEditor)
		{
			if(Stat.isDebug) Debug.Log("Pause ON (focus = " + focusState + ", pause = " + pauseState + ")");

			Msg.Call("PauseEnable");
			AudioListener.pause = true;
		}
	}

	void PauseOff()
	{
		if(!Application.isEditor)
		{
			AudioListener.pause = false;
			Msg.Call("PauseDisable");

			if(Stat.isDebug) Debug.Log("Pause OFF (focus = " + focusState + ", pause = " + pauseState + ")");
		}
	}
}
