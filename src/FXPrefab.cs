/*
 * Base for effects that are driven by messages sent to their own object. Init limits input to the
 * controls a subclass names, Kill restores input and destroys the object, and SetCallback chooses
 * the window action to run. Subclasses fill OnInit, OnStart, OnClick and OnKill. FarClick messages
 * reach OnClick only between Init and Kill.
 */
using System.Collections.Generic;
using ObteRia;
using UnityEngine;

public class FXPrefab : MonoBehaviour
{
	protected GameObject ctrlGO;
	protected BaseControl ctrl;
	protected BaseWindowControl wnd;

	
	public string workingControls = string.Empty;
	public string callbackAction = string.Empty;
	
	void OnEnable()
	{
		Msg.AddListener(gameObject, "Init", Init);
		Msg.AddListener(gameObject, "Kill", Kill);
		Msg.AddListener(gameObject, "SetCallback", SetCallback);
	}
	
	void OnDisable()
	{
		Msg.RemoveListener(gameObject, "Init", Init);
		Msg.RemoveListener(gameObject, "Kill", Kill);
		Msg.RemoveListener(gameObject, "SetCallback", SetCallback);
	}
	
	void SetCallback(object callbackActionName)
	{
		callbackAction = callbackActionName as string;
	}
	
	public void Init()
	{
		// OnInit must run first, because subclasses set workingControls there before it is parsed
		// below.
		OnInit();
		
		Msg.AddListener("FarClick", FarClick);
		
		// Init needs a parent, whose control and window are used later by DisableIfInterface and
		// CallbackAction.
		ctrlGO = gameObject.transform.parent.gameObject;
		
		ctrl = ctrlGO.GetControl<BaseControl>();
		wnd = BaseControl.GetWindowControl(ctrl);
		
		Msg.Call("FarClickPlainEnable");
		
		List<string> l = BaseActionsParser.ParseStringToList(workingControls);
		
		// FarClick is always added to the allowed list, so clicks still reach OnClick while other
		// input is stopped.
		l.Add("FarClick");
		
		Msg.Call("StopInputAllowEx", l);
		
		OnStart();
	}
	
	public void Kill()
	{
		OnKill();
		
		Msg.Call("FarClickPlainDisable");
		Msg.Call("StartInputAllow");
		
		Msg.RemoveListener("FarClick", FarClick);
		
		Destroy(gameObject);
	}
	
	void FarClick()
	{
		OnClick();
	}
	
	protected void CallbackAction()
	{
		// A null or empty name skips the call; wnd is set only once Init has run.
		if(!string.IsNullOrEmpty(callbackAction))
		{
			wnd.CallAction(callbackAction);
		}
	}
	
	protected virtual void OnInit()
	{
	}
	
	protected virtual void OnKill()
	{
	}
	
	protected virtual void OnStart()
	{
	}
	
	protected virtual void OnClick()
	{
	}
}
