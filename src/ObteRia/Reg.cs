using UnityEngine;
using System.Collections;
using System;

namespace ObteRia
{
/// <summary>
	/// Static storage for game or player session.
	/// </summary>
	public class Reg : MonoBehaviour
	{
		////////////////////////////////////////////////////////////////////////////////////////////////
		#region Static implementation.

		public static bool isInitialized = false;	// Storage is initialized

		/// <summary>
		/// Maps a section name to a Hashtable of items. Stays null until Init runs, so every
		/// accessor below throws or logs an error if it is called first.
		/// </summary>
		static Hashtable _storage = null;			// Storage

		/// <summary>
		/// Create the regstry storage.
		/// </summary>
		public static void Init()
		{
			// Runs only once. Later calls keep whatever has been loaded or set since, and do not
			// restore the defaults.
			if(!isInitialized)
			{
				_storage = new Hashtable();

				Hashtable settings = new Hashtable()
				{
					{"Debug",		true},			// Enable debug mode
					{"Build",		"0.00"},		// Build version
					{"Language",	"English"},		// Default language
					{"ScreenAsDesk",true},			// Use desktop resolution for full screen
					{"Company",		"ELVINEX Games"},	// Game company name
					{"Game",		"HOPA"},		// Game series name
					{"MaxPlayers",	4},				// Number of players in cabinet
					{"CursorSize",	64},			// Max size of custom cursor image
					{"Survey",		true},			// Allow survey on application quit 
					{"Extend",		false},			// Show extended text in demo mode (grim cabinet)
					{"Limit",		true}			// Limit number of games in demo mode (cabinet)
				};
				// The sections are added under fixed upper-case names. LoadConfig, GetCheatMode
				// and the SHARED helpers look them up by these exact strings.
				_storage.Add("SETTINGS", settings);

				Hashtable config = new Hashtable()
				{
					{"CustomCursor",	true},		// Custom cursor
					{"FullScreen",		true},		// Fullscreen
					{"SndEffect",		0.7d},		// Sound effect volume (0.0 - 1.0)
					{"SndMusic",		0.7d}		// Sound music volume (0.0 - 1.0)
				};
				_storage.Add("CONFIG", config);

				Hashtable player = new Hashtable()
				{
					{"ShowTips",		true},		// Enable tooltips
					{"FirstRun",		true},		// Enable tutorial
					{"Difficulty",		0}			// Game difficulty
				};
				_storage.Add("PLAYER", player);

				Hashtable common = new Hashtable()
				{
					{"CheatMode",		false}
				};
				_storage.Add("COMMON", common);

				Hashtable shared = new Hashtable();
				_storage.Add("SHARED", shared);

				isInitialized = true;
			}
		}

		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////
		#region Configuration data operations

		/// <summary>
		/// Load [CONFIG] section from plist.
		/// </summary>
		/// <param name="plist">PList to load</param>
		/// <returns>Load result info</returns>
		public static string LoadConfig(string plist)
		{
			Hashtable config = new Hashtable();
			// The result string from PList.Load is returned to the caller, and the section is
			// merged even if that string reports a failure.
			string ret = PList.Load(plist, config);
			// Merges rather than replaces, so a default key missing from the plist keeps its
			// built-in value.
			SetSection("CONFIG", config);
			return ret;
		}

		/// <summary>
		/// Save [CONFIG] section to plist.
		/// </summary>
		/// <param name="plist">PList to save</param>
		/// <returns>Save result info</returns>
		public static string SaveConfig(string plist)
		{
			string res = string.Empty;
			Hashtable config = GetSection("CONFIG");
			if(config == null)
				res = "Reg section [CONFIG] not found";
			else
				res = PList.Save(plist, config, false);
			return res;
		}
			
		/// <summary>
		/// Load section from plist.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="plist">PList to load</param>
		/// <returns>Load result info</returns>
		public static string Load(string section, string plist)
		{
			Hashtable data = new Hashtable();
			// The data is merged into the named section, which is created if it is absent. Keys
			// that are already stored and not present in the plist are kept.
			string ret = PList.Load(plist, data);
			SetSection(section, data);
			return ret;
		}

		/// <summary>
		/// Save section to plist.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="plist">PList to save</param>
		/// <returns>Save result info</returns>
		public static string Save(string section, string plist)
		{
			string res = string.Empty;
			Hashtable config = GetSection(section);
			if(config == null)
				res = "Reg section [" + section + "] not found";
			else
				res = PList.Save(plist, config, false);
			return res;
		}

