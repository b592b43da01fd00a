// Stand-in for UnityEngine.GameObject: a named node holding components, with active state and lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;		// part of a loaded prefab or bundle: not in the scene, no lifecycle
		bool _active = true;
		readonly Transform _transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
			Engine.Register(this);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			_transform = new Transform();
			_transform._gameObject = this;
			components.Add(_transform);
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			// Every primitive type gets the same quad mesh and box collider here, unlike Unity,
			// which builds the matching shape and collider, for example a sphere mesh with a
			// SphereCollider for PrimitiveType.Sphere.
			go.AddQuad();
			return go;
		}

		// A blank quad: unit mesh, blank material, box collider.
		internal void AddQuad()
		{
			AddComponent<MeshFilter>().sharedMesh = Mesh.CreateQuad();
			AddComponent<MeshRenderer>().sharedMaterial = new Material();
			AddComponent<BoxCollider>();
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public AudioSource audio
		{
			get { return GetComponent<AudioSource>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public ParticleEmitter particleEmitter
		{
			get { return GetComponent<ParticleEmitter>(); }
		}

		public bool activeSelf
		{
			get { return _active; }
			internal set { _active = value; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform p = _transform.parent;
				return !isAsset && !destroyed && _active && ((object)p == null || p.gameObject.activeInHierarchy);
			}
		}

		public bool active
		{
			get { return _active; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (_active == value)
				return;
			_active = value;
			Engine.RefreshTree(this);
		}

		public void SetActiveRecursively(bool state)
		{
			SetAll(this, state);
			Engine.RefreshTree(this);
		}

		static void SetAll(GameObject go, bool state)
		{
			go._active = state;
			foreach (Transform t in go._transform.children)
				SetAll(t.gameObject, state);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: class '" + className + "' not found");
				return null;
			}
			return AddComponent(t);
		}

		public Component AddComponent(Type componentType)
		{
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(componentType, true);
			}
			catch (Exception e)
			{
				Engine.LogException(e);
				return null;
			}
			c._gameObject = this;
			components.Add(c);
			if (!isAsset)
			{
				Engine.Register(c);
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
					mb.Refresh();
			}
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type)
						return c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			var r = new List<T>();
			foreach (Component c in components)
				if (c is T)
					r.Add((T)c);
			return r.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		// Depth first over this object and its descendants; inactive objects are skipped.
		public Component GetComponentInChildren(Type type)
		{
			if (!_active)
				return null;
			Component c = GetComponent(type);
			if (c != null)
				return c;
			foreach (Transform t in _transform.children)
			{
				c = t.gameObject.GetComponentInChildren(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			var r = new List<T>();
			Collect(this, includeInactive, r);
			return r.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> r) where T : Component
		{
			if (!includeInactive && !go._active)
				return;
			foreach (Component c in go.components)
				if (c is T)
					r.Add((T)c);
			foreach (Transform t in go._transform.children)
				Collect(t.gameObject, includeInactive, r);
		}

		public void SendMessage(string methodName)
		{
			Engine.Send(this, methodName, null, false, false);
		}

		public void SendMessage(string methodName, object value)
		{
			Engine.Send(this, methodName, value, true, false);
		}

		// An active scene object by name, or by path ("Root/Child") from a root.
		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') >= 0)
			{
				GameObject go = EngineHost.FindPath(name.TrimStart('/'));
				return go != null && go.activeInHierarchy ? go : null;
			}
			foreach (GameObject go in Engine.objects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}
	}
}
