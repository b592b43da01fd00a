/*
 * Runs a lock in which five stones must be pressed in one fixed order. Each press records the
 * stone at the next step, sinks its peg with a sprite crossfade, and then checks the sequence so
 * far. A wrong stone clears the sequence and asks the window to reset, while five correct presses
 * mark the location solved. Progress is saved after presses and restored from the window config,
 * and a quick-solve request animates the remaining correct stones in order while input is blocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine;
using Object = UnityEngine.Object;

public class Loc102zoom3Actions : MonoBehaviour 
{	
	bool _solved;
	/// <summary>
	/// Set while a quick-solve animation runs and saved with progress, so an unfinished one
	/// restarts on load.
	/// </summary>
	bool _doAnimate = false;
	
	ObteRia.BaseWindowControl _windowControl;

	ObteRia.BaseMasterInterfaceControl[] _controls;
    ObteRia.BaseMasterInterfaceControl[] _lock;
    private Hashtable _saved;

    private GameObject[] _off;
    private GameObject[] _on;

    /// <summary>
    /// One peg per stone, at index stone number minus one.
    /// </summary>
    private Peg[] _pegs = new Peg[5];
    
    int _countControls = 5;

    /// <summary>
    /// Required press order, as stone numbers.
    /// </summary>
    int[] keyId = new int[] { 5, 2, 4, 1, 3 };
    /// <summary>
    /// Index of the latest recorded press, or -1 before any; it is advanced before a press is
    /// processed.
    /// </summary>
    int curStep = -1;
    /// <summary>
    /// Stone number pressed at each step; 0 means no press yet.
    /// </summary>
    int[] curId = new int[5];

    /// <summary>
    /// go is the lock object that moves; posOff is its starting local position, and posOn is its
    /// pressed position with the same z.
    /// </summary>
    private class Peg
    {
        public GameObject go_on;
        public GameObject go_off;
        public GameObject go;
        public Vector3 posOn, posOff;
        public state curState;

        public static Peg Create(GameObject gon, GameObject goff, GameObject gp, state st)
        {
            return new Peg() { go_on = gon, go_off = goff, go = gp, posOff = gp.transform.localPosition, curState = state.off };
        }

        public void SetPosOn(float x, float y)
        {
            posOn = new Vector3(x, y, posOff.z);
        }

    }

    enum state
    {
        on,
        off
    }
    	
	void OnEnable()
	{
		Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.AddListener("QuickSolve", QuickSolve);
	}
	
	void OnDisable()
	{
		Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.RemoveListener("QuickSolve", QuickSolve);
	}

	public void Awake()
	{
		// Controls and child objects are found by names numbered 1 to 5 and stored at that number
		// minus one.
		_controls = new ObteRia.BaseMasterInterfaceControl[_countControls];
        _on = new GameObject[_countControls];
        _lock = new ObteRia.BaseMasterInterfaceControl[_countControls];
        _off = new GameObject[_countControls];

		_windowControl = gameObject.GetComponent<ObteRia.BaseWindowControl>();
		for(int i = 0; i < _countControls; i++)
		{
			_controls[i] = (ObteRia.BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("Stone" + (i + 1).ToString() + "Control");
            _lock[i] = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("Lock" + (i + 1).ToString());
            _on[i] = BaseControl.FindChildGO(gameObject, "ST_on/st_on" + (i + 1), true);
            _off[i] = BaseControl.FindChildGO(gameObject, "ST_off/st_off" + (i + 1), true);
        }

        for (int i = 0; i < _countControls; i++)
        {
            _pegs[i]= Peg.Create(_on[i], _off[i], _lock[i].gameObject, state.off);
        }

        // Pressed positions in local coordinates for stones 1 to 5.
        _pegs[0].SetPosOn(381, 481);
        _pegs[1].SetPosOn(537, 541);
        _pegs[2].SetPosOn(664, 457);
        _pegs[3].SetPosOn(624, 305);
        _pegs[4].SetPosOn(391, 331);
    }

    /// <summary>
    /// Blocks input for half a second, then reports the solve, clears the animation flag and saves
    /// both flags.
    /// </summary>
    IEnumerator FinalMove()
    {
        Msg.Call("StopInputAllow");
        
        yield return new WaitForSeconds(0.5f);

        _windowControl.CallAction("LocationSolved");
        _solved = true;
        _doAnimate = false;
        SaveToConfig();

        Msg.Call("StartInputAllow");
    }

    /// <summary>
    /// The stone is stored at the current step and saved before its control is disabled and its peg
    /// moves.
    /// </summary>
    IEnumerator DownStone(int stNum)
    {
        Msg.Call("StopInputAllow");

        curId[curStep] = stNum;
        SaveToConfig();
        _controls[stNum - 1].ChangeEnabled(false, false, false, true, true);

        iTween.MoveTo(_pegs[stNum-1].go, iTween.Hash(
          "name", "moveChip" + stNum, "position", _pegs[stNum - 1].posOn, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true, "time", 0.5f));


        Sprt.FadeShow(_pegs[stNum - 1].go_off, false, 1f, 0.2f);
        _pegs[stNum - 1].go_on.renderer.enabled = true;
        Sprt.FadeShow(_pegs[stNum - 1].go_on, true, 1f, 0.1f);

        SoundMgr.PlaySound(null, "Loc_102_zoom3/StonePress");

        yield return new WaitForSeconds(0.7f);

        // A wrong prefix resets here; a full correct sequence finishes.
        if (CheckSolve())
            StartCoroutine(FinalMove());
        // A plain float yield resumes on the next frame, so input returns one frame after the
        // check.
        yield return 0.5f;
        Msg.Call("StartInputAllow");
    }

    /// <summary>
    /// Compares steps 0 to curStep with the key; for example, presses 5, 2, 1 fail at step 2 and
    /// clear all progress. It returns true only when all five match.
    /// </summary>
    bool CheckSolve()
    {
        bool final = true;
        for (int i = 0; i <= curStep; i++)
        {
            if (curId[i] != keyId[i])
                final = false;
        }
        if (!final)
        {
            curStep = -1;
            curId = new int[5];
            _windowControl.CallAction("DoReset");
        }
        else
        {
            if (curStep == 4)
                return true;
        }
        return false;
    }

    void ChipMouseDown(object paramHash)
    {
        curStep++;
        Hashtable ht = paramHash as Hashtable;
        if (ht == null) return;

        BaseControl bCtrl = (BaseControl)ht["Sender"];
        if (bCtrl == null) return;

        int stNum = StrToCtrlNum(bCtrl.iName);

        StartCoroutine(DownStone(stNum));
    }

	/// <summary>
	/// Strips Stone and Control from names such as Stone3Control, leaving the number;
	/// Convert.ToInt32 throws if other text remains.
	/// </summary>
	int StrToCtrlNum(string strNum)
	{
		string temp = strNum.Replace("Stone", string.Empty);		
		temp = temp.Replace("Control", string.Empty);
		return Convert.ToInt32(temp);
	}
    
    /// <summary>
    /// Pegs for steps that already match the key are snapped to their pressed positions with a
    /// zero-time tween.
    /// </summary>
    void GetSavedPos ()
    {
        for (int i=0; i < keyId.Length ; i++)
		{
            if (curId[i] == keyId[i])
            {
                curId[i] = keyId[i];
                iTween.MoveTo(_pegs[keyId[i] - 1].go, iTween.Hash("name", "moveChip" + i, "position", _pegs[keyId[i] - 1].posOn, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true, "time", 0.0f));

            }
        }
    }

    /// <summary>
    /// Walks the key in order, animating only the steps not already correct with half a second
    /// between them and saving after each index, then finishes.
    /// </summary>
    IEnumerator SetInPlaces()
    {
        Msg.Call("StopInputAllow");
        for (int i = 0; i < keyId.Length; i++)
        {
            if (curId[i] != keyId[i])
            {
                curStep++;
                curId[i] = keyId[i];
                iTween.MoveTo(_pegs[keyId[i] - 1].go, iTween.Hash("name", "moveChip" + i, "position", _pegs[keyId[i] - 1].posOn, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true, "time", 0.5f));

                Sprt.FadeShow(_pegs[keyId[i] - 1].go_off, false, 1f, 0.2f);
                _pegs[keyId[i] - 1].go_on.renderer.enabled = true;
                Sprt.FadeShow(_pegs[keyId[i] - 1].go_on, true, 1f, 0.1f);

                SoundMgr.PlaySound(null, "Loc_102_zoom3/StonePress");
                
                yield return new WaitForSeconds(0.5f);
            }
            SaveToConfig();
        }
        StartCoroutine(FinalMove());
    }
	
    /// <summary>
    /// Gets or creates the Saved table in the window config and writes places, solved and DoAnimate
    /// together.
    /// </summary>
    void SaveToConfig(bool quick = false)
    {
        _saved = _windowControl.iConfig["Saved"] as Hashtable;
        if (_saved == null)
        {
            _saved = new Hashtable();
            _windowControl.iConfig.AddEx("Saved", _saved);
        }
        // Nothing is written while no press is recorded, so stored entries keep their last values.
        if (curStep != -1)
        {
            var arr = new ArrayList(curStep);
            for (int i = 0; i <= curStep; i++)
            {
                arr.Add(curId[i]);
            }
            _saved.AddEx("places", arr);
            _saved.AddEx("solved", _solved);
            _saved.AddEx("DoAnimate", _doAnimate);
            _windowControl.SaveConfig();
        }
    }

	void SetFromConfig(object paramHash)
	{
        curStep = -1;
        if (_windowControl.iConfig.Contains("Saved"))
        {
            Hashtable ht = _windowControl.iConfig["Saved"] as Hashtable;

            // SaveToConfig writes "solved" and "DoAnimate" together with "places", so they are
            // read only with it.
            if (ht.Contains("places"))
            {
                ArrayList arr = ht["places"] as ArrayList;
                // Pegs whose stone control is disabled show their on sprite at once, except when
                // an animation will redo them.
                if(arr.Count > 0 && !_doAnimate)
                {
                    for (int i = 0; i < _countControls ; i++)
                    {
                        if (!_controls[i].interfaceEnabled)
                        {
                            _pegs[i].go_on.renderer.enabled = true;
                        }
                    }
                }
                for (int i = 0; i < arr.Count; i++)
                {
                    curId[i] = (int)arr[i];
                    curStep++;
                }

                _solved = (bool)ht["solved"];
                _doAnimate = (bool)ht["DoAnimate"];
            }
        }

        // After restore, CheckSolve keeps a correct partial sequence, resets a wrong one, or
        // finishes when all five match.
        GetSavedPos();

        if (_doAnimate)
            StartCoroutine(SetInPlaces());

        if (CheckSolve())
            StartCoroutine(FinalMove());

	}

    void QuickSolve()
    {
        // Only the current window is skipped. The saved flag starts the animation again in
        // SetFromConfig if the window is left before it ends.
        if (gameObject == WindowMgr.GetCurrentWindowControl().gameObject)
        {
            _doAnimate = true;
            SaveToConfig();
            StartCoroutine(SetInPlaces());
        }
    }
}