		/// <summary>
		/// Check if item exists in section.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="item">Item name</param>
		/// <returns>If exists</returns>
		public static bool Cont(string section, string item)
		{
			// The result is false both when the section or item is missing and when the lookup
			// throws.
			bool val = false;
			try
			{
				if(_storage.Contains(section))
				{
					Hashtable ht = _storage[section] as Hashtable;
					if(ht != null && ht.Contains(item))
						val = true;
				}
			}
			catch(Exception e)
			{
				if(Stat.isDebug) Debug.LogError("Reg.Cont(" + section + ", " + item + ") error: " + e.Message);
			}
			return val;
		}

		/// <summary>
		/// Gets an item in specified section.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="item">Item name</param>
		/// <returns>Obtained item</returns>
		public static T Get<T>(string section, string item)
		{
			// Returns default(T) on a miss. For bool, a missing key reads as false.
			T val = default(T);
			try
			{
				if(_storage.Contains(section))
				{
					Hashtable ht = _storage[section] as Hashtable;
					if(ht != null && ht.Contains(item))
						val = (T)ht[item];
				}
			}
			catch(Exception e)
			{
				if(Stat.isDebug) Debug.LogError("Reg.Get(" + section + ", " + item + ") error: " + e.Message);
			}
			return val;
		}

		/// <summary>
		/// Gets the specified section.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <returns>Obtained section</returns>
		public static Hashtable GetSection(string section)
		{
			Hashtable val = null;
			// Unlike Get, this has no try block, so calling it before Init throws.
			if(_storage.Contains(section))
				val = _storage[section] as Hashtable;
			return val;
		}
			
		/// <summary>
		/// Gets cheat mode option.
		/// </summary>
		/// <returns>Cheat mode state</returns>
		public static bool GetCheatMode()
		{
			return Get<bool>("COMMON", "CheatMode");
		}
		
		/// <summary>
		/// Gets edit mode option.
		/// </summary>
		/// <returns>Edit mode state</returns>
		public static bool GetEditMode()
		{
			// EditMode is not among the defaults in Init, so this returns false until SetEditMode
			// is called.
			return Get<bool>("COMMON", "EditMode");
		}

		/// <summary>
		/// Gets a text item in specified section of texts.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="item">Item name</param>
		/// <returns>Obtained item</returns>
		public static string GetText(string section, string item)
		{
			string txt = string.Empty;
			try
			{
				// TEXTS is never created here. Texts must first be loaded with Load("TEXTS", ...),
				// and each text section is a nested Hashtable.
				if(_storage.Contains("TEXTS"))
				{
					Hashtable ht = _storage["TEXTS"] as Hashtable;
					if(ht != null && ht.Contains(section))
					{
						Hashtable ht1 = ht[section] as Hashtable;
						if(ht1 != null && ht1.Contains(item))
							txt = ht1[item] as string;
					}
				}
			}
			catch(Exception e)
			{
				if(Stat.isDebug) Debug.LogError("Reg.GetText(" + section + ", " + item + ") error: " + e.Message);
			}
			return txt;
		}

		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////
		#region Shared storage operations

		/// <summary>
		/// Sets the specified shared item.
		/// </summary>
		/// <param name="section">Shared section name</param>
		/// <param name="item">Item name</param>
		/// <param name="val">Item value</param>
		public static void SetShared<T>(string section, string item, T val)
		{
			try
			{
				// Every SHARED accessor first rebuilds the section or sub-table when it is missing
				// or of the wrong type, so it can be called without knowing whether it exists.
				if(!_storage.Contains("SHARED"))
					_storage.Add("SHARED", new Hashtable());
				Hashtable shared = _storage["SHARED"] as Hashtable;
				if(shared == null)
				{
					shared = new Hashtable();
					_storage["SHARED"] = shared;
				}
				if(!shared.Contains(section))
					shared.Add(section, new Hashtable());
				Hashtable ht = shared[section] as Hashtable;
				if(ht == null)
				{
					ht = new Hashtable();
					shared[section] = ht;
				}
				if(ht.Contains(item))
					ht[item] = val;
				else
					ht.Add(item, val);
			}
			catch(Exception e)
			{
				// If val is null, this ToString throws inside the catch block, and that exception
				// escapes the method.
				if(Stat.isDebug) Debug.LogError("Reg.SetShared(" + section + ", " + item + ", " + val.ToString() + ") error: " + e.Message);
			}
		}
		
