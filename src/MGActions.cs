/*
 * Base class for mini-game windows: it handles the SetFromConfig and QuickSolve messages and
 * leaves the game rules to overrides of the Do* hooks. A restore reads the Solved flag from
 * Saved/MiniGame, lets DoSetFromConfig load the rest, then runs CheckSolve. CheckSolve asks
 * DoCheckSolve only while the game is unsolved and starts the final sequence once it is solved.
 * FinalMove runs at most once per instance: it blocks input, calls DoFinalMove, saves the solved
 * state and reports LocationSolved after timeBeforeLocationSolved seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ObteRia;

using UnityEngine;

using Hashtable = System.Collections.Hashtable;

public class MGActions : MonoBehaviour
{
    protected BaseWindowControl windowControl;

    [SerializeField]
    protected bool solved;

    [SerializeField]
    protected bool finalMoveStarted;

    [SerializeField]
    protected float timeBeforeLocationSolved = 2.0f;

    void OnEnable()
    {
        Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.AddListener("QuickSolve", QuickSolve);

        DoOnEnable();
    }

    void OnDisable()
    {
        Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.RemoveListener("QuickSolve", QuickSolve);

        DoOnDisable();
    }

    protected virtual void DoOnEnable()
    { }

    protected virtual void DoOnDisable()
    { }

    public void Awake()
    {
        windowControl = gameObject.GetComponent<BaseWindowControl>();
        DoAwake();
    }

    protected virtual void DoAwake()
    { }

    /// <summary>
    /// Creates Saved and Saved/MiniGame on first use, taking AddEx's result as the new table. It
    /// writes Solved, lets DoSaveToConfig add game data, then saves the window config.
    /// </summary>
    protected void SaveToConfig()
    {
        var saved = windowControl.iConfig["Saved"] as Hashtable;
        if (saved == null) saved = windowControl.iConfig.AddEx("Saved", new Hashtable());

        var miniGameSaved = saved["MiniGame"] as Hashtable;
        if (miniGameSaved == null) miniGameSaved = saved.AddEx("MiniGame", new Hashtable());

        miniGameSaved.AddEx("Solved", solved);

        DoSaveToConfig(miniGameSaved);

        windowControl.SaveConfig();
    }

    protected virtual void DoSaveToConfig(Hashtable miniGameSaved)
    { }

    /// <summary>
    /// A game that is already solved, for example one restored with Solved true, goes straight to
    /// FinalMove.
    /// </summary>
    protected void CheckSolve()
    {
        if (!solved)
        {
            solved = DoCheckSolve();
        }
        if (solved)
        {
            FinalMove();
        }
    }

    protected virtual bool DoCheckSolve()
    {
        return false;
    }

    /// <summary>
    /// solved is set and saved before the delay; LocationSolved is reported only after it.
    /// </summary>
    IEnumerator CallLocationSolved()
    {
        solved = true;
        SaveToConfig();        

        yield return new WaitForSeconds(timeBeforeLocationSolved);
        windowControl.CallAction("LocationSolved");
    }

    protected void FinalMove()
    {
        if (finalMoveStarted)
            return;

        // The flag is set first, so any later CheckSolve or QuickSolve returns early here.
        finalMoveStarted = true;

        Msg.Call("StopInputAllow");        
        
        DoFinalMove();

        StartCoroutine(CallLocationSolved());
    }

    protected virtual void DoFinalMove()
    { }

    void SetFromConfig(object paramHash)
    {
        var saved = windowControl.iConfig["Saved"] as Hashtable;
        if (saved == null) saved = windowControl.iConfig.AddEx("Saved", new Hashtable());

        var miniGameSaved = saved["MiniGame"] as Hashtable;
        if (miniGameSaved == null) miniGameSaved = saved.AddEx("MiniGame", new Hashtable());

        // With no stored flag, the game counts as unsolved.
        solved = false;
        if (miniGameSaved.Contains("Solved"))
        {
            solved = (bool)miniGameSaved["Solved"];
        }

        DoSetFromConfig(miniGameSaved);

        CheckSolve();
    }

    protected virtual void DoSetFromConfig(Hashtable miniGameSaved)
    {

    }

    /// <summary>
    /// This reacts only in the window currently shown; it runs the game's own DoQuickSolve, then
    /// the final sequence, without DoCheckSolve.
    /// </summary>
    protected void QuickSolve()
    {
        if (gameObject == WindowMgr.GetCurrentWindowControl().gameObject)
        {
            DoQuickSolve();
            FinalMove();
        }
    }

    protected virtual void DoQuickSolve()
    { 

    }
}
