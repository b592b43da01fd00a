using System.Collections;
using ObteRia;
using UnityEngine;

/// <summary>
/// One asset bundle: its name, the load and the result (err is null on success).
/// </summary>
public class BundleLoadParams
{
	public string name;
	public string url;
	public WWW www;
	public AssetBundle bundle;
	public string err;
	public int size;			// compressed size in bytes

	/// <summary>
	/// Bundle [app path]/Load/Bundles/[name].unity3d
	/// </summary>
	public static BundleLoadParams Create(string name)
	{
		BundleLoadParams blp = new BundleLoadParams();
		blp.name = name;
		blp.url = "file://" + PathUtils.GetAppPath() + "/Load/Bundles/" + name + ".unity3d";
		return blp;
	}
}

/// <summary>
/// Loads the asset bundles of the windows.
/// </summary>
public class BundleMgr : MonoBehaviour
{
	static BundleMgr _instance;

	public static BundleMgr GetInstance()
	{
		if (_instance == null)
			_instance = new GameObject("BundleMgr").AddComponent<BundleMgr>();
		return _instance;
	}

	/// <summary>
	/// Loads the bundle of blp (a coroutine) and fills blp.www, bundle, err and size.
	/// </summary>
	public IEnumerator Load(BundleLoadParams blp)
	{
		blp.www = new WWW(blp.url);
		yield return blp.www;
		blp.err = blp.www.error;
		if (blp.err != null)
		{
			if (Stat.isDebug) Debug.LogError("Bundle " + blp.name + " not loaded: " + blp.err);
			yield break;
		}
		blp.bundle = blp.www.assetBundle;
		blp.size = blp.www.size;
		if (Stat.isDebug) Debug.Log("Bundle " + blp.name + " loaded");
	}
}