		/// <summary>
		/// Sets the specified value in array in shared storage. If array does not exist - creates it.
		/// </summary>
		/// <typeparam name="T">Value type</typeparam>
		/// <param name="section">Shared section name</param>
		/// <param name="arrayName">Array name</param>
		/// <param name="val">Value to add to array</param>
		public static void SetSharedToArray<T>(string section, string arrayName, T val)
		{
			try
			{
				if(!_storage.Contains("SHARED"))
					_storage.Add("SHARED", new Hashtable());
				Hashtable shared = _storage["SHARED"] as Hashtable;
				if(shared == null)
				{
					shared = new Hashtable();
					_storage["SHARED"] = shared;
				}
				if(!shared.Contains(section))
					shared.Add(section, new Hashtable());
				Hashtable ht = shared[section] as Hashtable;
				if(ht == null)
				{
					ht = new Hashtable();
					shared[section] = ht;
				}
				// An existing non-ArrayList value under this name is replaced with a new list, and
				// the old value is lost.
				if(!ht.Contains(arrayName))
					ht.Add(arrayName, new ArrayList());
				ArrayList ar = ht[arrayName] as ArrayList;
				if(ar == null)
				{
					ar = new ArrayList();
					ht[arrayName] = ar;
				}
				// Appends without checking for duplicates. Adding the same value twice stores it
				// twice.
				ar.Add(val);
			}
			catch(Exception e)
			{
				if(Stat.isDebug) Debug.LogError("Reg.SetSharedToArray(" + section + ", " + arrayName + ", " + val.ToString()
				                                + ") error: " + e.Message);
			}
		}

		/// <summary>
		/// Gets the specified shared item.
		/// </summary>
		/// <param name="section">Shared section name</param>
		/// <param name="item">Item name</param>
		/// <returns>Specified value or error type value</returns>
		public static T GetShared<T>(string section, string item)
		{
			T val = default(T);
			try
			{
				if(!_storage.Contains("SHARED"))
					_storage.Add("SHARED", new Hashtable());
				Hashtable shared = _storage["SHARED"] as Hashtable;
				if(shared == null)
				{
					shared = new Hashtable();
					_storage["SHARED"] = shared;
				}
				// A read also creates the section as an empty table, so GetSharedSection reports
				// it as existing afterward.
				if(!shared.Contains(section))
					shared.Add(section, new Hashtable());
				Hashtable ht = shared[section] as Hashtable;
				if(ht == null)
				{
					ht = new Hashtable();
					shared[section] = ht;
				}
				if(ht.Contains(item))
					val = (T)ht[item];
			}
			catch(Exception e)
			{
				if(Stat.isDebug) Debug.LogError("Reg.GetShared(" + section + ", " + item + ") error: " + e.Message);
			}
			return val;
		}
		
		/// <summary>
		/// Gets shared section.
		/// </summary>
		/// <param name="section">Shared section name</param>
		/// <returns>Section values or null if section does not exist</returns>
		public static Hashtable GetSharedSection(string section)
		{
			Hashtable val = null;
			try
			{
				if(!_storage.Contains("SHARED"))
					_storage.Add("SHARED", new Hashtable());
				Hashtable shared = _storage["SHARED"] as Hashtable;
				if(shared == null)
				{
					shared = new Hashtable();
					_storage["SHARED"] = shared;
				}
				// Returns null only if the section has never been touched by SetShared,
				// SetSharedToArray or GetShared.
				if(shared.Contains(section))
					val = shared[section] as Hashtable;
			}
			catch(Exception e)
			{
				if(Stat.isDebug) Debug.LogError("Reg.GetSharedSection(" + section + ") error: " + e.Message);
			}
			return val;
		}

		/// <summary>
		/// Removes the specified shared item.
		/// </summary>
		/// <param name="section">Shared section name</param>
		/// <param name="item">Item name</param>
		public static void DelShared<T>(string section, string item)
		{
			try
			{
				// Deleting never creates sections, unlike the getters and setters.
				if(!_storage.Contains("SHARED"))
					return;
				Hashtable shared = _storage["SHARED"] as Hashtable;
				if(shared == null)
					return;
				if(!shared.Contains(section))
					return;
				Hashtable ht = shared[section] as Hashtable;
				if(ht == null)
					return;
				if(ht.Contains(item))
					ht.Remove(item);
			}
			catch(Exception e)
			{
				if(Stat.isDebug) Debug.LogError("Reg.DelShared(" + section + ", " + item + ") error: " + e.Message);
			}
		}

