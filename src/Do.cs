/*
 * Base component for scripted actions that run on a GameObject and report back to a window. A
 * caller passes settings to Parse, optionally registers a window action with SetCallback, then
 * calls Init. From then on Update forwards each frame to OnUpdate until Kill clears the flag, runs
 * OnKill and removes the component. Subclasses override the four empty On hooks, and their OnInit
 * reads what their OnParse stored, so Parse comes first.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class Do : MonoBehaviour
{
    //-------------------------------------
    private bool _started;
    //-------------------------------------
    private BaseWindowControl _wndControl;
    public string callbackAction = string.Empty;

    //============================================================================
    //============================================================================
    //============================================================================
    public void Parse(System.Collections.Hashtable hash)
    {
        OnParse(hash);
    }
    //============================================================================
    public void Init()
    {
        OnInit();
        // Set only after OnInit, so a component that was never initialised gets no OnUpdate calls.
        _started = true;
    }
    //============================================================================
    public void Kill()
    {
        _started = false;
        OnKill();
        Destroy(this);
    }
    //============================================================================
    public void SetCallback(BaseWindowControl wndControl, string callbackActionName)
    {
        _wndControl = wndControl;
        callbackAction = callbackActionName;
    }
    //============================================================================
    protected void CallbackAction()
    {
        // Does nothing unless both a window control and a non-empty action name were set, so
        // actions without SetCallback finish silently.
        if (_wndControl != null && !string.IsNullOrEmpty(callbackAction))
        {
            _wndControl.CallAction(callbackAction);
        }
    }
    //============================================================================
    private void Update()
    {
        if (_started)
        {
            OnUpdate();
        }
    }
    //============================================================================
    protected virtual void OnParse(System.Collections.Hashtable hash)
    {

    }
    //============================================================================
    protected virtual void OnInit()
    {

    }
    //============================================================================
    protected virtual void OnKill()
    {

    }
    //============================================================================
    protected virtual void OnUpdate()
    {

    }
    //============================================================================
}
