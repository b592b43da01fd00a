using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObteRia
{
	/// <summary>
	/// Parsing of action parameters. A list is comma-separated; commas inside parentheses do not split,
	/// and a list given whole in parentheses, "(a, b, c)", is read as a, b, c.
	/// </summary>
	public class BaseActionsParser
	{
		/// <summary>
		/// Splits on the separator outside parentheses; parts are trimmed, empty parts dropped.
		/// </summary>
		public static List<string> SplitTop(string s, char separator)
		{
			List<string> parts = new List<string>();
			if (s == null)
				return parts;
			int depth = 0;
			int start = 0;
			for (int i = 0; i <= s.Length; i++)
			{
				if (i == s.Length || (s[i] == separator && depth == 0))
				{
					string part = s.Substring(start, i - start).Trim();
					if (part.Length > 0)
						parts.Add(part);
					start = i + 1;
				}
				else if (s[i] == '(')
					depth++;
				else if (s[i] == ')')
					depth--;
			}
			return parts;
		}

		/// <summary>
		/// "a, b" -> [a, b]; never null.
		/// </summary>
		public static List<string> ParseStringToList(string s)
		{
			return SplitTop(Unwrap(s), ',');
		}

		/// <summary>
		/// "Skip" -> {StringParameter1: Skip}
		/// </summary>
		public static Hashtable ParseOneString(string s)
		{
			Hashtable hash = new Hashtable();
			if (!string.IsNullOrEmpty(s))
				hash.Add("StringParameter1", s.Trim());
			return hash;
		}

		/// <summary>
		/// "Page3, Left" -> {StringParameter1: Page3, StringParameter2: Left}
		/// </summary>
		public static Hashtable ParseTwoString(string s)
		{
			Hashtable hash = new Hashtable();
			List<string> parts = ParseStringToList(s);
			for (int i = 0; i < parts.Count && i < 2; i++)
				hash.Add("StringParameter" + (i + 1), parts[i]);
			return hash;
		}

		/// <summary>
		/// "a, b, c" -> {StringParameter1: a, StringParameter2: b, StringParameter3: c}; null for an empty list.
		/// </summary>
		public static Hashtable ParseStringList(string s)
		{
			List<string> parts = ParseStringToList(s);
			if (parts.Count == 0)
				return null;
			Hashtable hash = new Hashtable();
			for (int i = 0; i < parts.Count; i++)
				hash.Add("StringParameter" + (i + 1), parts[i]);
			return hash;
		}

		/// <summary>
		/// "Dlg01, 3.5, Dlg02, 4" -> {0: {String: Dlg01, Float: 3.5}, 1: {String: Dlg02, Float: 4}}
		/// </summary>
		public static Hashtable ParseStringFloatList(string s)
		{
			Hashtable hash = new Hashtable();
			List<string> parts = ParseStringToList(s);
			for (int i = 0; i < parts.Count; i += 2)
			{
				Hashtable pair = new Hashtable();
				pair.Add("String", parts[i]);
				pair.Add("Float", i + 1 < parts.Count ? parts[i + 1].ParseFloat() : 0f);
				hash.Add(i / 2, pair);
			}
			return hash;
		}

		/// <summary>
		/// The first parameter of a message as int: StringParameter1 (text or int), else the entry 0; 0 when absent.
		/// </summary>
		public static int ParseIntFromHash(Hashtable hash)
		{
			if (hash == null)
				return 0;
			object val = hash.Contains("StringParameter1") ? hash["StringParameter1"] : hash[0];
			if (val is int)
				return (int)val;
			if (val is string)
				return ((string)val).ParseInt();
			return 0;
		}

		/// <summary>
		/// "x, y, z" or "(x, y, z)" -> Vector3; missing parts are 0.
		/// </summary>
		public static Vector3 ParseVector3(string s)
		{
			List<string> parts = ParseStringToList(s);
			Vector3 v = Vector3.zero;
			if (parts.Count > 0) v.x = parts[0].ParseFloat();
			if (parts.Count > 1) v.y = parts[1].ParseFloat();
			if (parts.Count > 2) v.z = parts[2].ParseFloat();
			return v;
		}

		/// <summary>
		/// Removes one pair of parentheses around the whole text.
		/// </summary>
		static string Unwrap(string s)
		{
			if (s == null)
				return null;
			s = s.Trim();
			if (s.Length < 2 || s[0] != '(' || s[s.Length - 1] != ')')
				return s;
			int depth = 0;
			for (int i = 0; i < s.Length - 1; i++)
			{
				if (s[i] == '(') depth++;
				else if (s[i] == ')') depth--;
				// The opening parenthesis closes before the end: "(a), (b)" is not wrapped.
				if (depth == 0)
					return s;
			}
			return s.Substring(1, s.Length - 2);
		}
	}
}
