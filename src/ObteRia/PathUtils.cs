using System.IO;
using UnityEngine;

/// <summary>
/// Paths of the installed game.
/// </summary>
public static class PathUtils
{
	/// <summary>
	/// The game folder: the parent of the data folder. It holds Load/.
	/// </summary>
	public static string GetAppPath()
	{
		return Path.GetDirectoryName(Application.dataPath.TrimEnd('/', '\\')).Replace('\\', '/');
	}

	/// <summary>
	/// The data folder (Application.dataPath).
	/// </summary>
	public static string GetDataPath()
	{
		return Application.dataPath;
	}
}
