// Stand-in for the Unity engine's legacy animation types. Nothing moves: a clip is only a length,
// and a state plays it on game time at its speed (backwards when the speed is negative).
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public class TrackedReference
	{
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }

		// A placeholder text file whose content is `length: SECONDS`; null if there is no file.
		internal static AnimationClip LoadFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			string text = File.ReadAllText(path);
			string value = text.Substring(text.IndexOf(':') + 1).Trim();
			return new AnimationClip { name = Path.GetFileNameWithoutExtension(path), length = float.Parse(value, CultureInfo.InvariantCulture) };
		}
	}

	public class AnimationState : TrackedReference
	{
		float _time, _speed = 1f, _last;

		internal AnimationClip clip;
		internal bool playing;

		public float length { get { return clip.length; } }

		public float time
		{
			get { Advance(); return _time; }
			set { Advance(); _time = value; }
		}

		public float speed
		{
			get { Advance(); return _speed; }
			set { Advance(); _speed = value; }
		}

		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }

		internal void Start()
		{
			Advance();
			playing = true;
			_last = Time.time;
		}

		// Moves the time on to the clock; past the end (or below 0 backwards) the state stops and rewinds.
		internal void Advance()
		{
			if (!playing) return;
			_time += (Time.time - _last) * _speed;
			_last = Time.time;
			if ((_speed > 0f && _time >= length) || (_speed < 0f && _time <= 0f))
			{
				playing = false;
				_time = 0f;
			}
		}
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		List<string> _order = new List<string>();

		public bool playAutomatically { get; set; } = true;

		// A clone plays its own copies of the states.
		internal override void ResetForClone()
		{
			base.ResetForClone();
			Dictionary<string, AnimationState> copy = new Dictionary<string, AnimationState>();
			foreach (KeyValuePair<string, AnimationState> kv in _states) copy[kv.Key] = kv.Value.Copy();
			_states = copy;
			_order = new List<string>(_order);
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			if (!_states.ContainsKey(newName)) _order.Add(newName);
			_states[newName] = new AnimationState { clip = clip };
		}

		// A state not added yet stands for a clip set up in the editor: it is the clip
		// Resources/Animations/<name>, if that exists.
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (_states.TryGetValue(name, out s)) return s;
				AnimationClip clip = Resources.Load("Animations/" + name) as AnimationClip;
				if (clip == null) return null;
				AddClip(clip, name);
				return _states[name];
			}
		}

		// Plays the first clip.
		public bool Play()
		{
			return _order.Count > 0 && Play(_order[0]);
		}

		// Stops the other states and plays this one from its current time.
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in _states.Values) if (o != s) o.playing = false;
			s.Start();
			return true;
		}

		public void Stop(string name)
		{
			AnimationState s;
			if (!_states.TryGetValue(name, out s)) return;
			s.Advance();
			s.playing = false;
			s.time = 0f;
		}

		public bool IsPlaying(string name)
		{
			AnimationState s;
			if (!_states.TryGetValue(name, out s)) return false;
			s.Advance();
			return s.playing;
		}

		public bool isPlaying
		{
			get
			{
				foreach (string n in _order) if (IsPlaying(n)) return true;
				return false;
			}
		}
	}
}
