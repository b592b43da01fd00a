using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ObteRia
{
	/// <summary>
	/// Extension methods used across the game and the framework.
	/// </summary>
	public static class CommonExtensions
	{
		#region Hashtable and Dictionary

		/// <summary>
		/// Adds or replaces the value and returns it.
		/// </summary>
		public static T AddEx<T>(this Hashtable hash, object key, T value)
		{
			hash[key] = value;
			return value;
		}

		/// <summary>
		/// Adds or replaces the value.
		/// </summary>
		public static void AddEx<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
		{
			dict[key] = value;
		}

		/// <summary>
		/// The value as T, or default(T) when it is missing or of another type.
		/// </summary>
		public static T Get<T>(this Hashtable hash, string key)
		{
			object val = hash[key];
			return val is T ? (T)val : default(T);
		}

		/// <summary>
		/// Clears the nested tables and lists, then the table itself.
		/// </summary>
		public static void ClearRecursive(this Hashtable hash)
		{
			foreach (object val in hash.Values)
				ClearValue(val);
			hash.Clear();
		}

		static void ClearValue(object val)
		{
			if (val is Hashtable)
				((Hashtable)val).ClearRecursive();
			else if (val is ArrayList)
			{
				foreach (object item in (ArrayList)val)
					ClearValue(item);
				((ArrayList)val).Clear();
			}
		}

		#endregion

		#region Strings and numbers

		/// <summary>
		/// Integer in invariant format; 0 when the text is not a number.
		/// </summary>
		public static int ParseInt(this string s)
		{
			int val = 0;
			if (s != null)
				int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out val);
			return val;
		}

		/// <summary>
		/// Float in invariant format (a comma is taken as the decimal mark too); 0 when the text is not a number.
		/// </summary>
		public static float ParseFloat(this string s)
		{
			float val = 0f;
			if (s != null)
				float.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out val);
			return val;
		}

		/// <summary>
		/// "x, y, z" or "(x, y, z)" to a vector.
		/// </summary>
		public static Vector3 ParseVector3(this string s)
		{
			return BaseActionsParser.ParseVector3(s);
		}

		public static string ToIntString(this int i)
		{
			return i.ToString(CultureInfo.InvariantCulture);
		}

		public static string ToFloatString(this float f)
		{
			return f.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// "x, y, z", read back by ParseVector3.
		/// </summary>
		public static string ToVector3String(this Vector3 v)
		{
			return v.x.ToFloatString() + ", " + v.y.ToFloatString() + ", " + v.z.ToFloatString();
		}

		/// <summary>
		/// The text after the first separator; empty when there is none.
		/// </summary>
		public static string SubstrAfterFirst(this string s, string separator)
		{
			int pos = s.IndexOf(separator);
			return pos < 0 ? string.Empty : s.Substring(pos + separator.Length);
		}

		/// <summary>
		/// Tween string to table: "key, value, key, value". Values: true/false - bool, a number - float,
		/// (a, b) - Vector2, (a, b, c) - Vector3, 'text' or "text" - string, anything else - string.
		/// Null or empty gives an empty table.
		/// </summary>
		public static Hashtable ParseTween(this string s)
		{
			Hashtable hash = new Hashtable();
			List<string> tokens = BaseActionsParser.SplitTop(s, ',');
			for (int i = 0; i + 1 < tokens.Count; i += 2)
				hash[tokens[i]] = ParseTweenValue(tokens[i + 1]);
			return hash;
		}

		/// <summary>
		/// Table to tween string, read back by ParseTween to the same values.
		/// </summary>
		public static string ToTweenString(this Hashtable hash)
		{
			List<string> parts = new List<string>();
			foreach (DictionaryEntry e in hash)
			{
				parts.Add(e.Key.ToString());
				parts.Add(TweenValueString(e.Value));
			}
			return string.Join(", ", parts.ToArray());
		}

		static object ParseTweenValue(string t)
		{
			if (t == "true" || t == "false")
				return t == "true";
			if (t.Length > 1 && (t[0] == '\'' || t[0] == '"') && t[t.Length - 1] == t[0])
				return t.Substring(1, t.Length - 2);
			if (t.StartsWith("(") && t.EndsWith(")"))
			{
				List<string> parts = BaseActionsParser.SplitTop(t.Substring(1, t.Length - 2), ',');
				if (parts.Count == 2)
					return new Vector2(parts[0].ParseFloat(), parts[1].ParseFloat());
				if (parts.Count == 3)
					return new Vector3(parts[0].ParseFloat(), parts[1].ParseFloat(), parts[2].ParseFloat());
				return t;
			}
			float f;
			if (float.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return f;
			return t;
		}

		static string TweenValueString(object val)
		{
			if (val is bool)
				return (bool)val ? "true" : "false";
			if (val is float)
				return ((float)val).ToFloatString();
			if (val is int)
				return ((int)val).ToIntString();
			if (val is Vector3)
			{
				Vector3 v = (Vector3)val;
				return "(" + v.ToVector3String() + ")";
			}
			if (val is Vector2)
			{
				Vector2 v = (Vector2)val;
				return "(" + v.x.ToFloatString() + ", " + v.y.ToFloatString() + ")";
			}
			string s = val.ToString();
			// A string that would read back as another type is quoted.
			return ParseTweenValue(s) as string == s ? s : "'" + s + "'";
		}

		#endregion

		#region GameObject

		/// <summary>
		/// The control on this GameObject, or null.
		/// </summary>
		public static T GetControl<T>(this GameObject go) where T : BaseControl
		{
			return go.GetComponent<T>();
		}

		/// <summary>
		/// Makes the control of this GameObject live or not; for a window also all its interface controls.
		/// </summary>
		public static void ControlAlive(this GameObject go, bool alive)
		{
			BaseControl control = go.GetComponent<BaseControl>();
			if (control == null)
				return;
			control.iAlive = alive;
			BaseWindowControl window = control as BaseWindowControl;
			if (window != null)
			{
				foreach (BaseInterfaceControl ic in window.iInterfaceControls.Values)
					ic.iAlive = alive;
			}
		}

		/// <summary>
		/// The component T of this GameObject; added when it has none.
		/// </summary>
		public static T Plug<T>(this GameObject go) where T : Component
		{
			T c = go.GetComponent<T>();
			if (c == null)
				c = go.AddComponent<T>();
			return c;
		}

		/// <summary>
		/// Destroys every component T of this GameObject.
		/// </summary>
		public static void UnplugAll<T>(this GameObject go) where T : Component
		{
			foreach (T c in go.GetComponents<T>())
				Object.Destroy(c);
		}

		public static void StartParticlesEmit(this GameObject go)
		{
			foreach (ParticleEmitter pe in go.GetComponentsInChildren<ParticleEmitter>())
				pe.emit = true;
		}

		/// <summary>
		/// Stops emitting; the particles already out live on unless clear is set.
		/// </summary>
		public static void StopParticlesEmit(this GameObject go, bool clear = false)
		{
			foreach (ParticleEmitter pe in go.GetComponentsInChildren<ParticleEmitter>())
			{
				pe.emit = false;
				if (clear)
					pe.particles = new Particle[0];
			}
		}

		/// <summary>
		/// The longest particle life of the emitters in this GameObject and its children.
		/// </summary>
		public static float GetParticlesMaxEnergy(this GameObject go)
		{
			float max = 0f;
			foreach (ParticleEmitter pe in go.GetComponentsInChildren<ParticleEmitter>())
			{
				if (pe.maxEnergy > max)
					max = pe.maxEnergy;
			}
			return max;
		}

		/// <summary>
		/// World size of the renderer bounds.
		/// </summary>
		public static Vector3 GetLossySize(this GameObject go)
		{
			Renderer r = go.renderer;
			return r != null ? r.bounds.size : Vector3.zero;
		}

		public static Vector3 GetLossyExtents(this GameObject go)
		{
			Renderer r = go.renderer;
			return r != null ? r.bounds.extents : Vector3.zero;
		}

		public static Vector3 GetLossyBoundsMin(this GameObject go)
		{
			Renderer r = go.renderer;
			return r != null ? r.bounds.min : Vector3.zero;
		}

		/// <summary>
		/// World area (x * y) of the renderer bounds; 0 without a renderer.
		/// </summary>
		public static float GetLossySquare(this GameObject go)
		{
			Vector3 size = go.GetLossySize();
			return size.x * size.y;
		}

		#endregion
	}
}
