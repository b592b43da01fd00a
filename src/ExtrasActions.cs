/*
 * Runs an extras window with three image galleries (concept art, wallpapers and screensaver
 * previews) and a music picker, and reacts to named messages sent to its game object. Prev and
 * Next messages step a 1-based index that wraps around. SetX coroutines then update the counter
 * text and wait until LoadX has read the matching jpg from the Load/Extras folder into a texture.
 * LoadNeighborsX afterwards preloads the two adjacent images and destroys the other cached
 * textures of that gallery. Save messages copy the current file to the documents folder, set the
 * desktop wallpaper or open a screensaver executable, while CheckExtrasFlags and ChipMouseUp read
 * unlock flags through Reg and pick the windows that buttons open.
 */
using UnityEngine;
using ObteRia;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Expects a BaseWindowControl on the same game object; Awake fetches it with GetComponent, and
/// every control lookup, the config read and the jump registration go through it.
/// </summary>
public class ExtrasActions: MonoBehaviour
{
	private WindowMgr _windowMgr;
    private BaseWindowControl _windowControl;
	// text ce status view
	private BaseMasterInterfaceControl _textCE;
	// play ce text view
	private BaseMasterInterfaceControl _playCE;

	// concept art view
	private BaseMasterInterfaceControl _planeConceptArt;
	private BaseMasterInterfaceControl _textConceptArt;
	/// <summary>
	/// 1-based index of the shown concept art, kept in 1..10 by the wrap in Next and Prev; it is
	/// also the zero-padded file number, so 3 maps to a name ending in _03.jpg.
	/// </summary>
	[SerializeField]
	private int curConceptArt = 1;
	private const string nameConceptArt = "Mystery Heritage - Sign of the Spirit - ConceptArt_";
	private string dirConceptArt = "ConceptArt";
	/// <summary>
	/// Cache of loaded textures keyed by index, paired with loadConceptArt: a missing key means
	/// never requested, false means a load was started but gave no texture yet, and true means this
	/// dictionary holds the texture. LoadNeighborsConceptArt removes entries from both dictionaries
	/// together.
	/// </summary>
	private Dictionary<int, Texture2D> texConceptArt = new Dictionary<int, Texture2D>();
	private Dictionary<int, bool> loadConceptArt = new Dictionary<int, bool>();

	// Wallpapers view
	private BaseMasterInterfaceControl _planeWallpapers;
	private BaseMasterInterfaceControl _textWallpapers;
	[SerializeField]
	private int curWallpapers = 1;
	/// <summary>
	/// The three size sets share one index: previews always load from the 800x600 set, and
	/// SaveWallpapers exports the 1280x800 or 1280x960 bmp, chosen by desktop aspect ratio.
	/// </summary>
	private const string nameWallpapers1 = "Wallpaper_800x600_";
	private const string nameWallpapers2 = "Wallpaper_1280x800_";
	private const string nameWallpapers3 = "Wallpaper_1280x960_";
	private string dirWallpapers = "Wallpapers";
	private Dictionary<int, Texture2D> texWallpapers = new Dictionary<int, Texture2D>();
	private Dictionary<int, bool> loadWallpapers = new Dictionary<int, bool>();

	// Screensavers view
	private BaseMasterInterfaceControl _planeScreensavers;
	private BaseMasterInterfaceControl _textScreensavers;
	[SerializeField]
	private int curScreensavers = 1;
	/// <summary>
	/// Preview images are ss_preview_NN.jpg; the executables that SaveScreensavers opens are named
	/// from prefixScreensavers and fileScreensavers instead.
	/// </summary>
	private const string nameScreensavers = "ss_preview_";
	private string dirScreensavers = "Screensavers";
	private Dictionary<int, Texture2D> texScreensavers = new Dictionary<int, Texture2D>();
	private Dictionary<int, bool> loadScreensavers = new Dictionary<int, bool>();
	private string prefixScreensavers = "Mystery Heritage - ";
	/// <summary>
	/// Indexed by curScreensavers - 1, so its three entries line up with the 1..3 range of the
	/// screensaver gallery.
	/// </summary>
	private string[] fileScreensavers = new string[] {"Gate", "Cave", "Orangery"};

	// Music view
	private BaseMasterInterfaceControl _musicMord;
	/// <summary>
	/// 1-based index into nameMusic, set from the number after MBord in a button name; SaveMusic
	/// reads nameMusic[curMusic - 1], so 1 to 5 are the usable values.
	/// </summary>
	[SerializeField]
	private int curMusic = 1;
	private string[] nameMusic = new string[] {"The Wings of the Mind",
		"Rustle of Darkness",
		"Chasing the Ghost",
		"The Legacy of Centuries",
		"Mystery of the Investigation"
	};
	private string dirMusic = "Music";
	private string prefixMusic = "Mystery Heritage - Sign of the Spirit - ";

