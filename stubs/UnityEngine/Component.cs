// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour (lifecycle, coroutines), the yield instructions,
// SerializeField and ScriptableObject.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return _gameObject.transform; }
		}

		public override string name
		{
			get { return _gameObject != null ? _gameObject.name : base.name; }
			set
			{
				if (_gameObject != null)
					_gameObject.name = value;
				else
					base.name = value;
			}
		}

		public Renderer renderer
		{
			get { return _gameObject.renderer; }
		}

		public AudioSource audio
		{
			get { return _gameObject.audio; }
		}

		public Animation animation
		{
			get { return _gameObject.animation; }
		}

		public ParticleEmitter particleEmitter
		{
			get { return _gameObject.particleEmitter; }
		}

		public T GetComponent<T>() where T : Component
		{
			return _gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return _gameObject.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return _gameObject.GetComponent(type);
		}

		public T[] GetComponents<T>() where T : Component
		{
			return _gameObject.GetComponents<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return _gameObject.GetComponentInChildren<T>();
		}

		public Component GetComponentInChildren(Type type)
		{
			return _gameObject.GetComponentInChildren(type);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			return _gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		// Called on a fresh copy made by Instantiate (after MemberwiseClone, before references are remapped).
		internal virtual void ResetForClone()
		{
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null)
					mb.Refresh();
			}
		}
	}

	/// <summary>
	/// This MonoBehaviour has no Invoke, InvokeRepeating or StopAllCoroutines, all of which Unity's
	/// MonoBehaviour provides.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, live;	// live: OnEnable ran and OnDisable has not

		internal override void ResetForClone()
		{
			awoken = started = live = false;
		}

		// Brings Awake/OnEnable/OnDisable in line with the active and enabled state.
		internal void Refresh()
		{
			if (destroyed || _gameObject == null || _gameObject.isAsset)
				return;
			if (!awoken && _gameObject.activeInHierarchy)
			{
				awoken = true;
				Engine.Call(this, "Awake");
			}
			bool active = _gameObject.activeInHierarchy;
			bool on = !destroyed && active && enabled;
			if (on && !live)
			{
				live = true;
				Engine.Call(this, "OnEnable");
			}
			else if (!on && live)
			{
				live = false;
				Engine.Call(this, "OnDisable");
			}
			if (!active)
				Engine.StopCoroutines(this, null);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null, false);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return StartCoroutine(methodName, value, true);
		}

		Coroutine StartCoroutine(string methodName, object value, bool hasArg)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName, hasArg ? 1 : 0, false);
			IEnumerator e = m == null ? null : Engine.Invoke(this, m, value) as IEnumerator;
			if (e == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, e, methodName);
		}

		// Stops the coroutines of this behaviour started by that name (not those started with an IEnumerator).
		public void StopCoroutine(string methodName)
		{
			if (methodName != null)
				Engine.StopCoroutines(this, methodName);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;			// name when started by string
		internal bool done;
		internal int readyFrame;
		internal float readyTime;
		internal bool endOfFrame;
		internal Coroutine waitFor;
		internal WWW www;
		internal readonly System.Collections.Generic.List<Coroutine> waiters = new System.Collections.Generic.List<Coroutine>();

		internal Coroutine()
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	/// <summary>
	/// Empty here, so there is no CreateInstance; Unity's ScriptableObject is created through that
	/// static method.
	/// </summary>
	public class ScriptableObject : Object
	{
	}
}
