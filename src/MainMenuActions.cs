/*
 * Handles the main-menu actions. It sends the Play command to the right window based on the
 * player's registry values, prepares that window in advance, shows the welcome line, and opens
 * profile creation when no player is active. GetGameplayEnter picks the target: Difficulty on a
 * first run, ConfirmReplay when Finish is 1, and otherwise the last window stored for the player.
 */
using UnityEngine;

using ObteRia;

using System;
using System.Collections;

using Hashtable = System.Collections.Hashtable;

public class MainMenuActions : MonoBehaviour // Главное меню
{
    BaseWindowControl _windowControl;
	GameObject _objTextName;

    private WindowMgr _windowMgr;
	
	void OnEnable ()
    {
        Msg.AddListener(gameObject, "StartGameplay", StartGameplay);
        Msg.AddListener(gameObject, "SetWelcomePlayer", SetWelcomePlayer);

        Msg.AddListener(gameObject, "PreparePlayTransition", PreparePlayTransition);
        Msg.AddListener(gameObject, "CheckProfileNew", CheckProfileNew);
	}
	void OnDisable ()
    {
        Msg.RemoveListener(gameObject, "StartGameplay", StartGameplay);
        Msg.RemoveListener(gameObject, "SetWelcomePlayer", SetWelcomePlayer);

        Msg.RemoveListener(gameObject, "PreparePlayTransition", PreparePlayTransition);
        Msg.RemoveListener(gameObject, "CheckProfileNew", CheckProfileNew);
	}

	public void Awake () 
    {
        _windowControl = this.gameObject.GetComponent<BaseWindowControl>();
        _objTextName = _windowControl.iTextObjects["Helpers/textPlayer"];

	    _windowMgr = WindowMgr.GetInstance();

        // On a first run, the ProfileNew window is queued for preparation ahead of time.
        bool firstRun = Reg.Get<bool>("PLAYER", "FirstRun");
        if (firstRun == true)
        {
            _windowControl.AddJumpPrepare("ProfileNew");
        }
	}

    /// <summary>
    /// FirstRun true overrides Finish entirely. With FirstRun false, Finish 1 gives ConfirmReplay
    /// and any other value the stored LastWindow name.
    /// </summary>
    static string GetGameplayEnter()
    {
		string result = "";
	    bool firstRun = Reg.Get<bool>("PLAYER", "FirstRun");
		int finish = Reg.Get<int>("PLAYER","Finish");
		if (Stat.isDebug)Debug.Log("Fin: " + finish + " FR:" + firstRun);
	    if (firstRun == true)
	    {
		    result = "Difficulty";
	    }
	    else
	    {
			switch(finish)
			{
				case 1:
					result = "ConfirmReplay";
					break;
				default:
					result = Reg.Get<string>("PLAYER","LastWindow");
					break;
			}
			
	    }
		return result;
    }


    void StartGameplay(object paramHash)
    {
        string enter = GetGameplayEnter();
        _windowMgr.Show(enter, false);
    }

    /// <summary>
    /// Prepares the gameplay entry window in advance, and for a returning player the Console window
    /// as well, both as jumps and through WindowMgr.
    /// </summary>
    void PreparePlayTransition(object paramHash)
    {
        string enter = GetGameplayEnter();
        bool firstRun = Reg.Get<bool>("PLAYER", "FirstRun");
        if (firstRun == true)
        {
            this._windowControl.AddJumpPrepare(enter);
            WindowMgr.GetInstance().Prepare(enter, false);
        }
        else
        {
            this._windowControl.AddJumpPrepare(enter);
            this._windowControl.AddJumpPrepare("Console");
            WindowMgr.GetInstance().Prepare(enter, false);
            WindowMgr.GetInstance().Prepare("Console", false);
        }
    }
	
	/// <summary>
    /// Action: "SetWelcomePlayer"
    /// </summary>
    void SetWelcomePlayer(object paramHash)
    {
		
	    // An empty active name falls back to the localized default player name.
	    string playerName = Plr.GetActive();
		if (playerName == string.Empty)
		{
			playerName = Reg.GetText("CommonTexts","DefaultPlayerName");
		}
		string welcome = Reg.GetText("MainMenu","Welcome") + " " + playerName;
		if (welcome != string.Empty)
		{
			_objTextName.SpriteTextSet(welcome);
			_objTextName.SpriteTextVertexAlpha(1);
		}
		else
		{
			if (Stat.isDebug)Debug.LogError("Text not initialized for GO " + _objTextName.name,_objTextName);
		}
    }

    /// <summary>
    /// Action: "CheckProfileNew"
    /// </summary>
    void CheckProfileNew(object paramHash)
    {
        // ProfileNew opens only when no active profile name exists, whether null or empty.
        string plr = Plr.GetActive();
        if (string.IsNullOrEmpty(plr))
        {
            if (Stat.isDebug) Debug.Log("Not found player profiles. Create new.");
            this._windowMgr.Show("ProfileNew", false);
        }
    }
}