	private const string prefix = "file:///";
	private const string relative = "/Load/Extras/";
	/// <summary>
	/// Folder that the save coroutines copy into; Awake fills it from the MyDocuments special
	/// folder.
	/// </summary>
	private string myDocs;
	
	/// <summary>
	/// Флаги доступности для SE
	/// </summary>
	public bool openExtrasSE = false;
	/// <summary>
	/// Флаги доступности для CE
	/// </summary>
	public bool openExtrasCE = false;
	/// <summary>
	/// finished game check
	/// </summary>
	public int finishSE = 0;
	/// <summary>
	/// finished game check
	/// </summary>
	public int finishCE = 0;

	/// <summary>
	/// Locks all extras
	/// </summary>
	public bool limit = false;
	
	#region LifeCycle
	
	/// <summary>
	/// Each handler is registered on this game object under its message name, and OnDisable removes
	/// the same six pairs, so a disabled window stops reacting to these messages.
	/// </summary>
	private void OnEnable()
	{
        Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
        Msg.AddListener(gameObject, "Next", Next);
        Msg.AddListener(gameObject, "Prev", Prev);
        Msg.AddListener(gameObject, "Save", Save);
        Msg.AddListener(gameObject, "CheckExtrasFlags", CheckExtrasFlags);
	}

	private void OnDisable()
	{
        Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
        Msg.RemoveListener(gameObject, "Next", Next);
        Msg.RemoveListener(gameObject, "Prev", Prev);
        Msg.RemoveListener(gameObject, "Save", Save);
        Msg.RemoveListener(gameObject, "CheckExtrasFlags", CheckExtrasFlags);
	}
	
	/// <summary>
	/// Static, so one value is shared by every instance; Awake sets it back to false.
	/// </summary>
	public static bool loadedSEFlags = false;
	
	/// <summary>
	/// Awake instance and find interface controls.
	/// </summary>
	public void Awake()
	{
		// Controls are looked up by name and cast with as, so a missing or mistyped control yields
		// null and the renderer access on the next lines throws during Awake.
		_windowMgr = WindowMgr.GetInstance();
        _windowControl = gameObject.GetComponent<BaseWindowControl>();
		
		myDocs = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

		_planeConceptArt = _windowControl.GetInterfaceControl("ConceptArtPlane") as BaseMasterInterfaceControl;
		// Each image plane gets the SimpleTransparent material; the SetX coroutines later put the
		// selected image into its mainTexture.
		_planeConceptArt.renderer.material = Resources.Load("Materials/SimpleTransparent") as Material;

		_textConceptArt = _windowControl.GetInterfaceControl("ConceptArtSetText") as BaseMasterInterfaceControl;

		_planeWallpapers = _windowControl.GetInterfaceControl("WallpapersPlane") as BaseMasterInterfaceControl;
		_planeWallpapers.renderer.material = Resources.Load("Materials/SimpleTransparent") as Material;

		_textWallpapers = _windowControl.GetInterfaceControl("WallpapersSetText") as BaseMasterInterfaceControl;

		_planeScreensavers = _windowControl.GetInterfaceControl("ScreensaversPlane") as BaseMasterInterfaceControl;
		_planeScreensavers.renderer.material = Resources.Load("Materials/SimpleTransparent") as Material;

		_textScreensavers = _windowControl.GetInterfaceControl("ScreensaversSetText") as BaseMasterInterfaceControl;
		
		_textCE = _windowControl.GetInterfaceControl("CEText") as BaseMasterInterfaceControl;
		_playCE = _windowControl.GetInterfaceControl("Play") as BaseMasterInterfaceControl;
		
		// Очистка состояния
		loadedSEFlags = false;
	}
	
	#endregion
	
	#region Messaging
	
	/// <summary>
	/// Restores the four indices from the Saved table of the window config. Each key is optional,
	/// and a missing one keeps the current value (1 by default). Values are unboxed with (int), so
	/// they must be stored as boxed ints.
	/// </summary>
	private void SetFromConfig(object paramHash)
	{
		if (_windowControl.iConfig.Contains("Saved"))
		{
			Hashtable savedConfig = _windowControl.iConfig["Saved"] as Hashtable;
			if (savedConfig.Contains("ConceptArt"))
			{
				curConceptArt = (int)savedConfig["ConceptArt"];
			}
			if (savedConfig.Contains("Wallpapers"))
			{
				curWallpapers = (int)savedConfig["Wallpapers"];
			}
			if (savedConfig.Contains("Screensavers"))
			{
				curScreensavers = (int)savedConfig["Screensavers"];
			}
			if (savedConfig.Contains("Music"))
			{
				curMusic = (int)savedConfig["Music"];
			}
		}
	}
	
