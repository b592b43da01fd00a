using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml;
using UnityEngine;
using ObteRia;

/// <summary>
/// Sound type
/// </summary>
public enum SoundType
{
	Music,
	Sound
}

/// <summary>
/// Sound manager.
/// </summary>
public class SoundMgr : MonoBehaviour 
{
	/// <summary>
	/// Max sounds is playing in single time.
	/// </summary>
	private const int maxSounds = 40;
	/// <summary>
	/// The sound loading timeout.
	/// </summary>
	private const float loadTimeout = 10f;

	/// <summary>
	/// The sound manager container GO.
	/// </summary>
	private static GameObject _containerGO;
	/// <summary>
	/// Sound manager instance.
	/// </summary>
	private static SoundMgr _instance;
	
	private float _soundTime;
	private float _soundLastTime;
	/// <summary>
	/// Iterator for playing sounds.
	/// </summary>
	private int _iter = 0;

	/// <summary>
	/// Sound player ID.
	/// </summary>
	private static int _sndplId = 0;
	
	private float _maxDistance;

	/// <summary>
	/// Audio source for music.
	/// </summary>
	private static GameObject _musicPlayer;
	/// <summary>
	/// Audio source for ambients.
	/// </summary>
	private static GameObject _ambientPlayer;
	/// <summary>
	/// Audio source for dialogues.
	/// </summary>
	private static GameObject _dialoguePlayer;

	/// <summary>
	/// Played music dictionary.
	/// </summary>
	private static Dictionary<AudioSource, SoundElement> _playedMusic;
	/// <summary>
	/// Played sound dictionary.
	/// </summary>
	private static Dictionary<AudioSource, SoundElement> _playedSound;
	
	#region Public static functions
	/// <summary>
	/// Get sound manager instance.
	/// </summary>
	/// <returns>
	/// The instance.
	/// </returns>
	public static SoundMgr GetInstance()
	{
		// Lazily creates the manager on its own GameObject and allocates both playing-sound
		// dictionaries. Every other static member assumes this has run, since they dereference
		// _instance, _playedMusic or _playedSound without checks.
		if(_instance == null)
		{
			_containerGO = new GameObject("SoundMgr");
			_instance = _containerGO.Plug<SoundMgr>();
			_playedMusic = new Dictionary<AudioSource, SoundElement>();
			_playedSound = new Dictionary<AudioSource, SoundElement>();
		}

		return _instance;
	}

	/// <summary>
	/// Registers the sound element.
	/// </summary>
	/// <param name='sndname'>
	/// Snd name.
	/// </param>
	/// <param name='ratio'>
	/// Sound's volume.
	/// </param>
	public static void RegSoundElement(string sndname, float ratio)
	{
		SoundElement sndEl = Reg.Get<SoundElement>("SOUNDS", sndname);
		// A name already registered with a loaded clip is left untouched, so a second call cannot
		// change its ratio. An entry whose clip failed to load is rebuilt and retried.
		if(sndEl != null && sndEl.snd != null) return;
		
		// 15000 is the maxDistance later copied to the AudioSource.
		sndEl = SoundElement.Create(sndname, ratio, 15000f);
		
		LoadSoundElementInternal(sndEl);
		
		// The entry is stored even when loading failed and snd is null, so WaitLoad stops waiting
		// for it and playback logs a missing clip.
		Reg.Set<SoundElement>("SOUNDS", sndname, sndEl);
	}
	
	/// <summary>
	/// Registers the sound element.
	/// </summary>
	/// <param name='sndname'>
	/// Snd name.
	/// </param>
	/// <param name='clip'>
	/// Snd clip.
	/// </param>
	/// <param name='ratio'>
	/// Sound's volume.
	/// </param>
	public static void RegSoundElement(string sndname, AudioClip clip, float ratio = 1f)
	{
		SoundElement sndEl = Reg.Get<SoundElement>("SOUNDS", sndname);
		if(sndEl != null && sndEl.snd != null) return;
		
		sndEl = SoundElement.Create(clip, ratio);
		
		Reg.Set<SoundElement>("SOUNDS", sndname, sndEl);
	}

