using UnityEngine;

using ObteRia;

/// <summary>
/// New player window: "CreatePlayer" makes a player of the name typed in the control "Name" in the
/// first free slot, makes it active and runs the window's "Created" actions.
/// </summary>
public class ProfileNewActions : MonoBehaviour
{
	BaseWindowControl _windowControl;

	void OnEnable()
	{
		Msg.AddListener(gameObject, "CreatePlayer", CreatePlayer);
	}

	void OnDisable()
	{
		Msg.RemoveListener(gameObject, "CreatePlayer", CreatePlayer);
	}

	void Awake()
	{
		_windowControl = gameObject.GetComponent<BaseWindowControl>();
	}

	/// <summary>
	/// Action: "CreatePlayer". An empty or taken name, or no free slot, creates nothing.
	/// </summary>
	void CreatePlayer(object paramHash)
	{
		TextInputInterfaceControl input = (TextInputInterfaceControl)_windowControl.GetInterfaceControl("Name");
		string name = input.inputText;
		int slot = -1;
		for (int i = 0; i < Plr.names.Length && slot == -1; i++)
		{
			if (string.IsNullOrEmpty(Plr.names[i]))
			{
				slot = i;
			}
		}
		if (name == string.Empty || slot == -1 || Plr.IsDouble(name))
		{
			if (Stat.isDebug) Debug.Log("Player [" + name + "] not created");
			SoundMgr.PlaySound(null, "No");
			return;
		}
		if (Plr.Create(name, slot) && Plr.ChangeActive(slot, true))
		{
			input.inputText = string.Empty;
			input.UpdateText();
			_windowControl.CallAction("Created");
		}
	}
}
