/*
 * Drives a tutorial tip window and a yes/no prompt that turns tips on or off. TipsActions answers
 * the "SetTips" and "UnsetTips" messages on its GameObject. SetTips stops input, reads the current
 * scene window's TipsParams, fills and places the text box and up to two pointing arrows, and
 * hooks mouse-down handlers onto the named controls. Once the window is shown, it allows input
 * only for a list of names. A click on a hooked control or a far click hides the tip, and
 * UnsetTips undoes the hooks and restores input, while TipsYesNoActions stores the player's choice
 * in the ShowTips flag that SetTips checks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ObteRia;

public class TipsActions : MonoBehaviour
{
    //----------------------------------------
    public string tipsNumber;
    public string tipsName;
    public bool tipsSkip;
    //----------------------------------------
    private BaseWindowControl _windowControl;
    private BaseWindowControl _currentSceneWndCtrl;
    private GameObject _textTips;
    private GameObject _border;
    private Vector3 _borderStartPos;
    private GameObject _arrow;
    private GameObject _arrow2;
    
    private BaseInterfaceControl _locCtrl;
    private BaseInterfaceControl _consoleCtrl;
    private BaseMasterInterfaceControl _senderCtrl;
    //----------------------------------------

    //----------------------------------------
    //------------- msg handling -------------
    //----------------------------------------
    void OnEnable()
    {
        // FarClick is a global message, unlike the two tip messages, which are bound to this
        // GameObject.
        Msg.AddListener(gameObject, "SetTips", new MsgDelegate1(SetTips));
        Msg.AddListener(gameObject, "UnsetTips", new MsgDelegate1(UnsetTips));
        Msg.AddListener("FarClick", new MsgDelegate0(FarClick));
    }
    void OnDisable()
    {
        Msg.RemoveListener(gameObject, "SetTips", new MsgDelegate1(SetTips));
        Msg.RemoveListener(gameObject, "UnsetTips", new MsgDelegate1(UnsetTips));
        Msg.RemoveListener("FarClick", new MsgDelegate0(FarClick));
    }

    //----------------------------------------
    public void Awake()
    {
        _windowControl = gameObject.GetComponent<BaseWindowControl>();
        
        _border = BaseControl.FindChildGO(gameObject, "border");
        _borderStartPos = _border.transform.localPosition;
        _textTips = BaseControl.FindChildGO(gameObject, "Helpers/textTips");
        // Reparented so the text moves with the border when SetTips repositions it.
        _textTips.transform.parent = _border.transform;

        GameObject arrow = BaseControl.FindChildGO(gameObject, "Arrow");
        MeshFilter mf = arrow.GetComponent<MeshFilter>();
        Vector2 bdsize = (Vector2)mf.sharedMesh.bounds.size;
        Vector2[] oldUV = mf.sharedMesh.uv;

        // Replaces the Arrow child with a sprite from Sprt.Create of the same mesh size. The old
        // material and UVs are copied onto it so it looks the same, and the original is destroyed.
        _arrow = Sprt.Create(arrow.transform.position, bdsize, new Vector2(bdsize.x, -bdsize.y * 0.5f));
        _arrow.transform.parent = arrow.transform.parent;
        _arrow.transform.localPosition = Sprt.ReplaceZ(_arrow.transform.localPosition, _border.transform.localPosition.z + 5);
        _arrow.renderer.material = arrow.renderer.sharedMaterial;
        _arrow.name = "Arrow";

        mf = _arrow.GetComponent<MeshFilter>();
        mf.sharedMesh.uv = oldUV;

        Destroy(arrow);
    }
    //----------------------------------------
    void FarClick()
    {
        if (WindowMgr.CheckVizibility("Tips"))
        {
            Msg.Call("FarClickPlainDisable");

            //включаем выключеные
            if (_senderCtrl != null)
                _senderCtrl.ChangeEnabled(false, false, false, true, true);
            
            _windowControl.HideTipsAndSwitch(null);

        }
    }
    void TipsHandler()
    {
        if (WindowMgr.CheckVizibility("Tips"))
        {
            Msg.Call("FarClickPlainDisable");

            //включаем выключеные
            if (_senderCtrl != null)
                _senderCtrl.ChangeEnabled(false, false, false, true, true);

            // Unlike FarClick, which hides through this window's HideTipsAndSwitch, a click on a
            // hooked control hides the tip through the static BaseWindowControl.HideTips.
            BaseWindowControl.HideTips();

        }
    }
    void SetTipsHandlerTo(string ctrlName)
    {
        BaseWindowControl current = WindowMgr.GetCurrentWindowControl();
        BaseWindowControl console = WindowMgr.GetWindowControl("Console");

        // The control is looked up both in the current window and in the Console window, and a
        // handler goes on each one found; the references let UnsetTipsHandler remove the handlers
        // later.
        _locCtrl = current.GetInterfaceControl(ctrlName);
        if (_locCtrl != null)
        {
            Msg.AddListener(_locCtrl.gameObject, "DoMouseDown", new MsgDelegate0(TipsHandler));
        }
	
        //для консоли тоже добавляем обработку
       	_consoleCtrl = console.GetInterfaceControl(ctrlName);
        if (_consoleCtrl != null)
        {
            
            Msg.AddListener(_consoleCtrl.gameObject, "DoMouseDown", new MsgDelegate0(TipsHandler));
        }


    }
    void UnsetTipsHandler()
    {
        if (_locCtrl != null)
        {
            Msg.RemoveListener(_locCtrl.gameObject, "DoMouseDown", new MsgDelegate0(TipsHandler));
        }
        if (_consoleCtrl != null)
        {
            Msg.RemoveListener(_consoleCtrl.gameObject, "DoMouseDown", new MsgDelegate0(TipsHandler));
        }
    }
    //-------------------------------------------------------------------------
    void SetTips(object paramHash)
    {
        
        // Called before the checks below, so input stays stopped even when the method returns
        // early; UnsetTips sends the matching StartInputAllow.
        Msg.Call("StopInputAllow");
        
        Hashtable ht = paramHash as Hashtable;
        if (ht == null)
            return;

        // The player's ShowTips flag, written by TipsYesNoActions, turns every tip off.
        if (!Reg.Get<bool>("PLAYER", "ShowTips"))
            return;

        _currentSceneWndCtrl = WindowMgr.GetCurrentWindowControl();

        Hashtable tipsParams = _currentSceneWndCtrl.iInterwindowHash["TipsParams"] as Hashtable;

        if (tipsParams == null)
            return;
        //--содержащие разрешаемые элементы-панели--
        List<string> activeTipsParents = new List<string>();
        
        //---------------------
        tipsNumber = BaseControl.CfgRequiredVal<string>("Tips", tipsParams, "number");

        string text = string.Empty;

        if (!string.IsNullOrEmpty(tipsNumber))
            text = Reg.GetText("Tips", tipsNumber);

        _textTips.SpriteTextSet(text);
        _textTips.SpriteTextRebuildSize();

        tipsName = BaseControl.CfgOptionalVal<string>("Tips", tipsParams, "name");
        tipsSkip = BaseControl.CfgOptionalVal<bool>("Tips", tipsParams, "skip");
        //--разрешаем выбранные--
        _senderCtrl = _currentSceneWndCtrl.iInterwindowHash["TipsSender"] as BaseMasterInterfaceControl;
        if (_senderCtrl != null)
        {
            activeTipsParents.Add(_senderCtrl.iName);
        }
        
        // Each of control, control2 and control3 is optional. A present name is both allowed for
        // input and given a mouse-down handler that hides the tip.
        string ctrlName = tipsParams["control"] as string;
        if (!string.IsNullOrEmpty(ctrlName))
        {
            activeTipsParents.Add(ctrlName);
            SetTipsHandlerTo(ctrlName);
           
        }

        string ctrlName2 = tipsParams["control2"] as string;
        if (!string.IsNullOrEmpty(ctrlName2))
        {
            activeTipsParents.Add(ctrlName2);
            SetTipsHandlerTo(ctrlName2);
           
        }

        string ctrlName3 = tipsParams["control3"] as string;
        if (!string.IsNullOrEmpty(ctrlName3))
        {
            activeTipsParents.Add(ctrlName3);
            SetTipsHandlerTo(ctrlName3);
           
        }

        //--разрешаем выбранные все--
        Msg.Call("FarClickPlainEnable");
        activeTipsParents.Add("Menu");
        activeTipsParents.Add("SkipTips");
        if(tipsSkip)
            activeTipsParents.Add("FarClick");


        //--выбор позиции--
        if (tipsParams.Contains("x") && tipsParams.Contains("y"))
        {
            int x = (tipsParams["x"] as string).ParseInt();
            int y = (tipsParams["y"] as string).ParseInt();
            _border.transform.localPosition = new Vector3(x, y, _border.transform.localPosition.z);
        }
        else
        {
            _border.transform.localPosition = _borderStartPos;
        }
        
        VertexSwiming vs;
        if (tipsParams.Contains("xArrow") && tipsParams.Contains("yArrow"))
        {
            //первый уголок показать и подвигать
            _arrow.renderer.enabled = true;
            int x = (tipsParams["xArrow"] as string).ParseInt();
            int y = (tipsParams["yArrow"] as string).ParseInt();
            _arrow.transform.localPosition = new Vector3(x, y, _arrow.transform.localPosition.z);
            // Turns the arrow about z so its local right axis points from the border centre to the
            // arrow, using the border's z for both points to keep the direction flat. Example:
            // with the border at (0, 0), an arrow at (0, 100) gets a 90 degree turn and one at
            // (100, 0) none.
            _arrow.transform.rotation = Quaternion.FromToRotation(Vector3.right, (new Vector3(_arrow.transform.localPosition.x, _arrow.transform.localPosition.y, _border.transform.localPosition.z) - _border.transform.localPosition).normalized);
            vs = _arrow.Plug<VertexSwiming>();
            vs.stepTime = 0.2f;
            vs.swimRadius = 7f;
        }
        else
        {
            _arrow.renderer.enabled = false;
            // Hidden arrows also lose their VertexSwiming component, so it is only present while
            // the arrow is shown.
            vs = _arrow.GetComponent<VertexSwiming>();
            if(vs != null)
                Destroy(vs);
            
        }

        if (tipsParams.Contains("xArrow2") && tipsParams.Contains("yArrow2"))
        {
            //второй уголок клонируем и шуршим
            if (_arrow2 != null)
                Destroy(_arrow2);
            // Cloned from the first arrow after that arrow is set up, so it takes its material,
            // UVs and any VertexSwiming already on it. Its renderer is switched on explicitly
            // because the first arrow may be hidden, and any earlier clone is destroyed first so
            // only one second arrow exists.
            _arrow2 = Instantiate(_arrow) as GameObject;
            if (_arrow2 != null)
            {
                _arrow2.transform.parent = _arrow.transform.parent;
                _arrow2.renderer.enabled = true;
                int x = (tipsParams["xArrow2"] as string).ParseInt();
                int y = (tipsParams["yArrow2"] as string).ParseInt();
                _arrow2.transform.localPosition = new Vector3(x, y, _arrow.transform.localPosition.z);
                _arrow2.transform.rotation = Quaternion.FromToRotation(Vector3.right, (new Vector3(_arrow2.transform.localPosition.x, _arrow2.transform.localPosition.y, _border.transform.localPosition.z) - _border.transform.localPosition).normalized);
                vs = _arrow2.Plug<VertexSwiming>();
                vs.stepTime = 0.2f;
                vs.swimRadius = 7f;
            }
        }
        else if( _arrow2 != null )
        {
            Destroy(_arrow2);
        }
        

        //--с ожиданием появления подсказки--
        StartCoroutine(StopInputEx(activeTipsParents));

    }

    IEnumerator StopInputEx(List<string> targetNames)
    {
        // Polls each frame until the tip window reaches WindowState.Show, so the restricted input
        // list is sent only from then on.
        while (_windowControl.iState != WindowState.Show)
        {
            yield return null;
        }

        Msg.Call("StopInputAllowEx", targetNames);

    }

    void UnsetTips(object paramHash)
    {
        UnsetTipsHandler();


        Msg.Call("FarClickPlainDisable");
        VertexSwiming vs = _arrow.GetComponent<VertexSwiming>();
        if (vs != null)
            Destroy(vs);
        if (_arrow2 != null)
            Destroy(_arrow2);

        Msg.Call("StartInputAllow");
        

    }

}

//-----------------------------------------------------------------------
//-----------------------------------------------------------------------
//-----------------------------------------------------------------------
public class TipsYesNoActions : MonoBehaviour
{
    private WindowMgr _windowMgr;

    //-------------------------------------------------------
    //-------------------------------------------------------
    void OnEnable()
    {
        Msg.AddListener(gameObject, "TipsYes", new MsgDelegate1(TipsYes));
        Msg.AddListener(gameObject, "TipsNo", new MsgDelegate1(TipsNo));
    }
    void OnDisable()
    {
        Msg.RemoveListener(gameObject, "TipsYes", new MsgDelegate1(TipsYes));
        Msg.RemoveListener(gameObject, "TipsNo", new MsgDelegate1(TipsNo));
    }
    public void Awake()
    {
        _windowMgr = WindowMgr.GetInstance();
    }
    void TipsYes(object paramHash)
    {
        TipsAction(true);
    }
    void TipsNo(object paramHash)
    {
        TipsAction(false);
    }
    void TipsAction(bool show)
    {
        // The flag is saved with the active player, and the previous window is shown again
        // whatever the answer.
        Reg.Set("PLAYER", "ShowTips", show);
        Plr.SaveActive();
        _windowMgr.ShowPrevious();
    }
}