	/// <summary>
	/// Refreshes the unlock flags. It forces Plr out of CE mode, reads finishSE and openExtrasSE,
	/// switches Plr into CE mode, and reads the same PLAYER keys again into openExtrasCE and
	/// finishCE. Plr is left in CE mode; the Close button in ChipMouseUp switches it back.
	/// </summary>
	private void CheckExtrasFlags(System.Object paramHash)
	{
		if (Plr.inCE)
		{
			Plr.SetCE(false);
		}
		
		// open SE
		finishSE = Reg.Get<int>("PLAYER", "Finish");
		openExtrasSE = false;
		// OpenExtras is read only when the key exists, so a missing key leaves the flag false;
		// Finish is read without such a check.
		if (Reg.Cont("PLAYER", "OpenExtras"))
		{
			openExtrasSE = Reg.Get<bool>("PLAYER", "OpenExtras");
		}

		// open CE
		if (Stat.isDebug) Debug.LogWarning("Plr.inCE = " + Plr.inCE);
		// From here on, the PLAYER keys are read with Plr in CE mode.
		Plr.SetCE(true);
		if (Stat.isDebug) Debug.LogWarning("Plr.inCE = " + Plr.inCE);
		openExtrasCE = false;
		if (Reg.Cont("PLAYER", "OpenExtras"))
		{
			openExtrasCE = Reg.Get<bool>("PLAYER", "OpenExtras");
		}
		finishCE = Reg.Get<int>("PLAYER", "Finish");

		if (Stat.isDebug) Debug.Log("Show Extras. OpenExtrasSE: " + openExtrasSE +
			", OpenExtrasCE: " + openExtrasCE +
			", FinishSE: " + finishSE +
			", FinishCE: " + finishCE);

		// limit is reread on every call, so a change in SETTINGS shows up the next time the flags
		// are checked.
		limit = Reg.Get<bool>("SETTINGS", "Limit");
		
		// кнопка play для CE
		PreparePlayTransition();
		// PreparePlayTransition has already prepared the gameplay entry window. The CE text state
		// is chosen from openExtrasSE only while the Play control is enabled.
		if (_playCE.interfaceEnabled)
		{
			// Заблокировать кнопку, если SE не пройдено
			if (openExtrasSE)
			{
				_textCE.ChangeEnabled(false, false, false, true, false);
			}
			else
			{
				_textCE.ChangeEnabled(true, true, false, true, false);
			}
		}
	}
	
	/// <summary>
	/// Expects a Hashtable whose Pairs table holds the section name; if any level is missing, it
	/// logs a warning in debug builds and returns. Gallery names start their Prev coroutine by
	/// name.
	/// </summary>
	private void Prev(System.Object paramHash)
	{
		Hashtable param = paramHash as Hashtable;
		if (param == null)
		{
			if (Stat.isDebug) Debug.LogWarning("paramHash in Prev in window Extras is null!");
			return;
		}
		
		Hashtable pairs = param["Pairs"] as Hashtable;
		if (pairs == null)
		{
			if (Stat.isDebug) Debug.LogWarning("paramHash[Pairs] in Prev in window Extras is null!");
			return;
		}
		
		string name = pairs["name"] as string;
		if (String.IsNullOrEmpty(name))
		{
			if (Stat.isDebug) Debug.LogWarning("paramHash[Pairs][name] in Prev in window Extras is null!");
			return;
		}

		switch (name)
		{
		case "ConceptArt":
			StartCoroutine("PrevConceptArt");
			break;
		case "Wallpapers":
			StartCoroutine("PrevWallpapers");
			break;
		case "Screensavers":
			StartCoroutine("PrevScreensavers");
			break;
		case "Music":
			break;
		}
	}
	
