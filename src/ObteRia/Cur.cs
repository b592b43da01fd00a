using UnityEngine;

/// <summary>
/// The mouse cursor: its type, its world position and the object it carries.
/// </summary>
public static class Cur
{
	public enum Types
	{
		Default,
		Hand,
		Penalty
	}

	static string _type = Types.Default.ToString();
	static GameObject _plugged;

	/// <summary>
	/// World position of the mouse (z = 0).
	/// </summary>
	public static Vector3 worldPos
	{
		get
		{
			Camera cam = Camera.main;
			Vector3 pos = cam != null ? cam.ScreenToWorldPoint(Input.mousePosition) : Input.mousePosition;
			pos.z = 0f;
			return pos;
		}
	}

	/// <summary>
	/// Custom cursor: the system cursor is hidden (size, the image's size, is not used); else the system one.
	/// </summary>
	public static void Init(bool custom, Vector2 size)
	{
		Screen.showCursor = !custom;
		Set(Types.Default);
	}

	public static void Set(Types type)
	{
		Set(type.ToString());
	}

	/// <summary>
	/// Sets the cursor type by name (Default, Hand, or a type named in a control config).
	/// </summary>
	public static void Set(string type)
	{
		_type = type;
	}

	/// <summary>
	/// Penalty cursor after a wrong click; the next Set replaces it.
	/// </summary>
	public static void Penalty()
	{
		Set(Types.Penalty);
	}

	/// <summary>
	/// The cursor carries go (it follows the mouse); null releases the carried object.
	/// </summary>
	public static void PlugObject(GameObject go)
	{
		if (_plugged != null)
		{
			Follower f = _plugged.GetComponent<Follower>();
			if (f != null)
			{
				f.enabled = false;
				Object.Destroy(f);
			}
		}
		_plugged = go;
		if (go != null)
			go.AddComponent<Follower>();
	}

	/// <summary>
	/// The carried object, or null.
	/// </summary>
	public static GameObject GetPlugObject()
	{
		return _plugged != null ? _plugged : null;
	}

	/// <summary>
	/// Name of the carried object; empty when nothing is carried.
	/// </summary>
	public static string GetPlugObjectName()
	{
		return _plugged != null ? _plugged.name : string.Empty;
	}

	/// <summary>
	/// Moves the carried object with the mouse, keeping its z.
	/// </summary>
	public class Follower : MonoBehaviour
	{
		void Update()
		{
			Vector3 pos = worldPos;
			pos.z = transform.position.z;
			transform.position = pos;
		}
	}
}
