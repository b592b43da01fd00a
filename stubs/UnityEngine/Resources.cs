// Stand-in for UnityEngine.Resources, AssetBundle and WWW: assets are read from files under the game folder;
// prefabs and bundles are text files listing their objects (one a line: `path[: Component, ...][ @ x, y, z]`;
// an item `texture=<Resources path>` puts that texture on the object's material).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly List<Object> loaded = new List<Object>();
		static readonly string[] exts = { ".prefab", ".mat", ".png", ".anim", ".ogg" };

		// `<dataPath>/Resources/<path>.<ext>` as the asset its extension names; null when there is no file.
		public static Object Load(string path)
		{
			Object o;
			if (cache.TryGetValue(path, out o) && o != null)
				return o;
			string basePath = Path.Combine(Application.dataPath ?? string.Empty, "Resources", path);
			foreach (string ext in exts)
			{
				string file = basePath + ext;
				if (!File.Exists(file))
					continue;
				string name = Path.GetFileNameWithoutExtension(file);
				switch (ext)
				{
					case ".prefab": o = LoadTree(file, name); break;
					case ".mat": o = Material.LoadFromFile(file); break;
					case ".png": o = Texture2D.LoadFromFile(file); break;
					case ".anim": o = AnimationClip.LoadFromFile(file); break;
					default: o = AudioClip.LoadFromFile(file); break;
				}
				if (o == null)
					return null;
				o.name = name;
				cache[path] = o;
				return o is GameObject ? o : Keep(o);
			}
			return null;
		}

		internal static T Keep<T>(T o) where T : Object
		{
			if ((object)o != null)
				loaded.Add(o);
			return o;
		}

		// Live objects of the type: scene objects and their components, and loaded assets (prefab trees included).
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var r = new List<Object>();
			foreach (GameObject go in Engine.objects)
				Add(go, type, r, false);
			loaded.RemoveAll(o => o == null);
			foreach (Object o in loaded)
			{
				if (o is GameObject)
					Add((GameObject)o, type, r, true);
				else if (type.IsInstanceOfType(o))
					r.Add(o);
			}
			return r.ToArray();
		}

		static void Add(GameObject go, Type type, List<Object> r, bool tree)
		{
			if (type.IsInstanceOfType(go))
				r.Add(go);
			foreach (Component c in go.components)
				if (type.IsInstanceOfType(c))
					r.Add(c);
			if (tree)
				foreach (Transform t in go.transform.children)
					Add(t.gameObject, type, r, true);
		}

		// An inactive template tree (no lifecycle until instantiated), root named rootName. Every listed object
		// is a blank quad (unit size, or w x h after " = w, h") plus the components named (and a texture
		// from "texture=<Resources path>" among them); unlisted path parts are plain objects.
		internal static GameObject LoadTree(string file, string rootName)
		{
			var root = new GameObject(rootName, true);
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line[0] == '#')
					continue;
				string pos = null, comps = null, size = null;
				int eq = line.LastIndexOf(" = ");
				if (eq >= 0)
				{
					size = line.Substring(eq + 3);
					line = line.Substring(0, eq).Trim();
				}
				int at = line.LastIndexOf('@');
				if (at >= 0)
				{
					pos = line.Substring(at + 1);
					line = line.Substring(0, at).Trim();
				}
				int colon = line.IndexOf(':');
				if (colon >= 0)
				{
					comps = line.Substring(colon + 1);
					line = line.Substring(0, colon).Trim();
				}
				GameObject go = root;
				if (line != ".")
					foreach (string part in line.Split('/'))
					{
						Transform t = go.transform.Find(part);
						if (t == null)
						{
							t = new GameObject(part, true).transform;
							t.AttachRaw(go.transform);
						}
						go = t.gameObject;
					}
				if (go.GetComponent<MeshFilter>() == null)
					go.AddQuad();
				if (size != null)
				{
					string[] wh = size.Split(',');
					Mesh m = go.GetComponent<MeshFilter>().sharedMesh;
					Vector3[] v = m.vertices;
					for (int i = 0; i < v.Length; i++)
						v[i] = new Vector3(v[i].x * F(wh[0]), v[i].y * F(wh[1]), v[i].z);
					m.vertices = v;
				}
				if (comps != null)
					foreach (string c in comps.Split(','))
					{
						string cn = c.Trim();
						if (cn.Length == 0)
							continue;
						if (cn.StartsWith("texture="))
						{
							go.renderer.sharedMaterial.mainTexture = Load(cn.Substring(8)) as Texture;
							continue;
						}
						Type type = Engine.FindType(cn);
						if (type == null)
							Debug.LogWarning("Unknown component '" + cn + "' in " + file);
						else if (go.GetComponent(type) == null)
							go.AddComponent(type);
					}
				if (pos != null)
				{
					string[] v = pos.Split(',');
					go.transform.localPosition = new Vector3(F(v[0]), F(v[1]), F(v[2]));
				}
			}
			return Keep(root);
		}

		static float F(string s)
		{
			return float.Parse(s.Trim(), CultureInfo.InvariantCulture);
		}

		internal static void Reset()
		{
			foreach (Object o in loaded)
				Engine.DestroyNow(o);
			loaded.Clear();
			cache.Clear();
		}
	}

	public sealed class AssetBundle : Object
	{
		readonly GameObject _main;

		internal AssetBundle(GameObject main)
		{
			_main = main;
			name = main.name;
		}

		// The bundle's object tree, its root named after the bundle file.
		public Object mainAsset
		{
			get { return _main; }
		}
	}

	// A file load ("file://" URL or plain path) that is done from the next frame on.
	public sealed class WWW
	{
		readonly string _path;
		readonly int _frame;
		readonly int _size;
		readonly string _error;
		AssetBundle _bundle;

		public WWW(string url)
		{
			_path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url;
			_frame = Time.frame;
			if (File.Exists(_path))
				_size = (int)new FileInfo(_path).Length;
			else
				_error = "Couldn't open file " + _path;
		}

		public bool isDone
		{
			get { return Time.frame > _frame; }
		}

		public string error
		{
			get { return _error; }
		}

		public int size
		{
			get { return _size; }
		}

		public Texture2D texture
		{
			get { return Resources.Keep(Texture2D.LoadFromFile(_path)); }
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			Texture2D t = Texture2D.LoadFromFile(_path);
			if (t != null && tex != null)
			{
				tex.width = t.width;
				tex.height = t.height;
				tex.SetPixels(t.GetPixels(0, 0, t.width, t.height));
			}
		}

		public AudioClip oggVorbis
		{
			get { return Resources.Keep(AudioClip.LoadFromFile(_path)); }
		}

		public MovieTexture movie
		{
			get { return Resources.Keep(MovieTexture.LoadFromFile(_path)); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (_bundle == null && _error == null)
					_bundle = Resources.Keep(new AssetBundle(Resources.LoadTree(_path, Path.GetFileNameWithoutExtension(_path))));
				return _bundle;
			}
		}
	}
}