	/// <summary>
	/// Same checks as Prev; each gallery name starts the coroutine that moves its index forward and
	/// shows the new image.
	/// </summary>
	private void Next(System.Object paramHash)
	{
		Hashtable param = paramHash as Hashtable;
		if (param == null)
		{
			if (Stat.isDebug) Debug.LogWarning("paramHash in Next in window Extras is null!");
			return;
		}
		
		Hashtable pairs = param["Pairs"] as Hashtable;
		if (pairs == null)
		{
			if (Stat.isDebug) Debug.LogWarning("paramHash[Pairs] in Next in window Extras is null!");
			return;
		}
		
		string name = pairs["name"] as string;
		if (String.IsNullOrEmpty(name))
		{
			if (Stat.isDebug) Debug.LogWarning("paramHash[Pairs][name] in Next in window Extras is null!");
			return;
		}

		switch (name)
		{
		case "ConceptArt":
			StartCoroutine("NextConceptArt");
			break;
		case "Wallpapers":
			StartCoroutine("NextWallpapers");
			break;
		case "Screensavers":
			StartCoroutine("NextScreensavers");
			break;
		case "Music":
			break;
		}
	}
	
	/// <summary>
	/// Same checks as Prev; each name, Music included, starts the coroutine that exports the
	/// current item of that section.
	/// </summary>
	private void Save(System.Object paramHash)
	{
		Hashtable param = paramHash as Hashtable;
		if (param == null)
		{
			if (Stat.isDebug) Debug.LogWarning("paramHash in Save in window Extras is null!");
			return;
		}
		
		Hashtable pairs = param["Pairs"] as Hashtable;
		if (pairs == null)
		{
			if (Stat.isDebug) Debug.LogWarning("paramHash[Pairs] in Save in window Extras is null!");
			return;
		}
		
		string name = pairs["name"] as string;
		if (String.IsNullOrEmpty(name))
		{
			if (Stat.isDebug) Debug.LogWarning("paramHash[Pairs][name] in Save in window Extras is null!");
			return;
		}

		switch (name)
		{
		case "ConceptArt":
			StartCoroutine("SaveConceptArt");
			break;
		case "Wallpapers":
			StartCoroutine("SaveWallpapers");
			break;
		case "Screensavers":
			StartCoroutine("SaveScreensavers");
			break;
		case "Music":
			StartCoroutine("SaveMusic");
			break;
		}
	}
	
	/// <summary>
	/// Handles clicks on the window's controls, keyed by the sender's iName.
	/// </summary>
	private void ChipMouseUp(System.Object paramHash)
	{
	#region CheckInput
		
		Hashtable param = paramHash as Hashtable;
		if (param == null)
		{
			return;
		}
		
		// Sender is cast directly, so a value of another type throws; only null returns quietly.
		BaseControl sender = (BaseControl)param["Sender"];
		if (sender == null) return;
		
	#endregion

		// Music buttons are named MBord followed by a number, so MBord3 sets curMusic to 3; a
		// suffix that is not a number makes Convert.ToInt32 throw.
		if (sender.iName.StartsWith("MBord"))
		{
			string str = sender.iName.Replace("MBord", string.Empty);
			curMusic = Convert.ToInt32(str);
		}
		else
		{
			switch (sender.iName)
			{
			// Close takes Plr out of the CE mode that CheckExtrasFlags switched on.
			case "Close":
				Plr.SetCE(false);
				break;
			// Opening a gallery tab redraws its current image with false, so the counter text is
			// set without the fade-in.
			case "ConceptArt":
				StartCoroutine("SetConceptArt", false);
				break;
			case "Screensavers":
				StartCoroutine("SetScreensavers", false);
				break;
			case "Wallpapers":
				StartCoroutine("SetWallpapers", false);
				break;
			// Gameplay applies the same CE text rule as CheckExtrasFlags, using openExtrasSE from
			// the last time the flags were checked.
			case "Gameplay":
				if (openExtrasSE)
				{
					_textCE.ChangeEnabled(false, false, false, true, false);
				}
				else
				{
					_textCE.ChangeEnabled(true, true, false, true, false);
				}
				break;
			// Every other name, including Play and the four Set buttons, goes through the flag
			// checks.
			default:
				CheckButtonByFlags(sender.iName);
				break;
			}
		}
	}
	
	/// <summary>
	/// Picks a window from the flags that CheckExtrasFlags set. If limit is set or SE extras are
	/// closed, every name shows LockedCE. With SE open, Play opens the gameplay entry window. If CE
	/// extras are also open, the four Set names open their confirm windows and other names open
	/// nothing; if CE is closed, any name other than Play shows LockedCESave.
	/// </summary>
	private void CheckButtonByFlags(string senderName)
	{
		if (Stat.isDebug) Debug.LogWarning("CheckButtonByFlags. Sender = " + senderName);

		if (! limit)
		{
			if (openExtrasSE)
			{
				if (senderName == "Play")
				{
					string windowName = GetGameplayEnter();
					_windowMgr.Show(windowName);
				}
				else if (openExtrasCE)
				{
					if (senderName == "ConceptArtSet")
					{
						_windowMgr.Show("ConfirmConceptArt");
					}
					if (senderName == "MusicSet")
					{
						_windowMgr.Show("ConfirmMusic");
					}
					
					if (senderName == "ScreensaversSet")
					{
						_windowMgr.Show("ConfirmScreensavers");
					}
					
					if (senderName == "WallpapersSet")
					{
						_windowMgr.Show("ConfirmWallpapers");
					}
				}
				else
				{
					_windowMgr.Show("LockedCESave");
				}
			}
			else
			{
				_windowMgr.Show("LockedCE");
			}
		}
		else
		{
			_windowMgr.Show("LockedCE");
		}
	}
	