	/// <summary>
	/// Unregisters the sound element.
	/// </summary>
	/// <param name='sndname'>
	/// Snd name.
	/// </param>
	public static void UnregSoundElement(string sndname)
	{
		SoundElement sndEl = Reg.Get<SoundElement>("SOUNDS", sndname);
		if(sndEl != null && sndEl.snd != null)
		{
			// Destroys the clip asset itself, so any AudioSource still holding it loses its clip.
			UnityEngine.Object.Destroy(sndEl.snd);
		}
		Reg.Del("SOUNDS", sndname);
	}
	
	/// <summary>
	/// Registers the sound element from external file.
	/// </summary>
	/// <param name='sndname'>
	/// Snd name.
	/// </param>
	/// <param name='ratio'>
	/// Sound's volume.
	/// </param>
	public static void RegExternalSoundElement(string sndname, float ratio = 1f)
	{
		// Returns at once. The element only appears in "SOUNDS" after the external load finishes,
		// so callers that play it immediately should pass waitLoad.
		_instance.StartCoroutine(_instance.RegExternalSoundElementCor(sndname, ratio));
	}
	
	/// <summary>
	/// Registers the sound element from external file.
	/// </summary>
	/// <param name='sndname'>
	/// Sound name.
	/// </param>
	/// <param name='ratio'>
	/// Sound's volume.
	/// </param>
	public IEnumerator RegExternalSoundElementCor(string sndname, float ratio)
	{
		SoundElement sndEl = Reg.Get<SoundElement>("SOUNDS", sndname);
		if(sndEl != null && sndEl.snd != null) yield break;
		
		sndEl = SoundElement.Create(sndname, ratio, 15000f);
		
		yield return StartCoroutine(_instance.LoadSoundElementExternal(sndEl));
		
		// Registered only after the load coroutine completes, even on error, leaving snd null in
		// that case.
		Reg.Set<SoundElement>("SOUNDS", sndname, sndEl);
	}

	#endregion

	#region Load sounds
	/// <summary>
	/// Loads sound elements from game internal files
	/// </summary>
	/// <param name="se">
	/// SoundElement target.<see cref="SoundElement"/>
	/// </param>
	private static void LoadSoundElementInternal(SoundElement se)
	{
		string fn = "Sounds/" + se.filename;

		se.snd = Resources.Load(fn) as AudioClip;
		if(se.snd == null || !se.snd.isReadyToPlay)
		{
			if(Stat.isDebug)
			{
				Debug.LogError("Error loading audio: " + fn);
			}
		}
	}
	
	/// <summary>
	/// Loads sound elements from external files
	/// </summary>
	/// <param name="se">
	/// Sound element.
	/// </param>
	private IEnumerator LoadSoundElementExternal(SoundElement se)
	{
		// The path resolves to <app path>/Load/Sounds/<filename>.ogg, read through a file URL.
		string filename = "file:///" + PathUtils.GetAppPath() + "/Load/Sounds/" + se.filename + ".ogg";
		LoadParams lp = LoadParams.Create(filename);
		yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
		
		if(lp.err != null)
		{
			if(Stat.isDebug)
			{
				Debug.LogError("Error loading audio " + filename + ": " + lp.err);
			}
		}
		else
		{
			se.snd = lp.www.oggVorbis;
			se.size = lp.www.size;
			
			if(se.snd == null || !se.snd.isReadyToPlay)
			{
				if(Stat.isDebug)
				{
					Debug.LogError("Error loading audio: " + filename);
				}
			}
			else
			{
				// Names the clip with the XML-encoded filename, so names with spaces or other
				// characters not allowed in XML names become valid ones.
				se.snd.name = XmlConvert.EncodeName(se.filename);
			}
		}
	}
	
	#endregion
	
