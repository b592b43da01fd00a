using System.Collections.Generic;
using System.Linq;
using ObteRia;
using Xunit;

/// <summary>
/// Framework behaviour the jobs rest on, played through the game.
/// </summary>
public class FrameworkTests
{
	[Fact]
	public void ControlsWithoutAcceptTakeAPressWhileAnItemIsHeld()
	{
		const string HO = "Loc_03_HO";
		TestGame.Continue(HO);
		Assert.Equal(HO, WindowMgr.GetInstance().currWindowName);
		Dictionary<string, HiddenObjectInterfaceControl> set = (Dictionary<string, HiddenObjectInterfaceControl>)WindowMgr.GetWindowControl(HO).iInterwindowHash["HOControlSet"];
		foreach (string name in set.Keys.ToList())
		{
			TestGame.Do("click " + HO + "/" + name, "wait 1.5");
		}
		TestGame.Do("wait 1", "click FoundedItems/Close", "wait 2", "click " + HO + "/Bag", "wait 1", "click Console/border_Inv/Inventory1", "wait 0.5");
		Assert.Equal("Key", Cur.GetPlugObjectName());
		// The Console's menu button has no Accept: the held item does not stop it.
		TestGame.Do("click Console/border_Left/Menu", "wait 1");
		Assert.Equal("GamePause", WindowMgr.GetInstance().currWindowName);
		Assert.Equal("", Cur.GetPlugObjectName());
		Assert.Equal(new List<string> { "Key" }, InventoryMgr.GetObjectList());
	}
}