	/// <summary>
	/// Picks the window that starts play: FirstRun gives Difficulty; otherwise Finish equal to 1
	/// gives ConfirmReplayCE; otherwise the stored LastWindow is used. The PLAYER keys are read on
	/// every call, not cached.
	/// </summary>
	private static string GetGameplayEnter ()
	{
		string windowName;
		bool isFirstRun = Reg.Get<bool>("PLAYER", "FirstRun");
		int finish = Reg.Get<int>("PLAYER", "Finish");
		if (Stat.isDebug) Debug.Log("CE Fin: " + finish + " FR:" + isFirstRun);
		if (isFirstRun) 
		{
			windowName = "Difficulty";
		} 
		else if (finish == 1)
		{
			windowName = "ConfirmReplayCE";
		}
		else
		{
			windowName = Reg.Get<string>("PLAYER", "LastWindow");
		}
		
		return windowName;
	}
	
	/// <summary>
	/// Registers the entry window as a jump target of this window and asks WindowMgr to prepare it;
	/// after the first run, Console is registered and prepared with it.
	/// </summary>
	private void PreparePlayTransition()
	{
		string windowName = GetGameplayEnter ();
		
		bool isFirstRun = Reg.Get<bool>("PLAYER", "FirstRun");
		
		if (isFirstRun) 
		{
			_windowControl.AddJumpPrepare(windowName);
			WindowMgr.GetInstance().Prepare(windowName);
		}
		else
		{
			_windowControl.AddJumpPrepare(windowName);
			_windowControl.AddJumpPrepare("Console");
			WindowMgr.GetInstance().Prepare(windowName);
			WindowMgr.GetInstance().Prepare("Console");
		}
	}
	
	#endregion
	
	#region ConceptArt
	
	/// <summary>
	/// Steps back with wrap, so from 1 it goes to 10. It waits until SetConceptArt has shown the
	/// new image, then starts neighbour preloading without waiting for it.
	/// </summary>
	private IEnumerator PrevConceptArt()
	{
		curConceptArt--;
		if (curConceptArt < 1) 
		{
			curConceptArt = 10;
		}
		yield return StartCoroutine("SetConceptArt", true);
		StartCoroutine("LoadNeighborsConceptArt");
	}
	
	/// <summary>
	/// Steps forward with wrap, so from 10 it goes to 1; the rest works as in PrevConceptArt.
	/// </summary>
	private IEnumerator NextConceptArt()
	{
		curConceptArt++;
		if (curConceptArt > 10)
		{
			curConceptArt = 1;
		}
		yield return StartCoroutine("SetConceptArt", true);
		StartCoroutine("LoadNeighborsConceptArt");
	}
	
	/// <summary>
	/// Shows a counter such as 3/10 and fades it in when updText is true. A coroutine runs up to
	/// its first yield at once, and LoadConceptArt adds the false flag before its first yield, so
	/// the loop below finds the key. The loop then polls once per frame until the flag is true and
	/// the texture is cached.
	/// </summary>
	private IEnumerator SetConceptArt(bool updText)
	{
		string _txt = curConceptArt + "/10";
		_textConceptArt.gameObject.SpriteTextSet(_txt);
		_textConceptArt.gameObject.SpriteTextRebuildSize();
		if (updText)
		{
			_textConceptArt.gameObject.FadeShow(true, 1.0f, 0.3f, false, true);
		}
		if (! loadConceptArt.ContainsKey(curConceptArt))
		{
			StartCoroutine("LoadConceptArt", curConceptArt);
		}
		while (! loadConceptArt[curConceptArt])
		{
			yield return null;
		}
		_planeConceptArt.gameObject.renderer.material.mainTexture = texConceptArt[curConceptArt];
	}
	
