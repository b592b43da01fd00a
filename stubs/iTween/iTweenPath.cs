// Stand-in for iTween's path component: a named list of nodes that iTween.GetPath finds by name.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();

	static readonly List<iTweenPath> live = new List<iTweenPath>();

	void OnEnable()
	{
		live.Add(this);
	}

	void OnDisable()
	{
		live.Remove(this);
	}

	// The nodes of the enabled path with that name, or null when there is none.
	public static Vector3[] GetPath(string requestedName)
	{
		foreach (iTweenPath p in live)
			if (p.pathName == requestedName)
				return p.nodes.ToArray();
		return null;
	}
}