	#region Stop sounds
	/// <summary>
	/// Stops the given obj's sound.
	/// </summary>
	/// <param name='obj'>
	/// GameObject to stop sound.
	/// </param>
	public static void StopSound(GameObject obj)
	{
		if(obj == null) return;
		AudioSource asr = obj.GetComponent<AudioSource>();
		if(asr != null)
		{
			asr.Stop();
			// Only _playedSound is cleared here, so a music source passed in stays listed in
			// _playedMusic.
			if(_playedSound.ContainsKey(asr))
			{
				_playedSound.Remove(asr);
			}
			// Removes the AudioSource component itself. The next play call on this object adds a
			// fresh one.
			UnityEngine.Object.Destroy(asr);
		}
	}

	/// <summary>
	/// Stops the dialogue.
	/// </summary>
	public static void StopDialogue()
	{
		if(_dialoguePlayer == null) return;
		AudioSource asr = _dialoguePlayer.GetComponent<AudioSource>();
		if(asr != null)
		{
			asr.Stop();
			if(_playedSound.ContainsKey(asr))
			{
				_playedSound.Remove(asr);
			}
			UnityEngine.Object.Destroy(_dialoguePlayer);
			_dialoguePlayer = null;
		}
	}

	/// <summary>
	/// Stops the ambient.
	/// </summary>
	public static void StopAmbient()
	{
		if(_ambientPlayer == null) return;
		AudioSource asr = _ambientPlayer.GetComponent<AudioSource>();
		if(asr != null)
		{
			asr.Stop();
			if(_playedSound.ContainsKey(asr))
			{
				_playedSound.Remove(asr);
			}
			UnityEngine.Object.Destroy(_ambientPlayer);
			_ambientPlayer = null;
		}
	}
	
	/// <summary>
	/// Stops the music.
	/// </summary>
	public static void StopMusic()
	{
		if(_musicPlayer == null) return;
		AudioSource asr = _musicPlayer.GetComponent<AudioSource>();
		if(asr != null)
		{
			asr.Stop();
			if(_playedMusic.ContainsKey(asr))
			{
				_playedMusic.Remove(asr);
			}
			// The player goes with its source, so a play in the same frame makes a new one rather
			// than using the source destroyed at the frame's end.
			UnityEngine.Object.Destroy(_musicPlayer);
			_musicPlayer = null;
		}
	}
	#endregion
	
	#region Play sounds
	/// <summary>
	/// Plays the sound element.
	/// </summary>
	/// <param name='obj'>Object to play on.</param>
	/// <param name='sndname'>Sndname.</param>
	/// <param name='loop'>If set to <c>true</c> loop.</param>
	/// <param name='waitLoad'>If set to <c>true</c> wait load.</param>
	/// <param name='sndvol'>Sndvol.</param>
	public static void PlaySound(GameObject obj, string sndname, bool loop=false, bool waitLoad=false, float sndvol=999)
	{
		// The volume is read when the call is made, not when the clip actually starts after
		// waitLoad.
		float vol = Reg.Get<float>("CONFIG", "SndEffect");
		_instance.StartCoroutine(_instance.PlaySoundElement(obj, sndname, vol, sndvol, SoundType.Sound, loop, waitLoad));
	}

	/// <summary>
	/// Plays the music.
	/// </summary>
	/// <param name="sndname">
	/// Sndname.
	/// </param>
	public static void PlayMusic(string sndname, bool loop=true, bool waitLoad=true, float sndvol=999)
	{
		if(_musicPlayer == null)
		{
			_musicPlayer = new GameObject("MusicPlayer");
			_musicPlayer.AddComponent<AudioSource>();
		}
		AudioSource asr = _musicPlayer.GetComponent<AudioSource>();
		SoundElement sndElement = Reg.Get<SoundElement>("SOUNDS", sndname);
		float vol = Reg.Get<float>("CONFIG", "SndMusic");
		bool needPlay = true;
		// The same clip already on the music source is not restarted. Only its volume is
		// refreshed.
		if(asr != null && sndElement != null && asr.clip == sndElement.snd) needPlay = false;
		if(needPlay)
		{
			_instance.StartCoroutine(_instance.PlaySoundElement(_musicPlayer, sndname, vol, sndvol, SoundType.Music, loop, waitLoad));
		}
		else
		{
			// sndvol above 1, as with the default 999, means keep the stored ratio. Values of 1 or
			// less overwrite the element's ratio for all later plays too.
			if(sndvol <= 1f) sndElement.ratio = sndvol;
			asr.volume = sndElement.ratio * vol;
		}
	}

