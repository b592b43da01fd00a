/*
 * Shows a found item in this window and then hands it on to the inventory. SetFoundedItem reads
 * the item name from the shared "FoundedItemsList" value, puts that item's text and texture on
 * itemPlane and fades it in. MoveAndClose later clones the plane, stores the clone under
 * "ItemToInventory" in the interwindow hash, fades the plane out, calls "AddFoudedItem" on the
 * Console window and goes back one window, or two if SetBackTwoStep arrived first. itemName is the
 * state the two handlers share, so SetFoundedItem has to run before MoveAndClose.
 */
using UnityEngine;
using System;
using System.Collections;
using ObteRia;

public class FoundedItemsActions : MonoBehaviour
{
    BaseWindowControl windowControl = null;
    GameObject itemPlane = null;
    string itemName = null;
    int backSteps = 1;

    void OnEnable()
    {
        Msg.AddListener(this.gameObject, "SetFoundedItem", new MsgDelegate1(SetFoundedItem));
        Msg.AddListener(this.gameObject, "MoveAndClose", new MsgDelegate1(MoveAndClose));
        Msg.AddListener(this.gameObject, "SetBackTwoStep", new MsgDelegate1(SetBackTwoStep));
    }

    void OnDisable()
    {
        Msg.RemoveListener(this.gameObject, "SetFoundedItem", new MsgDelegate1(SetFoundedItem));
        Msg.RemoveListener(this.gameObject, "MoveAndClose", new MsgDelegate1(MoveAndClose));
        Msg.RemoveListener(this.gameObject, "SetBackTwoStep", new MsgDelegate1(SetBackTwoStep));
    }

    public void Awake()
    {
        windowControl = this.gameObject.GetComponent<BaseWindowControl>();
        itemPlane = BaseControl.FindChildGO(this.gameObject, "itemPlane", true);
        itemPlane.renderer.material = Resources.Load("KeyObjects/KeyObject_mat") as Material;

        backSteps = 1;
        itemName = null;
    }

    void SetFoundedItem(object paramHash)
    {
        string cItemName = BaseWindowControl.GetActionFromShared("FoundedItemsList", true);
        // An empty shared value keeps the name from an earlier call, so a repeated call shows the
        // last item again; with no name at all nothing is shown.
        if (!String.IsNullOrEmpty(cItemName)) itemName = cItemName;
        if (String.IsNullOrEmpty(itemName)) return;

		string textMessage = Reg.GetText("KeyObjects", itemName);
        if (windowControl.iTextObjects.ContainsKey("Helpers/textItem"))
        {
            GameObject textObj = windowControl.iTextObjects["Helpers/textItem"];
            SpriteTextMeshExtentions.SpriteTextSet(textObj, textMessage);
        }

        itemPlane.renderer.material.mainTexture = Resources.Load("KeyObjects/" + itemName) as Texture2D;
        Sprt.FadeShow(itemPlane, true, 1.0f, 0f, false, true);
    }

    void MoveAndClose(object paramHash)
    {
        GameObject kItem = (GameObject)Instantiate(itemPlane, itemPlane.transform.position, itemPlane.transform.rotation);
        kItem.active = false;
        
        // The clone carries the item name, and clearing itemName means a later SetFoundedItem
        // needs a fresh shared name.
        kItem.name = itemName;
        itemName = null;

        MeshFilter filter = kItem.GetComponent<MeshFilter>();
        // Reading MeshFilter.mesh makes Unity give the clone its own mesh instance instead of the
        // one it shares with itemPlane.
        filter.mesh = filter.mesh;
        Vector3 newPos = kItem.transform.position;
        // E.g. with this window at z 5 the clone goes to z -5, whatever the plane's own z was.
        newPos.z = this.gameObject.transform.position.z - 10f;

        kItem.transform.position = newPos;

        if (windowControl.iInterwindowHash.Contains("ItemToInventory"))
        {
            windowControl.iInterwindowHash["ItemToInventory"] = kItem;
        }
        else
        {
            windowControl.iInterwindowHash.Add("ItemToInventory", kItem);
        }

        Sprt.FadeShow(itemPlane, false, 1f, 0f, false, true);

        Hashtable param = BaseControl.GetEmptyParams(this.gameObject);
        BaseWindowControl.CallToWindow(windowControl.iName, "Console", "AddFoudedItem", param);

        WindowMgr wMgr = WindowMgr.GetInstance();
        // After a two-step return backSteps goes back to 1, so SetBackTwoStep affects only the
        // next close.
        if (backSteps == 1)
        {
            wMgr.ShowPrevious();
        }
        else
        {
            backSteps = 1;
            wMgr.ShowPreviousTwo();
        }
    }

    void SetBackTwoStep(object paramHash)
    {
        backSteps = 2;
    }
}
