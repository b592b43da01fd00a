using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine;

/// <summary>
/// The player's inventory: item names in SHARED section "Inventory", item "Objects", saved with the shared profile.
/// </summary>
public class InventoryMgr : MonoBehaviour
{
	static InventoryMgr _instance;

	public static InventoryMgr GetInstance()
	{
		if (_instance == null)
			_instance = new GameObject("InventoryMgr").AddComponent<InventoryMgr>();
		return _instance;
	}

	/// <summary>
	/// A new list of the item names, in the order they were added.
	/// </summary>
	public static List<string> GetObjectList()
	{
		List<string> list = new List<string>();
		ArrayList items = Reg.GetShared<ArrayList>("Inventory", "Objects");
		if (items != null)
		{
			foreach (object item in items)
				list.Add((string)item);
		}
		return list;
	}

	public static bool Has(string name)
	{
		ArrayList items = Reg.GetShared<ArrayList>("Inventory", "Objects");
		return items != null && items.Contains(name);
	}

	public static void Add(string name)
	{
		if (Has(name))
			return;
		Reg.SetSharedToArray<string>("Inventory", "Objects", name);
		Plr.SaveShared();
		if (Stat.isDebug) Debug.Log("Inventory: " + name + " added");
	}

	public static void Remove(string name)
	{
		ArrayList items = Reg.GetShared<ArrayList>("Inventory", "Objects");
		if (items == null || !items.Contains(name))
			return;
		items.Remove(name);
		Plr.SaveShared();
		if (Stat.isDebug) Debug.Log("Inventory: " + name + " removed");
	}
}
