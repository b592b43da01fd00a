// Stand-in for UnityEngine.Application, Debug (to standard output), Screen and Resolution.
using System;

namespace UnityEngine
{
	public sealed class Application
	{
		public static string dataPath { get; internal set; } = string.Empty;
		public static bool runInBackground { get; set; }

		public static bool isEditor
		{
			get { return false; }
		}

		// Deferred: the host sees EngineHost.QuitRequested and ends the run.
		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}

		/// <summary>
		/// Only writes the address to standard output; Unity opens it in the default browser.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}

	public sealed class Debug
	{
		static void Write(string prefix, object message)
		{
			Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message)
		{
			Write(string.Empty, message);
		}

		public static void Log(object message, Object context)
		{
			Write(string.Empty, message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		public static void LogError(object message, Object context)
		{
			Write("Error: ", message);
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	// A 1024x768 desktop; SetResolution keeps the window size and mode it is given.
	public sealed class Screen
	{
		static int _width = 1024, _height = 768;

		public static int width
		{
			get { return _width; }
		}

		public static int height
		{
			get { return _height; }
		}

		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; } = true;

		/// <summary>
		/// Always 1024x768 at 60 Hz here, even after SetResolution; Unity reports the desktop's
		/// actual resolution.
		/// </summary>
		public static Resolution currentResolution
		{
			get
			{
				var r = new Resolution();
				r.width = 1024;
				r.height = 768;
				r.refreshRate = 60;
				return r;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			_width = width;
			_height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset()
		{
			SetResolution(1024, 768, false);
			showCursor = true;
		}
	}
}
