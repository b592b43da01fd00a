using System.IO;
using System.Collections;
using UnityEngine;

namespace ObteRia {
	/// <summary>
	/// Player registration class for ELVINEX Core
	/// </summary>
	public class Plr : MonoBehaviour {
		/// <summary>
		/// Player registry
		/// </summary>
		private static Hashtable _hash;
		/// <summary>
		/// Path to player profiles
		/// </summary>
		public static string path;
		/// <summary>
		/// Path to configuration profile
		/// </summary>
		public static string pathConfig;
		/// <summary>
		/// Initialization flag
		/// </summary>
		private static bool _isInitialized;
		/// <summary>
		/// List of player files
		/// </summary>
		private static string[] _files;
		/// <summary>
		/// Current player index
		/// </summary>
		public static int idx = -1;
		/// <summary>
		/// List of number names players
		/// </summary>
		public static string[] names;
		/// <summary>
		/// Maximum available number of players
		/// </summary>
		public static int max;
		/// <summary>
		/// Extend the game mode is on?
		/// </summary>
		public static bool inCE = false;
		
		/* Initialize player registry */
		public static void Init() {
			// Runs once per process; later calls are ignored even if settings change.
			if (!_isInitialized) 
			{
				_hash = new Hashtable();
				
				SetPathConfig();
				
				path = pathConfig + "/Players";
				
				// max must be read before GetList, because ClearNames sizes the names array from
				// it.
				max = Reg.Get<int>("SETTINGS", "MaxPlayers");
				
				//Check dir "Player"
				if (!Directory.Exists(path)) 
				{
					Directory.CreateDirectory(path);
				}
				
				// Returns true when at least one player file was parsed, not necessarily one that
				// is active; LoadActive then fails if no file carried the "_" mark.
				bool isNames = GetList();
				
				if(isNames) 
				{
					LoadActive();
					LoadShared();
					LoadObjects();
				} 
				else 
				{
					// With no player files, the tables come from the bundled templates and nothing
					// is tied to a slot.
					LoadStandartActive();
					LoadStandartShared();
					LoadStandartObjects();
				}
				
				_isInitialized = true;
			}
		}
		
		
		/* Switch Extend Game Mode*/
		public static void SetCE(bool ce) {
			if(ce)
			{
				// Switching only happens with an active player and when not already in extended
				// mode; otherwise the call does nothing.
				if(idx != -1 && !inCE) {
					//switch from STANDART
					
					//Save all
					SaveActive();
					// Tables must be saved before path changes, since SaveActive and SaveObjects
					// build their file paths from path.
					SaveObjects();
					
					//Unload to next path!
					WindowMgr.UnloadLocations();
					
					//!Change dir
					path = pathConfig + "/PlayersCE";
					//Check dir
					if (!Directory.Exists(path)) 
					{
						Directory.CreateDirectory(path);
					}
					
					// Uses the same slot number and encoded name as the standard profile, so the
					// extended profile pairs with it by file name.
					string fileName = (idx+1) + "_" + NameToFile(names[idx]);
					string srcPathCustom = path + "/" + fileName + ".xml";
					string srcPathCustomActive = path + "/_" + fileName + ".xml";
					
					//Copy Standart Player.xml from Resources - IF no exist in PlayersCE!
					if(!File.Exists(srcPathCustom) && !File.Exists(srcPathCustomActive)) {
						string filePath = PList.Url("PlayerCE");
						File.Copy(filePath, srcPathCustom, true);
					}
					
					//Create tables
					string newDir = path + "/" + (idx+1);
					// Tables are created only for a new slot folder; an existing folder keeps its
					// Shared and Objects.
					if (!Directory.Exists(newDir)) 
					{
						Directory.CreateDirectory(newDir);
						
						//SHARED Copy
						string filePathShared = PList.Url("Shared");
						string destPathShared = newDir + "/Shared.xml";
						File.Copy (filePathShared, destPathShared, true);
						// Clears the in-memory shared section so the following load takes the
						// freshly copied table.
						Reg.DelSection("SHARED");
						
						//OBJECTS Copy
						string filePathObjects = PList.Url("Objects");
						string destPathObjects = newDir + "/Objects.xml";
						File.Copy (filePathObjects, destPathObjects, true);
					}
					
					//Mark file as active
					if(!File.Exists(srcPathCustomActive) && File.Exists(srcPathCustom)) {
						NameActive(idx,true);
					}
					
					//load tables!
					LoadShared();
					LoadObjects();
					LoadActive(); //other load!
										
					inCE = true;
				}
			}
			else
			{
				if(inCE) {
					//switch from CE !
					
					//Save all
					SaveActive();
					SaveObjects();
				
					//Unload to next path!
					WindowMgr.UnloadLocations();
					
					// No folders or files are created here, as the standard profiles already exist
					// from before the switch.
					path = pathConfig + "/Players";
					
					//load tables!
					LoadShared();
					LoadObjects();
					LoadActive(); //other load!
					
					inCE = false;
				}
			}
		}
		
		
		