	/// <summary>
	/// Plays the ambient.
	/// </summary>
	/// <param name="sndname">
	/// Sndname.
	/// </param>
	/// <param name="loop">
	/// If set to <c>true</c> loop.
	/// </param>
	/// <param name="waitLoad">
	/// If set to <c>true</c> wait load.
	/// </param>
	/// <param name="sndvol">
	/// Sndvol.
	/// </param>
	public static void PlayAmbient(string sndname, bool loop=true, bool waitLoad=true, float sndvol=999)
	{
		if(_ambientPlayer == null)
		{
			_ambientPlayer = new GameObject("AmbientPlayer");
			_ambientPlayer.AddComponent<AudioSource>();
		}
		AudioSource asr = _ambientPlayer.GetComponent<AudioSource>();
		SoundElement sndElement = Reg.Get<SoundElement>("SOUNDS", sndname);
		// Ambience is scaled by the effects volume and tracked as SoundType.Sound, so SoundVolume
		// rescales it.
		float vol = Reg.Get<float>("CONFIG", "SndEffect");
		bool needPlay = true;
		if(asr != null && sndElement != null && asr.clip == sndElement.snd) needPlay = false;
		if(needPlay)
		{
			_instance.StartCoroutine(_instance.PlaySoundElement(_ambientPlayer, sndname, vol, sndvol, SoundType.Sound, loop, waitLoad));
		}
		else
		{
			if(sndvol <= 1f) sndElement.ratio = sndvol;
			asr.volume = sndElement.ratio * vol;
		}
	}
	
	/// <summary>
	/// Plays the dialogue.
	/// </summary>
	/// <param name="sndname">Sndname.</param>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	/// <param name="waitLoad">If set to <c>true</c> wait load.</param>
	/// <param name="sndvol">Sndvol.</param>
	public static void PlayDialogue(string sndname, bool loop=false, bool waitLoad=false, float sndvol=999)
	{
		if(_dialoguePlayer == null)
		{
			_dialoguePlayer = new GameObject("DialoguePlayer");
			_dialoguePlayer.AddComponent<AudioSource>();
		}
		float vol = Reg.Get<float>("CONFIG", "SndEffect");
		_instance.StartCoroutine(_instance.PlaySoundElement(_dialoguePlayer, sndname, vol, sndvol, SoundType.Sound, loop, waitLoad));
	}
	#endregion

	#region Booleans
	/// <summary>
	/// Determines whether this instance is sound played the specified sndname.
	/// </summary>
	/// <param name="sndname">Sndname.</param>
	public static bool IsSoundPlayed(string sndname)
	{
		// The match is on the element's filename, so a clip registered through the AudioClip
		// overload is found by its filename field, not by the registry key.
		foreach(SoundElement sndEl in _playedSound.Values)
		{
			if(sndEl.filename == sndname) return true;
		}
		return false;
	}

	/// <summary>
	/// Determines whether this instance is music played the specified sndname.
	/// </summary>
	/// <param name="sndname">Sndname.</param>
	public static bool IsMusicPlayed(string sndname)
	{
		foreach(SoundElement sndEl in _playedMusic.Values)
		{
			if(sndEl.filename == sndname) return true;
		}
		return false;
	}

	#endregion