	/// <summary>
	/// Loads the next image and then the previous one, one after the other. It then drops the flag
	/// and texture of every other index, so at most three concept art textures stay cached.
	/// Example: cur 10 gives next 1 and prev 9, so 2 to 8 are freed and load again on a later
	/// visit.
	/// </summary>
	private IEnumerator LoadNeighborsConceptArt()
	{
		int nextConceptArt = curConceptArt + 1;
		if (nextConceptArt > 10) 
		{
			nextConceptArt = 1;
		}
		
		if (! loadConceptArt.ContainsKey(nextConceptArt))
		{
			yield return StartCoroutine("LoadConceptArt", nextConceptArt);
		}
		
		int prevConceptArt = curConceptArt - 1;
		if (prevConceptArt < 1)
		{
			prevConceptArt = 10;
		}
		
		if (! loadConceptArt.ContainsKey(prevConceptArt))
		{
			yield return StartCoroutine("LoadConceptArt", prevConceptArt);
		}
		
		for (int i = 1; i < 11; i++)
		{
			if (i != curConceptArt && i != nextConceptArt && i != prevConceptArt)
			{
				if (loadConceptArt.ContainsKey(i))
				{
					loadConceptArt.Remove(i);
				}
				if (texConceptArt.ContainsKey(i))
				{
					Destroy(texConceptArt[i]);
					texConceptArt.Remove(i);
				}
			}
		}
	}
	
	/// <summary>
	/// Marks num as requested before any yield, so repeated calls for the same num do nothing. The
	/// number is zero-padded, so 7 becomes 07.jpg. The flag turns true only after the downloaded
	/// image has been put into a new texture.
	/// </summary>
	private IEnumerator LoadConceptArt(int num)
	{
		if (! loadConceptArt.ContainsKey(num))
		{
			loadConceptArt.Add(num, false);
		
			string ext = num.ToString("D2") + ".jpg";
			string realPath = PathUtils.GetAppPath() + relative + dirConceptArt + "/" + nameConceptArt + ext;
			string wwwPath = prefix + realPath;

			if (File.Exists(realPath))
			{
				LoadParams lp = LoadParams.Create(wwwPath);
				
				yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
				
				if (lp.err == null)
				{
					Texture2D tex = new Texture2D(800, 600, TextureFormat.DXT1, false);
					lp.www.LoadImageIntoTexture(tex);
					texConceptArt.Add(num, tex);
					loadConceptArt[num] = true;
				}
				else
				{
					if (Stat.isDebug) Debug.Log("Error: " + lp.err + " loading from path: " + wwwPath);
				}
			}
		}
	}
	
	/// <summary>
	/// Copies the current jpg, under the same name, into the documents folder, overwriting an
	/// earlier copy. It waits one frame first and does nothing if the source file is absent.
	/// </summary>
	private IEnumerator SaveConceptArt()
	{
		string ext = curConceptArt.ToString("D2") + ".jpg";
		
		string src = PathUtils.GetAppPath() + relative + dirConceptArt + "/" + nameConceptArt + ext;
		string dst = myDocs + "/" + nameConceptArt + ext;
		
		yield return null;
		
		if (File.Exists(src))
		{
			File.Copy(src, dst, true);
		}
	}
	
	#endregion
	
	#region Wallpapers
	
	/// <summary>
	/// Steps back with wrap over six wallpapers, so from 1 it goes to 6, then shows the image and
	/// preloads its neighbours.
	/// </summary>
	private IEnumerator PrevWallpapers()
	{
		curWallpapers--;
		if (curWallpapers < 1) 
		{
			curWallpapers = 6;
		}
		yield return StartCoroutine("SetWallpapers", true);
		StartCoroutine("LoadNeighborsWallpapers");
	}
	
	private IEnumerator NextWallpapers()
	{
		curWallpapers++;
		if (curWallpapers > 6)
		{
			curWallpapers = 1;
		}
		yield return StartCoroutine("SetWallpapers", true);
		StartCoroutine("LoadNeighborsWallpapers");
	}
	
	/// <summary>
	/// Works like SetConceptArt with a range of 6: the counter reads n/6, and the loop waits for
	/// the flag that LoadWallpapers sets.
	/// </summary>
	private IEnumerator SetWallpapers(bool updText)
	{
		string _txt = curWallpapers + "/6";
		_textWallpapers.gameObject.SpriteTextSet(_txt);
		_textWallpapers.gameObject.SpriteTextRebuildSize();
		if (updText)
		{
			_textWallpapers.gameObject.FadeShow(true, 1.0f, 0.3f, false, true);
		}
		if (! loadWallpapers.ContainsKey(curWallpapers))
		{
			StartCoroutine("LoadWallpapers", curWallpapers);
		}
		while (! loadWallpapers[curWallpapers])
		{
			yield return null;
		}
		_planeWallpapers.gameObject.renderer.material.mainTexture = texWallpapers[curWallpapers];
	}
	
