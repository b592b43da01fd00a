// Stand-in for UnityEngine.Input and KeyCode: state fed by EngineHost, one-frame edges, OnMouse* messages.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		internal enum Ev { Hover, Down, Up, Key, Hold, Release, Text }

		sealed class Event
		{
			internal Ev kind;
			internal GameObject go;
			internal KeyCode key;
			internal string text;
		}

		static readonly List<Event> queue = new List<Event>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly List<KeyCode> releaseNext = new List<KeyCode>();
		static bool mHeld, mDown, mUp;
		static string typed = string.Empty;
		internal static Vector3 mouse;
		internal static GameObject hover, pressed;

		public static Vector3 mousePosition
		{
			get { return mouse; }
		}

		public static string inputString
		{
			get { return typed; }
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			// Only button 0 can ever report a press or release here, unlike Unity, which also
			// reports the right and middle buttons (1 and 2); the same holds for GetMouseButtonUp.
			return button == 0 && mDown;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && mUp;
		}

		internal static void Queue(Ev kind, GameObject go, KeyCode key, string text)
		{
			var e = new Event();
			e.kind = kind;
			e.go = go;
			e.key = key;
			e.text = text;
			queue.Add(e);
		}

		// Mouse messages go to the object under the mouse when it has an enabled collider, as in Unity.
		static void Send(GameObject go, string message)
		{
			if (Engine.HitCollider(go) != null)
				Engine.Send(go, message, null, false, true);
		}

		internal static void BeginFrame()
		{
			foreach (KeyCode k in releaseNext)
			{
				held.Remove(k);
				up.Add(k);
			}
			releaseNext.Clear();
			bool pressedNow = false;
			Event[] events = queue.ToArray();
			queue.Clear();
			foreach (Event e in events)
			{
				switch (e.kind)
				{
					// No OnMouseOver is ever sent while the mouse rests on an object, unlike
					// Unity, which sends it every frame the mouse stays over the collider.
					case Ev.Hover:
						if (e.go != hover)
						{
							Send(hover, "OnMouseExit");
							hover = e.go;
							Send(hover, "OnMouseEnter");
						}
						break;
					case Ev.Down:
						mDown = mHeld = pressedNow = true;
						pressed = hover;
						Send(pressed, "OnMouseDown");
						break;
					case Ev.Up:
						mUp = true;
						mHeld = false;
						Send(pressed, "OnMouseUp");
						if (pressed != null && pressed == hover)
							Send(pressed, "OnMouseUpAsButton");
						pressed = null;
						break;
					case Ev.Key:
						down.Add(e.key);
						held.Add(e.key);
						releaseNext.Add(e.key);
						if (e.key == KeyCode.Backspace)
							typed += "\b";
						else if (e.key == KeyCode.Return)
							typed += "\n";
						break;
					case Ev.Hold:
						down.Add(e.key);
						held.Add(e.key);
						break;
					case Ev.Release:
						held.Remove(e.key);
						up.Add(e.key);
						break;
					case Ev.Text:
						typed += e.text;
						break;
				}
			}
			if (mHeld && !pressedNow)
				Send(pressed, "OnMouseDrag");
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			mDown = mUp = false;
			typed = string.Empty;
		}

		internal static void Reset()
		{
			queue.Clear();
			held.Clear();
			releaseNext.Clear();
			EndFrame();
			mHeld = false;
			mouse = Vector3.zero;
			hover = pressed = null;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		LeftShift = 304,
		LeftControl = 306,
		LeftAlt = 308
	}
}