	#region Must remove
	[Obsolete]
	public void PlaySound(GameObject obj, SoundElement sndElement)
	{
		// With maxSounds 40, f reaches 1 only once 1/40 s has passed since the last play. Calls
		// inside that window are dropped silently.
		float f = (Time.time - _soundLastTime) * maxSounds;
		if(f >= 1f && obj != null)
		{
			AudioSource asr = obj.GetComponent<AudioSource>();
			if(asr != null)
			{
				if(sndElement != null)
				{
					if(sndElement.snd != null)
					{
						asr.volume = sndElement.ratio * Reg.Get<float>("CONFIG", "SndEffect");
						asr.maxDistance = sndElement.maxDistance;
						asr.clip = sndElement.snd;
						asr.Play();
					}
					else
					{
						if(Stat.isDebug) Debug.LogError("SoundMgr.PlaySound: No AudioClip");
					}
				}
				else
				{
					if(Stat.isDebug) Debug.LogError("SoundMgr.PlaySound: No AudioClip");
				}
			}
			_soundLastTime = Time.time;
		}
	}
	#endregion

	public static void ChangeSoundRatio(string sndname, float ratio)
	{
		SoundElement sndEl = Reg.Get<SoundElement>("SOUNDS", sndname);
		if(sndEl != null)
		{
			sndEl.ratio = ratio;
		}
	}
	
