/*
 * Plays the intro movie from the application's Load/Video folder, overlays timed subtitle lines
 * with voiced dialogue, offers a skip control and then opens the next location. Awake reads three
 * parallel lists from the window's saved config, registers one dialogue sound per subtitle for the
 * current language and starts loading the movie. On the ShowIntro message, ShowIntroCor waits for
 * that load, plays the movie and its audio, runs StoryCor for the subtitles, shows Skip after a
 * delay and waits for playback to finish. Both the natural end and the CloseIntro message lead to
 * CloseIntroCor, which clears the FirstRun flag, saves the player and switches windows.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using System.IO;

using ObteRia;

public class IntroActions : MonoBehaviour
{
	
	/// <summary>
	/// Prepended to the absolute path in LoadVideo to form the URL given to the loader, while
	/// File.Exists checks the bare path.
	/// </summary>
	const string prefix = "file:///";
	const string relative = "/Load/Video/";
	
	WindowMgr _windowMgr = null;
	BaseWindowControl _windowControl = null;
	
	MovieTexture _movieTexture = null;
	GameObject _mainPlane = null;
	GameObject _textSkip = null;
	
	/// <summary>
	/// _strNames[i], _tmBegin[i] and _tmSay[i] describe one line, so all three lists need at least
	/// _strNames.Count entries, and the times must be boxed floats because the (float) casts unbox
	/// them.
	/// </summary>
	ArrayList _strNames;
	ArrayList _tmBegin;
	ArrayList _tmSay;
	
	GameObject _textSpeak = null;
	SpriteTextMesh _stmSpeak = null;
	GameObject _speakPlane = null;
	
	LoadParams _loadParams;
	
	string local = string.Empty;
	
	public string nextLocName = "Loc_01";
	/// <summary>
	/// Becomes the name of the movie's audio clip and its SoundMgr key, so CloseIntroCor can
	/// unregister the same entry.
	/// </summary>
	string _musicClipName = "Intro";
	
	/// <summary>
	/// Seconds of playback before Skip appears outside the editor.
	/// </summary>
	public float timeSkip = 5f;
	
	#region Methods
	protected void OnEnable()
	{
		Msg.AddListener(gameObject, "ShowIntro", ShowIntro);
		Msg.AddListener(gameObject, "CloseIntro", CloseIntro);
		
		Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
	}
	
	protected void OnDisable()
	{
		Msg.RemoveListener(gameObject, "ShowIntro", ShowIntro);
		Msg.RemoveListener(gameObject, "CloseIntro", CloseIntro);
		
		Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
	}
	
	protected void Awake()
	{
		_windowMgr = WindowMgr.GetInstance();
		_windowControl = gameObject.GetComponent<BaseWindowControl>();
		
		_windowControl.AddJumpPrepare(nextLocName);
		_windowControl.AddJumpPrepare("Console");
		
		// Needs _windowControl set just above, and must run before the loop at the end of Awake,
		// which reads _strNames.
		SetFromConfig();
		
		_mainPlane = BaseControl.FindChildGO(this.gameObject, "1", true);
		// The movie plane stays black until the movie is ready to play.
		Sprt.SetColor(_mainPlane, Color.black);
		
		_speakPlane = BaseControl.FindChildGO(this.gameObject, "2", true);
		Sprt.SetColor(_speakPlane, Color.clear);
		_speakPlane.renderer.enabled = false;
		
		_textSkip = _windowControl.iTextObjects["1/textSkip"];
		
		_textSpeak = BaseControl.FindChildGO(this.gameObject, "2/textSpeak", true);
		Sprt.FadeShow(_textSpeak, false, 1f, 0f);
		_stmSpeak = _textSpeak.GetComponent<SpriteTextMesh>();
		
		// Loading begins here so it can progress before ShowIntroCor waits for it.
		LoadVideo("Intro.ogv");
		
		for(int i = 0; i < _strNames.Count; i++)
		{
			// Built the same way in StoryCor so PlayDialogue finds the registered sound, e.g.
			// language "en" and name "line1" give "Intro/en/line1".
			string path = "Intro/" + Reg.Get<string>("SETTINGS", "Language") + "/" + _strNames[i];
			SoundMgr.RegExternalSoundElement(path);
		}
	}
	#endregion
	#region Actions
	void ShowIntro(object paramHash)
	{
		// Started by name so CloseIntroCor can stop it with StopCoroutine("ShowIntroCor").
		StartCoroutine("ShowIntroCor");
	}
	
	IEnumerator ShowIntroCor()
	{
		float tmShow = 1f;
		
		yield return StartCoroutine(LoadMgr.GetInstance().WaitWWW(_loadParams));
		
		// A missing file or failed load leaves _movieTexture null, so the intro goes straight to
		// CloseIntroCor.
		if(_loadParams != null && _loadParams.www != null && _loadParams.err == null)
		{
			_movieTexture = _loadParams.www.movie;
		}

		if(_movieTexture != null)
		{
			while (!_movieTexture.isReadyToPlay)
	        {
	            yield return new WaitForSeconds(0.1f);
	        }
			
			Sprt.SetColor(_mainPlane, Color.white);
			// Fades the plane in over tmShow, one second.
			Sprt.FadeShow(_mainPlane, true, 1f, tmShow);
			_movieTexture.Play();
	
			_mainPlane.renderer.material.mainTexture = _movieTexture;
			_movieTexture.audioClip.name = _musicClipName;
	
			SoundMgr.RegSoundElement(_musicClipName, _movieTexture.audioClip);
			SoundMgr.PlaySound(this.gameObject, _musicClipName);
			
			// Started by name so CloseIntroCor can stop it.
			StartCoroutine("StoryCor");
			
			if(!Application.isEditor)
			{
				yield return new WaitForSeconds(timeSkip);
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			ShowSkip();
			
			// After the movie ends, control falls through to CloseIntroCor, the same path a skip
			// takes.
			while (_movieTexture.isPlaying)
	        {
	            yield return null;
	        }
		}
		else
		{
			if(Stat.isDebug)
				Debug.LogWarning("Movie is null!");
		}
		
		StartCoroutine(CloseIntroCor());
	}
	
	IEnumerator StoryCor()
	{
		float tmZero = Time.time;
		float tm = 1f;
		
		for(int i = 0; i < _strNames.Count; i++)
		{
			// Start times count from tmZero, e.g. _tmBegin[i] = 12 starts the line about 12 s
			// after StoryCor begins, checked every 0.1 s; a line still showing past the next start
			// time delays that one.
			while(Time.time < tmZero + (float)_tmBegin[i])
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			Sprt.Alpha(_speakPlane, 0f, 0.85f, tm);
			_speakPlane.renderer.enabled = true;
			
			_stmSpeak.Text = Reg.GetText("Intro", (string)_strNames[i]);
			
			Sprt.FadeShow(_textSpeak, true, 1f, tm);
			
			yield return new WaitForSeconds(0.01f);
			
			_textSpeak.renderer.enabled = true;
			
			string path = "Intro/" + Reg.Get<string>("SETTINGS", "Language") + "/" + _strNames[i];
			SoundMgr.PlayDialogue(path);
			
			// The line stays for _tmSay[i] seconds, counted from the start of its fade-in.
			yield return new WaitForSeconds((float)_tmSay[i]);
			
			Sprt.FadeShow(_textSpeak, false, 1f, tm);
			Sprt.Alpha(_speakPlane, 0.85f, 0f, tm);
			
			// Waits out the one-second fade plus 0.2 s before hiding the renderers, so each line
			// takes about _tmSay[i] + 1.21 s.
			yield return new WaitForSeconds(tm + 0.2f);
			
			_textSpeak.renderer.enabled = false;
			_speakPlane.renderer.enabled = false;
		}
	}
	
	void ShowSkip()
	{
		// The Skip text starts transparent when it is activated.
		SpriteTextMeshExtentions.SpriteTextVertexAlpha(_textSkip, 0f);
		_textSkip.active = true;
		VertexSwiming vs = _textSkip.Plug<VertexSwiming>();
		vs.stepTime = 0.2f;
		vs.swimRadius = 3f;
		
		// Enables the Skip element, which CloseIntroCor disables again.
		Msg.Call(this.gameObject, "EnableInterface", BaseActionsParser.ParseOneString("Skip"));
	}
	
	void CloseIntro(object paramHash)
	{
		StartCoroutine(CloseIntroCor());
	}
	
	IEnumerator CloseIntroCor()
	{
		Msg.Call(this.gameObject, "DisableInterface", BaseActionsParser.ParseOneString("Skip"));
		
		bool oldFlag = Reg.Get<bool>("PLAYER", "FirstRun");
		if(Stat.isDebug)
			Debug.Log("FirstRun false from CloseIntro. old = " + oldFlag);
		
		// FirstRun is cleared and saved whether the movie ended or was skipped.
		Reg.Set<bool>("PLAYER", "FirstRun", false);
		Plr.SaveActive();
		
		StopCoroutine("ShowIntroCor");
		StopCoroutine("StoryCor");
		
		SoundMgr.StopDialogue();
		
		_windowMgr.Show(nextLocName, false);
		
		// The movie keeps playing under the window transition and stops only after it.
		yield return new WaitForSeconds(WindowMgr.GetInstance().windowShowTime + 0.1f);
		
		if(_movieTexture != null)
			_movieTexture.Stop();
		
		// Registration happened only when a movie loaded, so unregistering is tied to the same
		// check.
		if(_movieTexture != null)
			SoundMgr.UnregSoundElement(_musicClipName);
	}
	
	void LoadVideo(string nm)
	{
		{
			string path = PathUtils.GetAppPath() + relative + local + nm;
			string url  = prefix + path;
			
			// A missing file leaves _loadParams null, which ShowIntroCor checks after waiting.
			if(File.Exists(path))
			{
				_loadParams = LoadParams.Create(url);
				StartCoroutine(LoadMgr.GetInstance().StartWWW(_loadParams));
			}
			else
				if(Stat.isDebug)
					Debug.LogWarning("WWW movie: file not found " + path);
		}
	}
	
	void SetFromConfig()
	{
		// Keys that are missing leave their list unchanged, which is null before the first
		// successful read.
		if(_windowControl.iConfig.Contains("Saved"))
		{
			Hashtable ht = _windowControl.iConfig["Saved"] as Hashtable;
			
			if(ht.Contains("strNames"))
				_strNames = ht["strNames"] as ArrayList;
			
			if(ht.Contains("tmBegin"))
				_tmBegin = ht["tmBegin"] as ArrayList;
			
			if(ht.Contains("tmSay"))
				_tmSay = ht["tmSay"] as ArrayList;
		}
	}
	#endregion
}