	/// <summary>
	/// Example: cur 1 gives next 2 and prev 6, so the textures of 3, 4 and 5 are destroyed.
	/// </summary>
	private IEnumerator LoadNeighborsWallpapers()
	{
		int nextWallpapers = curWallpapers + 1;
		if (nextWallpapers > 6) 
		{
			nextWallpapers = 1;
		}
		
		if (! loadWallpapers.ContainsKey(nextWallpapers))
		{
			yield return StartCoroutine("LoadWallpapers", nextWallpapers);
		}
		
		int prevWallpapers = curWallpapers - 1;
		if (prevWallpapers < 1)
		{
			prevWallpapers = 6;
		}
		
		if (! loadWallpapers.ContainsKey(prevWallpapers))
		{
			yield return StartCoroutine("LoadWallpapers", prevWallpapers);
		}
		
		for (int i = 1; i < 7; i++)
		{
			if (i != curWallpapers && i != nextWallpapers && i != prevWallpapers)
			{
				if (loadWallpapers.ContainsKey(i))
				{
					loadWallpapers.Remove(i);
				}
				if (texWallpapers.ContainsKey(i))
				{
					Destroy(texWallpapers[i]);
					texWallpapers.Remove(i);
				}
			}
		}
	}
	
	/// <summary>
	/// Previews always come from the 800x600 jpg set, whatever size SaveWallpapers later exports.
	/// </summary>
	private IEnumerator LoadWallpapers(int num)
	{
		if (! loadWallpapers.ContainsKey(num))
		{
			loadWallpapers.Add(num, false);
			
			string ext = num.ToString("D2") + ".jpg";
			string realPath = PathUtils.GetAppPath() + relative + dirWallpapers + "/" + nameWallpapers1 + ext;
			string wwwPath = prefix + realPath;

			if (File.Exists(realPath))
			{
				LoadParams lp = LoadParams.Create(wwwPath);
				
				yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
				
				if (lp.err == null)
				{
					Texture2D tex = new Texture2D(800, 600, TextureFormat.DXT1, false);
					lp.www.LoadImageIntoTexture(tex);
					texWallpapers.Add(num, tex);
					loadWallpapers[num] = true;
				}
				else
				{
					if (Stat.isDebug) Debug.Log("Error: " + lp.err + " loading from path: " + wwwPath);
				}
			}
		}
	}
	
	/// <summary>
	/// Exports the bmp of the current index and makes it the desktop wallpaper. The desktop aspect
	/// ratio picks the size: 1280x800 gives 1.6, equal to 16/10, and selects the 1280x800 file;
	/// 1280x1024 gives 1.25 and keeps the 1280x960 default.
	/// </summary>
	private IEnumerator SaveWallpapers()
	{
		string ext = curWallpapers.ToString("D2") + ".bmp";
		
		string res = nameWallpapers3;
		Vector2 desk = Scr.GetDesktopSize();
		float k = desk.x / desk.y;
		if (k == 16f / 10f || k == 16f / 9f)
		{
			res = nameWallpapers2;
		}
		
		string src = PathUtils.GetAppPath() + relative + dirWallpapers + "/" + res + ext;
		string dst = myDocs + "/" + res + ext;
		// Slashes become backslashes before the path goes to WinAPI.SetWallpaper; for index 4 at
		// 16:10, the file is Wallpaper_1280x800_04.bmp.
		dst = dst.Replace("/"[0], "\\"[0]);
		if (Stat.isDebug) Debug.Log("dst: " + dst);
		
		yield return null;
		
		if (File.Exists(src))
		{
			File.Copy(src, dst, true);
			yield return null;
			// The wallpaper is set only if the copied file exists one frame after the copy.
			if (File.Exists(dst))
			{
				WinAPI.SetWallpaper(dst, WinAPI.Style.Stretched);
			}
		}
	}
	
	#endregion
	
	#region Screensavers
	
	/// <summary>
	/// Steps back with wrap over three screensavers, so from 1 it goes to 3.
	/// </summary>
	private IEnumerator PrevScreensavers()
	{
		curScreensavers--;
		if (curScreensavers < 1) 
		{
			curScreensavers = 3;
		}
		yield return StartCoroutine("SetScreensavers", true);
		StartCoroutine("LoadNeighborsScreensavers");
	}
	
	private IEnumerator NextScreensavers()
	{
		curScreensavers++;
		if (curScreensavers > 3)
		{
			curScreensavers = 1;
		}
		yield return StartCoroutine("SetScreensavers", true);
		StartCoroutine("LoadNeighborsScreensavers");
	}
	