	public IEnumerator WaitLoad(string sndname)
	{
		float tm = Time.time;
		float endTm = tm + loadTimeout;
		// The timeout is 10 s, polled every 0.1 s. The loop also exits when the component is
		// disabled. It only checks that an entry exists, not that its clip loaded.
		while(enabled)
		{
			SoundElement sndElement = Reg.Get<SoundElement>("SOUNDS", sndname);
			tm = Time.time;
			if(sndElement != null) break;
			else if(tm >= endTm)
			{
				if(Stat.isDebug) Debug.Log(">>> WaitLoad timeout sound [" + sndname + "], time: " + tm);
				break;
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	public static void SoundVolume(float vol)
	{
		foreach(AudioSource asr in _playedSound.Keys)
		{
			if(asr != null)
			{
				SoundElement sndElement = _playedSound[asr];
				if(sndElement != null)
				{
	    			// The final volume is the element ratio times the global level, e.g. 0.5 * 0.8
	    			// = 0.4.
	    			asr.volume = sndElement.ratio * vol;
				}
			}
		}	
	}
	
	public static void MusicVolume(float vol)
	{
		foreach(AudioSource asr in _playedMusic.Keys)
		{
			if(asr != null)
			{
				SoundElement sndElement = _playedMusic[asr];
				if(sndElement != null)
				{
	    			asr.volume = sndElement.ratio * vol;
				}
			}
		}	
	}
	
	[Obsolete]
	public IEnumerator FadeInOut(AudioSource asr, float lastVol, float fadeTime)
	{
		if(asr != null)
		{
			// A linear ramp of the total change spread over fadeTime, scaled by the frame delta.
			// The last assignment snaps to lastVol to absorb rounding.
			float fadeLength = lastVol - asr.volume;
			float tm = Time.time;
			float fTime = tm + fadeTime;
			float oldTm = tm;
			while(tm < fTime)
			{
				float dTm = tm - oldTm;
				oldTm = tm;
				if(asr == null) break;
				asr.volume += fadeLength * dTm / fadeTime;
				yield return null;
				tm = Time.time;
			}
			
			if(asr != null)
			{
				asr.volume = lastVol;
			}
		}
	}
	
	#region Private functions
	/// <summary>
	/// Plays the sound element.
	/// </summary>
	/// <returns>
	/// The sound element.
	/// </returns>
	/// <param name='obj'>Object to play on.</param>
	/// <param name='sndname'>Sndname.</param>
	/// <param name='vol'>Volume.</param>
	/// <param name='sndvol'>Sndvol.</param>
	/// <param name='type'>Type.</param>
	/// <param name='loop'>If set to <c>true</c> loop.</param>
	/// <param name='waitLoad'>If set to <c>true</c> wait load.</param>
	private IEnumerator PlaySoundElement(GameObject obj, string sndname, float vol, float sndvol, SoundType type, bool loop, bool waitLoad)
	{
		// These flags record what this coroutine created, so only those objects are torn down when
		// playback ends.
		bool destroyObj = false;
		bool destroyAsr = false;
		if(obj == null)
		{
			_sndplId++;
			obj = new GameObject("SoundPlayer" + _sndplId);
			destroyObj = true;
			// No caller holds the player made here to stop it, so its sound plays once.
			loop = false;
		}
		
		AudioSource asr = obj.GetComponent<AudioSource>();
		if(asr == null)
		{
			asr = obj.AddComponent<AudioSource>();
			destroyAsr = true;
		}
		// Added sources must not start on their own before the clip and settings are applied
		// below.
		asr.playOnAwake = false;
		
		if(waitLoad)
		{
			yield return StartCoroutine(WaitLoad(sndname));
		}
		SoundElement sndElement = Reg.Get<SoundElement>("SOUNDS", sndname);
		
		float playTime = 0f;
		if(sndElement != null)
		{
			// If the source is still playing this clip, nothing is restarted or re-registered, and
			// playTime stays 0.
			if(asr.clip != sndElement.snd || !asr.isPlaying)
			{
				if(sndElement.snd != null)
				{
					// Stops the previous clip before the settings change so it is not heard at the
					// new volume or range.
					if(asr.isPlaying) asr.Stop();
					playTime = sndElement.snd.length;
					asr.rolloffMode = AudioRolloffMode.Linear;
					// panLevel 0 makes the source 2D, so the linear rolloff and maxDistance have
					// no audible effect.
					asr.panLevel = 0f;
					if(sndvol <= 1f) sndElement.ratio = sndvol;
					asr.volume = sndElement.ratio * vol;
					asr.maxDistance = sndElement.maxDistance;
					asr.loop = loop;
					asr.clip = sndElement.snd;
					// Registered before Play so volume changes made during playback reach this
					// source.
					AddSoundToList(type, asr, sndElement);
					asr.Play();
				}
				else
				{
					if(Stat.isDebug) Debug.LogError("PlaySoundElement error: sound " + sndname + " in null");
				}
			}
		}
		else
		{
			if(Stat.isDebug) Debug.LogError("No SoundElement " + sndname + " in Reg");
		}

		// playTime is never -1 here, so every non-looping call waits. On failure it waits 0 s and
		// cleans up at once. Looping sounds stay listed until stopped explicitly.
		if(!loop && playTime != -1)
		{
			yield return new WaitForSeconds(playTime);
			// After a non-looping clip ends, only what this call created is destroyed.
			// Caller-owned objects and sources are kept.
			RemoveSoundFromList(type, asr);

			if(destroyObj)
			{
				UnityEngine.Object.Destroy(obj);
			}
			else if(destroyAsr)
			{
				UnityEngine.Object.Destroy(asr);
			}
		}
	}
	
	/// <summary>
	/// Adds the sound to class-dependent list.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="asr">ASR.</param>
	/// <param name="sndElement">Snd element.</param>
	private static void AddSoundToList(SoundType type, AudioSource asr, SoundElement sndElement)
	{
		switch(type)
		{
		case SoundType.Music:
			// AddEx is used instead of Add because a source already in the dictionary is
			// registered again on a replay.
			_playedMusic.AddEx(asr, sndElement);
			break;
		case SoundType.Sound:
			_playedSound.AddEx(asr, sndElement);
			break;
		}
	}
	
	/// <summary>
	/// Removes the sound from class-dependet list.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="asr">ASR.</param>
	private static void RemoveSoundFromList(SoundType type, AudioSource asr)
	{
		switch(type)
		{
		case SoundType.Music:
			if(_playedMusic.ContainsKey(asr))
			{
				_playedMusic.Remove(asr);
			}
			break;
		case SoundType.Sound:
			if(_playedSound.ContainsKey(asr))
			{
				_playedSound.Remove(asr);
			}
			break;
		}
	}
	#endregion
}