		/// <summary>
		/// Get list of active players and read player registry from them
		/// </summary>
		/// <returns></returns>
		private static bool GetList() {
			bool isActive = false;
			// Scans only the current path, so which folder Init reads depends on path having been
			// set just before.
			_files = Directory.GetFiles(path, "*.xml");
			ClearNames();
			
			//Once a player file is found, the flag stays set while the rest are read
			for(int i=0; i<_files.Length; i++)
			{
				// Once any player file matched, further results are ignored, but FileToList must
				// still run for every file so all slot names get filled.
				if(isActive) {
					FileToList(i);
				}
				else {
					isActive = FileToList(i);
				}
			}
			return isActive;
		}
		
		/// <summary>
		/// Clear list players, set maximum player index
		/// </summary>
		private static void ClearNames() 
		{
			idx = -1;
			names = new string[max];
		}
		
		/// <summary>
		/// Convert a file to a list of players
		/// </summary>
		/// <returns></returns>
		private static bool FileToList(int index) {
			
			bool isActive = false;
			
			//Get name without path and extension
			_files[index] = Path.GetFileNameWithoutExtension(_files[index]);
			
			//check active
			if(_files[index][0] == "_"[0])
			{
				isActive = true;
				
				//clean mark of active
				_files[index] = _files[index].Substring(1);
			}
			
			//Player file name: "<number>_<encoded name>"
			if(_files[index][1] == "_"[0])
			{
				// Convert.ToInt32 throws on a non-digit first character, which aborts the whole
				// scan in GetList.
				int numberName = System.Convert.ToInt32 (_files[index].Substring(0,1));
				if (numberName > 0 && numberName <= max) 
				{
					//Only the first active file sets the active player, others are deactivated
					if(isActive) {
						// The first active file seen wins; later active files are renamed back to
						// inactive so only one "_" file remains.
						if(idx == -1){
							idx = numberName - 1;
						} else {
							isActive = false; //deactivate player
							// FileActive renames using _files[index], which at this point has
							// already lost its "_" prefix.
							FileActive(index, false);
						}
					}
				}
				else
				{
					// A slot outside 1..max belongs to no player: the file is skipped.
					return false;
				}
				// Strips the "<digit>_" prefix, leaving only the hex-encoded name for FileToName.
				_files[index] = _files[index].Substring(2);
				names[numberName-1] = FileToName(_files[index]);
				
				if(Stat.isDebug) {
					Debug.Log("Player " + numberName + ": " + names[numberName-1] + " active: " + isActive);
				}
				
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Convert a name from a file to a name for the player
		/// </summary>
		/// <param name="filename">Name File</param>
		/// <returns></returns>
		private static string FileToName(string filename) {
			string playername = string.Empty;
			// Each character is stored as four hex digits, so a 12-character file name yields 3
			// characters; a length not divisible by 4 yields an empty name.
			int length = (int)(filename.Length*0.25f);
			int ver = filename.Length % 4;
			
			if(ver == 0)
			{
				for(int i=0; i<length; i++) 
				{
					//take 4 hex digits of one character
					string buff = filename.Substring(i*4, 4);
					//convert to a number
					int ch = System.Convert.ToUInt16(buff, 16);
					//convert to a character and append to the name
					playername = playername + System.Convert.ToChar(ch);
				}
			}
			
			return playername;
		}
		
		/// <summary>
		/// Activating / deactivating file index file list
		/// </summary>
		/// <param name="index">index of the file in the file list</param>
		/// <param name="active">Active</param>
		private static void FileActive(int index, bool active) {
			if (_files[index] != null) 
			{				
				//var file
				string fileName = _files[index];
				
				try 
				{
					if (active) {
						// Directory.Move is used to rename files; failures, such as a missing
						// source, are only logged in debug builds.
						Directory.Move(path + "/" + fileName + ".xml", path + "/_" + fileName + ".xml");
					} else {
						Directory.Move(path + "/_" + fileName + ".xml", path + "/" + fileName + ".xml");
					}
				}
				catch (System.Exception exc){
					if(Stat.isDebug) {
						Debug.LogError(exc);
					}
				}
			}
		}
		
		/* Create new player*/
		/// <summary>
		/// Create file player profile on the specified index
		/// </summary>
		/// <param name="username">Player name</param>
		/// <param name="index">number in the list are available for access players</param>
		/// <returns></returns>
		public static bool Create(string username, int index) {
			if(index != -1) {
				// A slot is taken only when its name is empty; an index outside 0..max-1 throws
				// rather than returning false.
				if(string.IsNullOrEmpty(names[index])) {
					
					string fileName = (index+1) + "_" + NameToFile(username);
					string filePath = path + "/" + fileName + ".xml";
					
					//Copy player template into the players folder
					string srcPath = PList.Url("Player");
					File.Copy (srcPath, filePath, true);
					names[index] = username;
					
					//Create new table for player
					if(Directory.Exists(path + "/" + (index+1)))
						Directory.Delete(path + "/" + (index+1), true);
					
					Directory.CreateDirectory(path + "/" + (index+1));
					
					//SHARED Copy
					string filePathShared = PList.Url("Shared");
					string destPathShared = path + "/" + (index+1) + "/" + "Shared.xml";
					File.Copy (filePathShared, destPathShared, true);
					Reg.DelSection("SHARED");
				
					//OBJECTS Copy
					string filePathObjects = PList.Url("Objects");
					string destPathObjects = path + "/" + (index+1) + "/" + "Objects.xml";
					File.Copy (filePathObjects, destPathObjects, true);
					
					if(Stat.isDebug) {
						Debug.Log("Player: " + username + " created");
					}
					return true;
				}
				else
				{
					if(Stat.isDebug) {
						Debug.LogError("Player " + username + " not saved, slot " + index + " is not empty");
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Convert player's name to the name of the file profile
		/// </summary>
		/// <param name="playername"></param>
		/// <returns></returns>
		private static string NameToFile(string playername) {
			string filename = string.Empty;
			
			// Converting characters to hex
			for(int i=0; i<playername.Length; i++) {
				// "{0,4:X}" right-aligns the UTF-16 code in width 4, so 'A' (65) becomes "  41"
				// and then "0041" after the space replacement below; every char becomes exactly
				// four digits, which FileToName relies on.
				filename += string.Format("{0,4:X}", System.Convert.ToUInt16(playername[i]));
			}
			
			// replace padding spaces with 0
			filename =  filename.Replace(" ", "0");
			
			return filename;
		}
		
		/* Change Active Player */
		/// <summary>
		/// Change active player
		/// </summary>
		/// <param name="index">player index</param>
		/// <param name="save">flag: save the current character before changing</param>
		public static bool ChangeActive(int index, bool save) {
			// The previous player's file loses its active mark first, so only one file keeps the
			// "_" prefix.
			if(idx != -1) {
				if(save) {
					SaveActive();
					SaveObjects();
				}
				NameActive(idx, false);
			}	
			NameActive(index, true);
			// idx must be set before the loads, since LoadPlist and LoadActive build their paths
			// from it.
			idx = index;
			
			LoadShared();
			LoadObjects();
				
			return LoadActive();
		}
		
		/// <summary>
		/// Save active player
		/// </summary>
		public static bool SaveActive() {
			if(idx == -1) {
				if(Stat.isDebug) {
					Debug.LogError("Active player not found");
				}
				return false;
			} 
			
			_hash = Reg.GetSection("PLAYER");
			// Writes to the "_" prefixed name, which assumes this player's file is currently
			// marked active.
			string error = PList.Save(path + "/_" + (idx+1) + "_" + NameToFile(names[idx]) + ".xml", _hash, false);
			if (error == string.Empty)
			{
				return true;
			} 
			else 
			{
				Debug.LogError("Player " + names[idx] + " not saved: " + error);
				return false;
			}
		}
		
		
		/// <summary>
		/// Returns null when no player is active or the file fails to load, so callers keep their
		/// current section.
		/// </summary>
		private static Hashtable LoadPlist(string plistName) {
			
			if(idx != -1) {
				Hashtable tmp = new Hashtable();
				
				string filePath = path+"/"+(idx+1)+"/"+plistName+".xml";
				
				string error = PList.Load(filePath, tmp);
				if (error == string.Empty)
				{
					return tmp;
				} 
				else
				{
					if(Stat.isDebug) {
						Debug.LogError("Plist [" + plistName + "] not loaded: " + error);
					}
					return null;
				}
			} 
			
			if(Stat.isDebug) {
				Debug.LogError("Player not found. Try load plist [" + plistName + "]");
			}
			return null;
		}
		
		public static bool SavePlist(string plistName, Hashtable plistHash) {
			if(idx != -1) {
				string path_plist = path+"/"+(idx+1)+"/"+plistName+".xml";
				string error = PList.Save(path_plist, plistHash, false);
				if (error == string.Empty)
				{
					return true;
				} 
				else
				{
					if(Stat.isDebug) {
						Debug.LogError("Plist [" + plistName + "] not saved: " + error);
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Activating / deactivating player profile file
		/// </summary>
		/// <param name="index">player index</param>
		/// <param name="active">activate or deactivate prefix</param>
		private static void NameActive(int index, bool active) {
			if(!string.IsNullOrEmpty(names[index])) {
				string fileName = (index+1) + "_" + NameToFile(names[index]);
				
				try 
				{
					if (active) {
						Directory.Move(path + "/" + fileName + ".xml", path + "/_" + fileName + ".xml");
					} else {
						Directory.Move(path + "/_" + fileName + ".xml", path + "/" + fileName + ".xml");
					}
				}
				catch (System.Exception exc){
					if(Stat.isDebug) {
						Debug.LogError(exc);
					}
				}
			}
		}
		

		/// <summary>
		/// Loading system profile configuration
		/// </summary>
		public static bool LoadConfig() 
		{
			SetPathConfig();

			string filePath = pathConfig + "/Config.xml"; 
			string error = string.Empty;
			Hashtable tmp = null;

			//Creating a configuration file, if it does not exist
			if(!File.Exists(filePath))
			{
				// A missing config is rebuilt from the template; its error decides the result
				// below.
				error = CreateConfig();
			}
			else
			{
				tmp = new Hashtable();
				
				//Loading the configuration file
				error = PList.Load(filePath, tmp);
				if (error == string.Empty)
				{
					Reg.SetSection("CONFIG", tmp);
					
					//Check version
					if(!CheckConfigVersion()) {
						if(Stat.isDebug) {
							Debug.Log("Config from another build. Create new");
						}
						// The result of this recreate is ignored; success is reported from the
						// earlier load.
						CreateConfig();
					}
				}
			}
			
			if (error == string.Empty) {
				if(Stat.isDebug) {
					Debug.Log("Config profile loaded");
				}
				return true;
			} 

			Debug.LogError("Unable to open Config profile: " + error);
			return false;
		}
		
		/// <summary>
		/// Create a system profile configuration
		/// </summary>
		/// <returns></returns>
		private static string CreateConfig() {
			string error = Reg.Load("CONFIG", PList.Url("Config")); //Read from Resource
			Reg.Set<string>("CONFIG", "Build", Reg.Get<string>("SETTINGS", "Build"));
			SaveConfig();
			
			return error;
		}

		/// <summary>
		/// Save system configuration profile
		/// </summary>
		/// <returns></returns>
		public static bool SaveConfig() {
			Hashtable settings = Reg.GetSection("CONFIG");
			string error = PList.Save(pathConfig + "/Config.xml", settings, false);
			if (error == string.Empty) {
				if(Stat.isDebug) {
					Debug.Log("Config saved");
				}
				return true;
			} 
			Debug.LogError("Config profile not saved: " + error);
			return false;
		}
		
		/// <summary>
		/// Проверка версии Config, если отличается, переименовываем папку player 
		/// + добавляем версию и используем чистую конфигурацию
		/// </summary>
		/// <returns>The version.</returns>
		private static bool CheckConfigVersion() {
			string v1 = Reg.Get<string>("SETTINGS", "Build");
			string v2 = Reg.Get<string>("CONFIG", "Build");
			// A config with no "Build" entry never matches a set build, so it is always replaced.
			if(v1 == v2) {
				return true;
			} else {	
				if(Stat.isDebug) {
					if(string.IsNullOrEmpty(v2)) {
						// Gives the renamed folder a suffix even when the old config had no build
						// number.
						v2 = "0.00";
					}
					//Keep old profiles under the previous build number
					Directory.Move(pathConfig + "/Players", pathConfig + "/Players." + v2);
				} else {
					//Delete
					Directory.Delete(pathConfig + "/Players", true);
				}
			}
			return false;
		}
		
		
		/// <summary>
		/// Set path to configuration profile
		/// </summary>

		private static void SetPathConfig() {
			// The path is built only once; later changes to the settings do not move it.
			if(string.IsNullOrEmpty(pathConfig)) {
				//<userName>\AppData\Roaming\<Company>\<Game>
				pathConfig = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) 
								+ "/" + Reg.Get<string>("SETTINGS", "Company") + "/" + Reg.Get<string>("SETTINGS", "Game");
				
				if(Reg.Get<bool>("SETTINGS","Extend")) {
					pathConfig += "/CE";
				}
				
				if(Reg.Get<bool>("SETTINGS","Survey")) {
					pathConfig += "/Survey";
				}
			}
			
			//Check that the config directory exists
			if (!Directory.Exists(pathConfig)) 
			{
				Directory.CreateDirectory(pathConfig);
			}
		}
		

		/// <summary>
		/// Loading the profile activity Player
		/// </summary>
		private static bool LoadActive() 
		{
			if(idx == -1) {
				if(Stat.isDebug) {
					Debug.LogError("Active player not found");
				}
				return false;
			} 
			
			_hash = new Hashtable();
			
			string filePath = path+"/_"+(idx+1)+"_"+NameToFile(names[idx])+".xml";
			
			string error = PList.Load(filePath, _hash);
			if (error == string.Empty)
			{
				// Loads into the section without the checks SetSection may apply.
				Reg.SetSectionUnsafe("PLAYER", _hash);
				if(Stat.isDebug) {
					Debug.Log("Active player " + names[idx] + " profile loaded");
				}
				return true;
			} 
			else
			{
				Debug.LogError("Unable to open active player profile: " + error);
				return false;
			}
		}
		
		/// <summary>
		/// Loading shared profile
		/// </summary>
		/// <returns></returns>
		private static bool LoadShared() {
			//Check exist & Load
			Hashtable tmp = LoadPlist("Shared");	
			
			if(tmp != null) {
				Reg.SetSection("SHARED", tmp);
				return true;
			}
			
			return false;
		}

		private static bool LoadStandartActive() 
		{
			string error = Reg.Load("PLAYER", PList.Url("Player"));
			if (!string.IsNullOrEmpty(error))
			{
				if(Stat.isDebug) {
					Debug.LogError("Error load standart Player profile: " + error);
				}
				return false;
			} 
			
			return true;
		}
		
		/// <summary>
		/// Loading shared profile from Resources
		/// </summary>
		/// <returns></returns>
		private static bool LoadStandartShared() {
			string error = Reg.Load("SHARED", PList.Url("Shared"));
			if (!string.IsNullOrEmpty(error))
			{
				if(Stat.isDebug) {
					Debug.LogError("Error load standart Shared table: " + error);
				}
				return false;
			} 
			
			return true;
		}
		
		/// <summary>
		/// Save the shared profile
		/// </summary>
		/// <returns></returns>
		public static bool SaveShared() {
			Hashtable tmp = Reg.GetSection("SHARED");
			return SavePlist("Shared", tmp);
		}
		
		/// <summary>
		/// Uploading individual tables of objects
		/// </summary>
		public static bool LoadObjects() {
			//Check exist & Load
			Hashtable tmp = LoadPlist("Objects");	
			if(tmp != null) {
				Reg.SetSection("OBJECTS", tmp);
				return true;
			}
			
			return false;
		}		
		
		public static bool LoadStandartObjects() {
			string error = Reg.Load("OBJECTS", PList.Url("Objects"));
			if (!string.IsNullOrEmpty(error))
			{
				if(Stat.isDebug) {
					Debug.LogError("Error load standart Objects table: " + error);
				}
				return false;
			} 
			
			return true;
		}
		
		
		/// <summary>
		/// Saving individual tables of objects
		/// </summary>
		public static bool SaveObjects() {
			Hashtable tmp = Reg.GetSection("OBJECTS");
			return SavePlist("Objects", tmp);
		}
		
		/// <summary>
		/// Получение имени активного игрока
		/// </summary>
		/// <returns>The active.</returns>
		public static string GetActive() {
			if(idx != -1) {
				return names[idx];
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Delete active player
		/// </summary>
		public static bool Delete(bool ce = true) {
			if(Stat.isDebug) {
				Debug.Log("Delete active: " + idx + ". " + GetActive() + ". Delete CE: " + ce);
			}
			
			int last;
			bool foundOther = false;
			
			if(idx != -1) 
			{
				try 
				{
					// Both the active and inactive file forms are deleted, since File.Delete does
					// nothing for a missing file.
					File.Delete(path + "/_" + (idx+1) + "_" + NameToFile(names[idx]) + ".xml");
					File.Delete(path + "/" + (idx+1) + "_" + NameToFile(names[idx]) + ".xml");
					if(Directory.Exists(path + "/" + (idx+1)))
						Directory.Delete(path + "/" + (idx+1), true);
						
					if(ce) {
						// Removes the paired extended-mode profile, whose name uses the same slot
						// and encoding.
						if(File.Exists(pathConfig + "/" + "PlayersCE/_" + (idx+1) + "_" + NameToFile(names[idx]) + ".xml")) {
							File.Delete(pathConfig + "/" + "PlayersCE/_" + (idx+1) + "_" + NameToFile(names[idx]) + ".xml");
						}
						if(File.Exists(pathConfig + "/" + "PlayersCE/" + (idx+1) + "_" + NameToFile(names[idx]) + ".xml")) {
							File.Delete(pathConfig + "/" + "PlayersCE/" + (idx+1) + "_" + NameToFile(names[idx]) + ".xml");
						}
						if(Directory.Exists(pathConfig + "/" + "PlayersCE/" + (idx+1)))
							Directory.Delete(pathConfig + "/" + "PlayersCE/" + (idx+1), true);
					}
				}
				catch (System.Exception exc)
				{
					Debug.LogError(exc);
				}
				
				if(Stat.isDebug)
					Debug.Log("Player " + names[idx] + " destroyed. Delete CE: " + ce);
				
				// The name is cleared before the search so the deleted slot is not picked again.
				names[idx] = string.Empty;
				
				last = idx-1;
				// Prefers the nearest lower filled slot, then the nearest higher one; with none
				// left, no player is active.
				for (; last >=0; last--) 
				{
					if(!string.IsNullOrEmpty(names[last])) {
						foundOther = true;
						// No save here, as the deleted player's files are gone.
						ChangeActive(last, false);
						break;
					}
				}
				if(!foundOther) {
					last = idx+1;
					for (; last < max; last++) 
					{
						if(!string.IsNullOrEmpty(names[last])) {
							foundOther = true;
							ChangeActive(last, false);
							break;
						}
					}
				}
				
				if(!foundOther) {
					idx = -1;
				}
				
				return true;
			} 
			
			if(Stat.isDebug)
				Debug.LogError("Player " + GetActive() + " not found");
			return false;
		}
		
		/// <summary>
		/// Delete no active other player by index
		/// </summary>
		public static bool Delete(int idxPlayer, bool ce = true) {
			if(Stat.isDebug)
				Debug.Log("Delete " + idxPlayer + ". " + names[idxPlayer] + " active: " + idx + ". " + GetActive());
			
			int last;
			bool foundOther = false;
			
			// Deletion needs some active player, even when deleting a different slot.
			if(idx != -1) 
			{
				try 
				{
					File.Delete(path + "/_" + (idxPlayer+1) + "_" + NameToFile(names[idxPlayer]) + ".xml");
					File.Delete(path + "/" + (idxPlayer+1) + "_" + NameToFile(names[idxPlayer]) + ".xml");
					if(Directory.Exists(path + "/" + (idxPlayer+1)))
						Directory.Delete(path + "/" + (idxPlayer+1), true);
						
					if(ce) {
						if(File.Exists(pathConfig + "/" + "PlayersCE/_" + (idxPlayer+1) + "_" + NameToFile(names[idxPlayer]) + ".xml")) {
							File.Delete(pathConfig + "/" + "PlayersCE/_" + (idxPlayer+1) + "_" + NameToFile(names[idxPlayer]) + ".xml");
						}
						if(File.Exists(pathConfig + "/" + "PlayersCE/" + (idxPlayer+1) + "_" + NameToFile(names[idxPlayer]) + ".xml")) {
							File.Delete(pathConfig + "/" + "PlayersCE/" + (idxPlayer+1) + "_" + NameToFile(names[idxPlayer]) + ".xml");
						}
						if(Directory.Exists(pathConfig + "/" + "PlayersCE/" + (idxPlayer+1)))
							Directory.Delete(pathConfig + "/" + "PlayersCE/" + (idxPlayer+1), true);
					}
				}
				catch (System.Exception exc)
				{
					Debug.LogError(exc);
				}
				
				if(Stat.isDebug)
					Debug.Log("Player " + names[idxPlayer] + " destroyed");
				
				names[idxPlayer] = string.Empty;
				
				// Another player is picked only when the deleted slot was the active one.
				if(idx == idxPlayer) {
					last = idx-1;
					for (; last >=0; last--) 
					{
						if(!string.IsNullOrEmpty(names[last])) {
							foundOther = true;
							ChangeActive(last, false);
							break;
						}
					}
					if(!foundOther) {
						last = idx+1;
						for (; last < max; last++) 
						{
							if(!string.IsNullOrEmpty(names[last])) {
								foundOther = true;
								ChangeActive(last, false);
								break;
							}
						}
					}
					
					if(!foundOther) {
						idx = -1;
					}
				}
				
				return true;
			} 
			
			if(Stat.isDebug)
				Debug.LogError("Player " + GetActive() + " not found");
			return false;
		}
		
		/// <summary>
		/// Проверка существования имени
		/// </summary>
		/// <returns></returns>
		public static bool IsDouble(string playername) {
			for (int i=0; i<names.Length; i++)
			{
				// Case-insensitive, so "Bob" and "bob" count as the same name; empty slots match
				// an empty name.
				if(string.Compare(names[i], playername, true) == 0) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Проверка пустых имён
		/// </summary>
		/// <returns></returns>
		public static bool NamesIsEmpty() {
			for (int i=0; i<names.Length; i++)
			{
				if(!string.IsNullOrEmpty(names[i])) {
					return false;
				}
			}
			return true;
		}
	}
}
