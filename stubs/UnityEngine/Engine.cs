// Stand-in for the Unity player loop: scene registry, lifecycle messages, coroutines, deferred Destroy,
// and EngineHost, the handle the host and the tests drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();		// live scene objects, creation order
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pending = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		static readonly Dictionary<(Type, string, int, bool), MethodInfo> methods = new Dictionary<(Type, string, int, bool), MethodInfo>();

		internal static void Reset()
		{
			foreach (GameObject go in objects)
				Mark(go);
			objects.Clear();
			behaviours.Clear();
			foreach (Coroutine c in routines)
				c.done = true;
			routines.Clear();
			pending.Clear();
		}

		static void Mark(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
				c.destroyed = true;
		}

		// Adds a new scene object and its descendants (with their behaviours) to the registry.
		internal static void Register(GameObject go)
		{
			objects.Add(go);
			foreach (Component c in go.components)
				Register(c);
			foreach (Transform t in go.transform.children)
				Register(t.gameObject);
		}

		internal static void Register(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
				behaviours.Add(mb);
		}

		internal static void RefreshTree(GameObject go)
		{
			if (go.isAsset)
				return;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
					mb.Refresh();
			}
			foreach (Transform t in go.transform.children.ToArray())
				RefreshTree(t.gameObject);
		}

		// ---- Frame ----

		internal static void Frame()
		{
			Time.frame++;
			Input.BeginFrame();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.live && !b.started)
				{
					b.started = true;
					Call(b, "Start");
				}
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.live && b.started)
					Call(b, "Update");
			foreach (Coroutine c in routines.ToArray())
				if (!c.done && Ready(c))
					Advance(c);
			foreach (Coroutine c in routines.ToArray())
				if (!c.done && c.endOfFrame && Time.frame >= c.readyFrame)
					Advance(c);
			routines.RemoveAll(c => c.done);
			DestroyDue();
			Input.EndFrame();
		}

		// ---- Messages ----

		internal static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			Debug.LogError(e);
		}

		// The named method on the type or its bases (any access), most derived first. Strict: exactly argc
		// parameters; otherwise argc preferred, else 0 or 1 parameter.
		internal static MethodInfo FindMethod(Type type, string name, int argc, bool strict)
		{
			var key = (type, name, argc, strict);
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				MethodInfo other = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int n = m.GetParameters().Length;
					if (n == argc)
					{
						found = m;
						break;
					}
					if (!strict && n <= 1)
						other = m;
				}
				if (found == null)
					found = other;
			}
			methods[key] = found;
			return found;
		}

		// Invokes m with 0 or 1 argument (converted to the parameter type); exceptions are logged.
		// A returned IEnumerator runs as a coroutine of b.
		internal static object Invoke(MonoBehaviour b, MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				object a;
				if (!Convert(value, ps[0].ParameterType, out a))
					return null;
				args = new object[] { a };
			}
			object r;
			try
			{
				r = m.Invoke(b, args);
			}
			catch (Exception e)
			{
				LogException(e);
				return null;
			}
			return r;
		}

		static bool Convert(object value, Type type, out object result)
		{
			result = value;
			if (value == null)
			{
				result = type.IsValueType ? Activator.CreateInstance(type) : null;
				return true;
			}
			if (type.IsInstanceOfType(value))
				return true;
			if (value is IConvertible && (type.IsPrimitive || type == typeof(string)))
			{
				try
				{
					result = System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
					return true;
				}
				catch (Exception)
				{
				}
			}
			return false;
		}

		// An engine message to one behaviour (no arguments, or the one given).
		internal static void Call(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name, args.Length, true);
			if (m == null)
				return;
			object r = Invoke(b, m, args.Length > 0 ? args[0] : null);
			IEnumerator e = r as IEnumerator;
			if (e != null)
				StartCoroutine(b, e, null);
		}

		// SendMessage: every behaviour of the object that has the method (any access, inherited); no receiver is fine.
		internal static void Send(GameObject go, string name, object value, bool hasArg, bool activeOnly)
		{
			if (go == null || activeOnly && !go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
					continue;
				MethodInfo m = FindMethod(mb.GetType(), name, hasArg ? 1 : 0, false);
				if (m == null)
					continue;
				IEnumerator e = Invoke(mb, m, value) as IEnumerator;
				if (e != null)
					StartCoroutine(mb, e, null);
			}
		}

		internal static void Broadcast(string name, params object[] args)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.gameObject.activeInHierarchy)
					Call(b, name, args);
		}

		// A component class by simple (or full) name, over the stand-in and the assemblies that use it.
		internal static Type FindType(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found))
				return found;
			Assembly stubs = typeof(Object).Assembly;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a != stubs && Array.FindIndex(a.GetReferencedAssemblies(), r => r.Name == stubs.GetName().Name) < 0)
					continue;
				Type[] all;
				try
				{
					all = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					all = e.Types;
				}
				foreach (Type t in all)
					if (t != null && (t.Name == name || t.FullName == name) && !t.IsAbstract && typeof(Component).IsAssignableFrom(t))
					{
						if (found == null || t.Assembly == stubs)
							found = t;
					}
			}
			if (found != null)
				types[name] = found;
			return found;
		}

		// ---- Coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine, string method)
		{
			if (routine == null)
				return null;
			if (b.destroyed || !b.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine();
			c.owner = b;
			c.routine = routine;
			c.method = method;
			routines.Add(c);
			Advance(c);
			return c;
		}

		// Runs the routine to its next yield and records what it waits for.
		static void Advance(Coroutine c)
		{
			while (true)
			{
				c.waitFor = null;
				c.www = null;
				c.endOfFrame = false;
				bool more;
				try
				{
					more = c.routine.MoveNext();
				}
				catch (Exception e)
				{
					LogException(e);
					more = false;
				}
				if (c.done)
					return;
				if (!more)
				{
					Finish(c);
					return;
				}
				object y = c.routine.Current;
				c.readyFrame = Time.frame + 1;
				c.readyTime = 0f;
				if (y is WaitForSeconds)
					c.readyTime = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is WaitForEndOfFrame)
				{
					c.endOfFrame = true;
					c.readyFrame = Time.frame;
				}
				else if (y is WWW)
					c.www = (WWW)y;
				else if (y is Coroutine || y is IEnumerator)
				{
					Coroutine w = y as Coroutine ?? StartCoroutine(c.owner, (IEnumerator)y, null);
					if (c.done)
						return;
					if (w == null || w.done)
						continue;
					c.waitFor = w;
					w.waiters.Add(c);
				}
				return;
			}
		}

		static bool Ready(Coroutine c)
		{
			if (c.endOfFrame)
				return false;
			if (c.waitFor != null)
				return c.waitFor.done;
			if (Time.frame < c.readyFrame)
				return false;
			if (c.www != null)
				return c.www.isDone;
			return Time.time >= c.readyTime - 0.0001f;
		}

		// A finished routine resumes the routines waiting for it at once.
		static void Finish(Coroutine c)
		{
			c.done = true;
			foreach (Coroutine w in c.waiters.ToArray())
				if (!w.done && w.waitFor == c)
					Advance(w);
			c.waiters.Clear();
		}

		// Stops the routines of b (all, or those started by that method name). Routines waiting for a
		// stopped one go on at the next frame.
		internal static void StopCoroutines(MonoBehaviour b, string method)
		{
			foreach (Coroutine c in routines)
				if (ReferenceEquals(c.owner, b) && !c.done && (method == null || c.method == method))
					c.done = true;
		}

		// ---- Destroy ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			pending.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void DestroyDue()
		{
			for (int i = 0; i < pending.Count; )
			{
				if (Time.time >= pending[i].Value - 0.0001f)
				{
					Object o = pending[i].Key;
					pending.RemoveAt(i);
					DestroyNow(o);
					i = 0;
				}
				else
					i++;
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				var tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						Disable(c as MonoBehaviour);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						Kill(c);
				foreach (GameObject g in tree)
				{
					g.destroyed = true;
					objects.Remove(g);
				}
				Transform p = go.transform._parent;
				if ((object)p != null)
					p.children.Remove(go.transform);
			}
			else if (comp != null)
			{
				if (comp is Transform)
					return;
				Disable(comp as MonoBehaviour);
				Kill(comp);
				comp.gameObject.components.Remove(comp);
			}
			else
				obj.destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform t in go.transform.children)
				Collect(t.gameObject, tree);
		}

		static void Disable(MonoBehaviour mb)
		{
			if (mb != null && mb.live)
			{
				mb.live = false;
				Call(mb, "OnDisable");
			}
		}

		static void Kill(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.destroyed)
			{
				if (mb.awoken)
					Call(mb, "OnDestroy");
				StopCoroutines(mb, null);
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		internal static Collider HitCollider(GameObject go)
		{
			if (go == null || !go.activeInHierarchy)
				return null;
			Collider c = go.GetComponent<Collider>();
			return c != null && c.enabled ? c : null;
		}
	}

	// The host's handle on the engine stand-in (not part of Unity): set-up, frames, input, lookups.
	public static class EngineHost
	{
		public static bool QuitRequested { get; internal set; }

		// Destroys everything (without messages), sets the clock to 0 and clears input and engine statics.
		public static void Reset()
		{
			Engine.Reset();
			Resources.Reset();
			Input.Reset();
			Screen.Reset();
			Time.frame = 0;
			QuitRequested = false;
			Application.runInBackground = false;
		}

		public static void SetDataPath(string gameDataFolder)
		{
			Application.dataPath = gameDataFolder;
		}

		// One frame of 1/60 s: input, Start, Update, coroutines, end of frame, deferred destroys.
		public static void Step()
		{
			Engine.Frame();
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds * 60.0);
			for (int i = 0; i < frames; i++)
				Step();
		}

		// Steps until cond holds or maxSeconds of game time have passed; returns cond.
		public static bool RunUntil(Func<bool> cond, float maxSeconds)
		{
			int frames = (int)Math.Round(maxSeconds * 60.0);
			for (int i = 0; i < frames && !cond(); i++)
				Step();
			return cond();
		}

		// Screen pixels, 1024x768, origin bottom-left.
		public static void SetMouse(float x, float y)
		{
			Input.mouse = new Vector3(x, y, 0f);
		}

		// The object under the mouse from the next frame on (OnMouseExit / OnMouseEnter; raycasts hit it).
		public static void SetHover(GameObject go)
		{
			Input.Queue(Input.Ev.Hover, go, KeyCode.None, null);
		}

		public static void MouseDown()
		{
			Input.Queue(Input.Ev.Down, null, KeyCode.None, null);
		}

		public static void MouseUp()
		{
			Input.Queue(Input.Ev.Up, null, KeyCode.None, null);
		}

		// Press and release: GetKeyDown next frame, GetKeyUp the frame after.
		public static void Key(KeyCode k)
		{
			Input.Queue(Input.Ev.Key, null, k, null);
		}

		// Holds a key down from the next frame (a modifier such as LeftControl) until it is let go.
		public static void KeyHold(KeyCode k, bool hold)
		{
			Input.Queue(hold ? Input.Ev.Hold : Input.Ev.Release, null, k, null);
		}

		// Characters for Input.inputString in the next frame.
		public static void Type(string text)
		{
			Input.Queue(Input.Ev.Text, null, KeyCode.None, text);
		}

		public static void SetPause(bool paused)
		{
			Engine.Broadcast("OnApplicationPause", paused);
		}

		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit");
		}

		public static List<GameObject> Roots
		{
			get
			{
				var r = new List<GameObject>();
				foreach (GameObject go in Engine.objects)
					if ((object)go.transform._parent == null)
						r.Add(go);
				return r;
			}
		}

		// "Root/Child/..." from a root object by name; null if missing.
		public static GameObject FindPath(string path)
		{
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in Roots)
			{
				if (go.name != first)
					continue;
				if (slash < 0)
					return go;
				Transform t = go.transform.Find(path.Substring(slash + 1));
				if (t != null)
					return t.gameObject;
			}
			return null;
		}
	}
}
