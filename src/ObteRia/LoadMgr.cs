using System.Collections;
using UnityEngine;

/// <summary>
/// One download: its url, the WWW and the result (err is null on success).
/// </summary>
public class LoadParams
{
	public string url;
	public WWW www;
	public string err;

	public static LoadParams Create(string url)
	{
		LoadParams lp = new LoadParams();
		lp.url = url;
		return lp;
	}
}

/// <summary>
/// Loads files through WWW. The methods are coroutines for the caller to run.
/// </summary>
public class LoadMgr
{
	static LoadMgr _instance;

	public static LoadMgr GetInstance()
	{
		if (_instance == null)
			_instance = new LoadMgr();
		return _instance;
	}

	/// <summary>
	/// Loads lp.url and waits until it is done.
	/// </summary>
	public IEnumerator LoadWWW(LoadParams lp)
	{
		lp.www = new WWW(lp.url);
		yield return lp.www;
		lp.err = lp.www.error;
	}

	/// <summary>
	/// Starts a load that is waited for later with WaitWWW.
	/// </summary>
	public IEnumerator StartWWW(LoadParams lp)
	{
		return LoadWWW(lp);
	}

	/// <summary>
	/// Waits for a load started with StartWWW; nothing to wait for when lp is null.
	/// </summary>
	public IEnumerator WaitWWW(LoadParams lp)
	{
		if (lp == null || lp.www == null)
			yield break;
		yield return lp.www;
		lp.err = lp.www.error;
	}
}
