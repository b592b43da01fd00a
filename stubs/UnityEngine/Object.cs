// Stand-in for UnityEngine.Object: names, "destroyed equals null", deferred Destroy and deep-cloning Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		int _id = ++_nextId;
		string _name = string.Empty;
		internal bool destroyed;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn)
				return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				Engine.ScheduleDestroy(obj, t);
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, true, position, rotation);
		}

		static Object Clone(Object original, bool posed, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (src == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy._id = ++_nextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
			var comps = new List<Component>();
			GameObject root = CloneTree(src, map, comps);
			foreach (Component c in comps)
				Remap(c, map);
			Transform rt = root.transform, st = src.transform;
			rt.lp = posed ? position : st.position;
			rt.lr = posed ? rotation : st.rotation;
			rt.ls = st.ls;
			root.name = src.name + "(Clone)";
			Engine.Register(root);
			Engine.RefreshTree(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, Object> map, List<Component> comps)
		{
			var go = new GameObject(src.name, false);
			go.activeSelf = src.activeSelf;
			Transform t = go.transform, st = src.transform;
			t.lp = st.lp;
			t.lr = st.lr;
			t.ls = st.ls;
			map[src] = go;
			map[st] = t;
			foreach (Component c in src.components)
			{
				if (c is Transform)
					continue;
				var n = (Component)c.MemberwiseClone();
				n._id = ++_nextId;
				n._gameObject = go;
				n.ResetForClone();
				go.components.Add(n);
				map[c] = n;
				comps.Add(n);
			}
			foreach (Transform ch in st.children)
				CloneTree(ch.gameObject, map, comps).transform.AttachRaw(t);
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

		// Fields typed as engine objects (and arrays and lists of them) that point into the cloned tree now point
		// at the clone's objects, as serialized references do; arrays and lists are copied.
		static void Remap(Component c, Dictionary<object, Object> map)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				object v = f.GetValue(c);
				Type ft = f.FieldType;
				if (v is Object)
				{
					if (typeof(Object).IsAssignableFrom(ft))
						f.SetValue(c, RemapItem(v, map, true));
				}
				else if (v is Array)
				{
					var a = (Array)((Array)v).Clone();
					bool refs = typeof(Object).IsAssignableFrom(ft.GetElementType());
					for (int i = 0; i < a.Length; i++)
						a.SetValue(RemapItem(a.GetValue(i), map, refs), i);
					f.SetValue(c, a);
				}
				else if (v is IList && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
				{
					var l = (IList)Activator.CreateInstance(ft);
					bool refs = typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0]);
					foreach (object item in (IList)v)
						l.Add(RemapItem(item, map, refs));
					f.SetValue(c, l);
				}
			}
		}

		static object RemapItem(object v, Dictionary<object, Object> map, bool refs)
		{
			Object o;
			return refs && v != null && map.TryGetValue(v, out o) ? o : v;
		}

		/// <summary>
		/// Every instance field declared from the component's own class up to, but not including,
		/// Component is collected, private and unserialized ones too, so Remap also redirects
		/// references that Unity, which copies and remaps only serialized fields, would not carry
		/// into the clone.
		/// </summary>
		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] r;
			if (!_fields.TryGetValue(type, out r))
			{
				var list = new List<FieldInfo>();
				for (Type t = type; t != typeof(Component); t = t.BaseType)
					list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
				_fields[type] = r = list.ToArray();
			}
			return r;
		}
	}
}
