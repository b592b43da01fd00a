// Stand-in for the Unity engine's audio types. Nothing is heard: a clip has the length of its Ogg
// Vorbis stream and a source counts as playing for that much game time.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public bool isReadyToPlay { get; private set; }

		// Length = last granule position of the first Vorbis stream / its sample rate; null if there
		// is no file, not ready if the file holds no Vorbis stream.
		internal static AudioClip LoadFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			byte[] d = File.ReadAllBytes(path);
			Dictionary<uint, uint> rates = new Dictionary<uint, uint>();
			Dictionary<uint, long> granules = new Dictionary<uint, long>();
			uint first = 0;
			for (int p = 0; p + 27 <= d.Length && d[p] == 'O' && d[p + 1] == 'g' && d[p + 2] == 'g' && d[p + 3] == 'S'; )
			{
				long granule = BitConverter.ToInt64(d, p + 6);
				uint serial = BitConverter.ToUInt32(d, p + 14);
				int segments = d[p + 26], body = p + 27 + segments, size = 0;
				for (int i = 0; i < segments; i++) size += d[p + 27 + i];
				// Identification header: packet type 1, "vorbis", version, channels, sample rate.
				if ((d[p + 5] & 2) != 0 && size >= 16 && d[body] == 1 && d[body + 1] == 'v' && d[body + 2] == 'o' && d[body + 3] == 'r'
					&& d[body + 4] == 'b' && d[body + 5] == 'i' && d[body + 6] == 's')
				{
					if (rates.Count == 0) first = serial;
					rates[serial] = BitConverter.ToUInt32(d, body + 12);
				}
				else if (rates.ContainsKey(serial) && granule >= 0)
					granules[serial] = granule;
				p = body + size;
			}
			AudioClip clip = new AudioClip { name = Path.GetFileNameWithoutExtension(path) };
			if (rates.Count > 0 && rates[first] > 0)
			{
				clip.isReadyToPlay = true;
				long g;
				clip.length = granules.TryGetValue(first, out g) ? (float)((double)g / rates[first]) : 0f;
			}
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		float _start;
		bool _playing;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public bool playOnAwake { get; set; } = true;
		public float maxDistance { get; set; } = 500f;
		public float panLevel { get; set; } = 1f;
		public AudioRolloffMode rolloffMode { get; set; }

		// From Play until the clip's length of game time has passed (for ever when looping) or Stop.
		public bool isPlaying
		{
			get { return _playing && clip != null && (loop || Time.time - _start < clip.length); }
		}

		public void Play()
		{
			_start = Time.time;
			_playing = true;
		}

		public void Stop() { _playing = false; }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
	}
}