	/// <summary>
	/// Works like SetConceptArt with a range of 3, showing n/3 and waiting for LoadScreensavers.
	/// </summary>
	private IEnumerator SetScreensavers(bool updText)
	{
		string _txt = curScreensavers + "/3";
		_textScreensavers.gameObject.SpriteTextSet(_txt);
		_textScreensavers.gameObject.SpriteTextRebuildSize();
		if (updText)
		{
			_textScreensavers.gameObject.FadeShow(true, 1.0f, 0.3f, false, true);
		}
		if (! loadScreensavers.ContainsKey(curScreensavers))
		{
			StartCoroutine("LoadScreensavers", curScreensavers);
		}
		while (! loadScreensavers[curScreensavers])
		{
			yield return null;
		}
		_planeScreensavers.gameObject.renderer.material.mainTexture = texScreensavers[curScreensavers];
	}
	
	/// <summary>
	/// With only three screensavers, current, next and previous cover every index, so the clean-up
	/// loop never frees anything here.
	/// </summary>
	private IEnumerator LoadNeighborsScreensavers()
	{
		int nextScreensavers = curScreensavers + 1;
		if (nextScreensavers > 3) 
		{
			nextScreensavers = 1;
		}
		
		if (! loadScreensavers.ContainsKey(nextScreensavers))
		{
			yield return StartCoroutine("LoadScreensavers", nextScreensavers);
		}
		
		int prevScreensavers = curScreensavers - 1;
		if (prevScreensavers < 1)
		{
			prevScreensavers = 3;
		}
		
		if (! loadScreensavers.ContainsKey(prevScreensavers))
		{
			yield return StartCoroutine("LoadScreensavers", prevScreensavers);
		}
		
		for (int i = 1; i < 4; i++)
		{
			if (i != curScreensavers && i != nextScreensavers && i != prevScreensavers)
			{
				if (loadScreensavers.ContainsKey(i))
				{
					loadScreensavers.Remove(i);
				}
				if (texScreensavers.ContainsKey(i))
				{
					Destroy(texScreensavers[i]);
					texScreensavers.Remove(i);
				}
			}
		}
	}

	/// <summary>
	/// Loads ss_preview_NN.jpg into a new texture; these are preview images only, and the
	/// executables are separate files in the same folder.
	/// </summary>
	private IEnumerator LoadScreensavers(int num)
	{
		if (! loadScreensavers.ContainsKey(num))
		{
			loadScreensavers.Add(num, false);
			
			string ext = num.ToString("D2") + ".jpg";
			string realPath = PathUtils.GetAppPath() + relative + dirScreensavers + "/" + nameScreensavers + ext;
			string wwwPath = prefix + realPath;

			if (File.Exists(realPath))
			{
				LoadParams lp = LoadParams.Create(wwwPath);
				
				yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
				
				if (lp.err == null)
				{
					Texture2D tex = new Texture2D(800, 600, TextureFormat.DXT1, false);
					lp.www.LoadImageIntoTexture(tex);
					texScreensavers.Add(num, tex);
					loadScreensavers[num] = true;
				}
				else
				{
					if (Stat.isDebug) Debug.Log("Error: " + lp.err + " loading from path: " + wwwPath);
				}
			}
		}
	}
	
	/// <summary>
	/// Builds the executable name from prefixScreensavers and the entry at curScreensavers - 1, so
	/// index 2 uses Cave.exe. It then passes the path inside the app folder to Application.OpenURL,
	/// and nothing is copied.
	/// </summary>
	private IEnumerator SaveScreensavers()
	{
		string fileName = prefixScreensavers + fileScreensavers[curScreensavers - 1] + ".exe";
		
		string src = PathUtils.GetAppPath() + relative + dirScreensavers + "/" + fileName;
		
		yield return null;
		
		if (File.Exists(src))
		{
			Application.OpenURL(src);
		}
	}
	
	#endregion
	
	#region Music
	/// <summary>
	/// Copies the selected wma track to the documents folder, overwriting an earlier copy; curMusic
	/// 3 selects nameMusic[2], Chasing the Ghost. A curMusic outside 1 to 5 makes the array index
	/// throw.
	/// </summary>
	private IEnumerator SaveMusic()
	{
		string fileName = prefixMusic + nameMusic[curMusic - 1] + ".wma";
		
		string src = PathUtils.GetAppPath() + relative + dirMusic + "/" + fileName;
		string dst = myDocs + "/" + fileName;
		
		yield return null;
		
		if (File.Exists(src))
		{
			File.Copy(src, dst, true);
		}
	}
	#endregion
}