		#endregion
		////////////////////////////////////////////////////////////////////////////////////////////////
		#region Universal storage operations

		/// <summary>
		/// Sets the specified item.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="item">Item name</param>
		/// <param name="val">Item value</param>
		public static void Set<T>(string section, string item, T val)
		{
			try
			{
				// Unknown sections are created when they are first written.
				if(!_storage.Contains(section))
					_storage.Add(section, new Hashtable());
				Hashtable sect = _storage[section] as Hashtable;
				if(sect == null)
				{
					sect = new Hashtable();
					_storage[section] = sect;
				}
				if(sect.Contains(item))
					sect[item] = val;
				else
					sect.Add(item, val);
			}
			catch(Exception e)
			{
				if(Stat.isDebug) Debug.LogError("Reg.Set(" + section + ", " + item + ", " + val.ToString() + ") error: " + e.Message);
			}
		}

		/// <summary>
		/// Merges the specified section.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="val">New values</param>
		public static void SetSection(string section, Hashtable val)
		{
			try
			{
				// Keys are merged into the existing table, which keeps references held by other
				// code valid. Keys absent from val are left untouched.
				if(_storage.Contains(section))
				{
					Hashtable sect = _storage[section] as Hashtable;
					if(sect != null)
					{
						foreach(object i in val.Keys)
						{
							if(sect.Contains(i))
								sect[i] = val[i];
							else
								sect.Add(i, val[i]);
						}
					}
					else
						_storage[section] = val;
				}
				else
					_storage.Add(section, val);
			}
			catch(Exception e)
			{
				if(Stat.isDebug) Debug.LogError("Reg.SetSection(" + section + ", " + val.ToString() + ") error: " + e.Message);
			}
		}

		/// <summary>
		/// Unsafe replaces the specified section without dispose saved values.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="val">New values</param>
		public static void SetSectionUnsafe(string section, Hashtable val)
		{
			try
			{
				if(_storage.Contains(section))
				{
					Hashtable ht = _storage[section] as Hashtable;
					// If the stored value is not a Hashtable, ht is null here and the call throws,
					// so the section is neither removed nor replaced.
					ht.ClearRecursive();
					_storage.Remove(section);
				}
				_storage.Add(section, val);
			}
			catch(Exception e)
			{
				if(Stat.isDebug) Debug.LogError("Reg.SetSectionUnsafe(" + section + ", " + val.ToString() + ") error: " + e.Message);
			}
		}
		
		/// <summary>
		/// Sets the cheat mode option.
		/// </summary>
		/// <param name="mode">Turn mode on or off</param>
		public static void SetCheatMode(bool mode)
		{
			Set("COMMON", "CheatMode", mode);
		}
		
		/// <summary>
		/// Sets the edit mode option.
		/// </summary>
		/// <param name="mode">Turn mode on or off</param>
		public static void SetEditMode(bool mode)
		{
			Set("COMMON", "EditMode", mode);
		}

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		/// <param name="section">Section name</param>
		/// <param name="item">Item name</param>
		public static void Del(string section, string item)
		{
			try
			{
				// A missing section gives null, and the call does nothing.
				Hashtable sect = _storage[section] as Hashtable;
				if(sect != null && sect.Contains(item))
				{
					// Stored Unity objects are destroyed, not just unlinked, so removing the
					// Camera entry destroys the camera. For non-Unity values the cast yields null.
					Destroy(sect[item] as UnityEngine.Object);
					sect.Remove(item);
				}
			}
			catch(Exception e)
			{
				if(Stat.isDebug) Debug.LogError("Reg.Del(" + section + ", " + item + ") error: " + e.Message);
			}
		}

		/// <summary>
		/// Removes the specified section.
		/// </summary>
		/// <param name="section">Section name</param>
		public static void DelSection(string section)
		{
			try
			{
				Hashtable sect = _storage[section] as Hashtable;
				if(sect != null)
				{
					// Keys are copied first because Del removes entries, and enumerating the live
					// key collection would then throw. Non-string keys make this cast throw.
					string[] del = new string[sect.Count];
					sect.Keys.CopyTo(del, 0);
					foreach(string i in del)
						Del(section, i);
					sect.Clear();
					del = null;
					_storage.Remove(section);
				}
			}
			catch(Exception e)
			{
				if(Stat.isDebug) Debug.LogError("Reg.DelSection(" + section + ") error: " + e.Message);
			}
		}

		#endregion
	}
}
