using UnityEngine;
using ObteRia;

namespace ObteRia
{
	/// <summary>
	/// Input receiver on the GameObject with the collider: passes the engine's mouse events to its
	/// control as the messages DoMouseEnter, DoMouseExit, DoMouseDown and DoMouseUp on the control's
	/// GameObject, while the control is live, enabled and interactive, its window is shown and
	/// InputMgr allows it.
	/// </summary>
	public class BaseInteractiveControl : MonoBehaviour
	{
		public BaseMasterInterfaceControl control;

		protected bool Allowed()
		{
			if (control == null || !control.iAlive || !control.interfaceEnabled || !control.interfaceInteractive)
			{
				return false;
			}
			BaseWindowControl window = BaseControl.GetWindowControl(control);
			return window != null && window.iState == WindowState.Show && InputMgr.IsAllowed(control.iName);
		}

		protected void Raise(string message)
		{
			if (Allowed())
			{
				Msg.Call(control.gameObject, message);
			}
		}

		protected void OnMouseEnter()
		{
			Raise("DoMouseEnter");
		}

		protected void OnMouseExit()
		{
			Raise("DoMouseExit");
		}

		protected void OnMouseDown()
		{
			if (Allowed())
			{
				// The click met a control: no far click for it
				InputMgr.clickTaken = true;
				Msg.Call(control.gameObject, "DoMouseDown");
			}
		}

		protected void OnMouseUp()
		{
			Raise("DoMouseUp");
		}
	}
}

/// <summary>
/// Receiver that also passes DoMouseDrag every frame the mouse is held on it.
/// </summary>
public class DragMouseInteractiveControl : BaseInteractiveControl
{
	protected void OnMouseDrag()
	{
		Raise("DoMouseDrag");
	}
}

/// <summary>
/// Receiver that also passes DoKeyboardInput on every frame with typed text.
/// </summary>
public class KeyboardInteractiveControl : BaseInteractiveControl
{
	protected void Update()
	{
		if (!string.IsNullOrEmpty(Input.inputString))
		{
			Raise("DoKeyboardInput");
		}
	}
}
