using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Single copy of the game.
/// </summary>
public static class Sys
{
	/// <summary>
	/// The running copy of the game: this process, or the copy found running by CheckDouble.
	/// </summary>
	public static Process actualProcess;

	/// <summary>
	/// Checks whether another copy of this game (the same game folder) is running. The running copy
	/// writes its process id to a file in the temp folder named after the game folder.
	/// </summary>
	/// <returns>true when another copy runs; actualProcess is then that copy</returns>
	public static bool CheckDouble()
	{
		actualProcess = Process.GetCurrentProcess();
		string file = Path.Combine(Path.GetTempPath(), "ObteRia" + Regex.Replace(PathUtils.GetAppPath(), "[^A-Za-z0-9]", "_") + ".pid");
		int id;
		if (File.Exists(file) && int.TryParse(File.ReadAllText(file), out id) && id != actualProcess.Id)
		{
			try
			{
				Process other = Process.GetProcessById(id);
				if (!other.HasExited && other.ProcessName == actualProcess.ProcessName)
				{
					actualProcess = other;
					return true;
				}
			}
			catch (ArgumentException)
			{
				// That copy is no longer running.
			}
		}
		File.WriteAllText(file, actualProcess.Id.ToString());
		return false;
	}
}
