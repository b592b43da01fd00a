namespace ObteRia
{
	/// <summary>
	/// Visual states of an interface control. Each one may have a child object of the control named
	/// after it (the control's iObjects). Marker is not exclusive: it stays shown with the others.
	/// </summary>
	public enum InterfaceState
	{
		ActiveVisible,
		PassiveVisible,
		Over,
		Pressed,
		Marker
	}

	/// <summary>
	/// Kind of an interface control.
	/// </summary>
	public enum InterfaceType
	{
		Master,
		HiddenObject
	}

	/// <summary>
	/// A window is hidden (parked at WindowMgr.hidePos, or moving in) or shown.
	/// </summary>
	public enum WindowState
	{
		Hide,
		Show
	}
}

/// <summary>
/// Sub-console of the Console window; None until the first switch.
/// </summary>
public enum ConsoleType
{
	None,
	Inventory,
	MiniGame,
	HiddenObject,
	Dialogue
}
