/*
 * Runs a hidden-object scene. ChooseObjectSetOf picks one object set among those not yet solved,
 * keeps it in the saved config so the same set returns on reentry, enables the matching controls
 * and publishes them and the count to find as "HOControlSet" and "HONeedCount" in the interwindow
 * hash. FindHiddenObject forwards each find to the Console window, and CheckSolve marks the scene
 * solved once "HONeedCount" is zero; ShowNextWindowComplete then records the set as solved and
 * clears the current choice. The saved keys "SolvedHOSet", "CurrentHOSet" and "HOSolvedStarted"
 * carry this progress between visits. A cheat mode pulses the active objects in colour and size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class HOActions : MonoBehaviour
{
    private BaseWindowControl windowControl;

    /// <summary>
    /// Number of the chosen set, counted from 1; a stored 0 means no set has been chosen yet.
    /// </summary>
    private int hoSet = 0;
    private int needCount = 0;
    private ArrayList solvedHOSet;
    /// <summary>
    /// Stage of the key object to look for: one more than the number of solved sets, so it goes 1,
    /// 2, 3 as sets get solved.
    /// </summary>
    private int hoKeyObject = 0;    
    private Dictionary<string, HiddenObjectInterfaceControl> controlSet;
    /// <summary>
    /// Set when the count reaches zero so the LocationSolved action fires only once per set;
    /// cleared when a new set is set up.
    /// </summary>
    private bool hoComplete;

    /// <summary>
    /// Maps each highlighted control to the shared material it had before cheats, so CheatsDisable
    /// can put it back.
    /// </summary>
    Hashtable matsHONormal;

    //cheats 
    Material matHOMarked = (Material)Resources.Load("Materials/HOMarked");
    public float oneMarkTime = 0.4f;
    public float oneMarkScale = 1.03f;
    public Color intensiveColor = Color.red;
    public Color normalColor = new Color32(205, 0, 0, 255);

    bool currMarker = false; // intensity or normal
    bool cheatsEnabled = false;
    /// <summary>
    /// Time at which Update next flips the highlight.
    /// </summary>
    float currMarkTime = 0f;

    void OnEnable()
    {
        Msg.AddListener(this.gameObject, "FindHiddenObject", new MsgDelegate1(FindHiddenObject));
        Msg.AddListener(this.gameObject, "ChooseObjectSetOf", new MsgDelegate1(ChooseObjectSetOf));
        
        Msg.AddListener("HOClickPenalty", this.HOClickPenalty);
        // The cheat and quick-charge messages both switch the same highlight on and off.
        Msg.AddListener("CheatsEnable", CheatsEnable);
        Msg.AddListener("QuickChargeEnable", CheatsEnable);
        Msg.AddListener("CheatsDisable", CheatsDisable);
        Msg.AddListener("QuickChargeDisable", CheatsDisable);
        Msg.AddListener(this.gameObject, "ShowWindowComplete", this.ShowWindowComplete);
        Msg.AddListener(this.gameObject, "ShowNextWindowComplete", this.ShowNextWindowComplete);        
    }

    void OnDisable()
    {
        Msg.RemoveListener(this.gameObject, "FindHiddenObject", new MsgDelegate1(FindHiddenObject));
        Msg.RemoveListener(this.gameObject, "ChooseObjectSetOf", new MsgDelegate1(ChooseObjectSetOf));
        
        Msg.RemoveListener("HOClickPenalty", this.HOClickPenalty);
        Msg.RemoveListener("CheatsEnable", CheatsEnable);
        Msg.RemoveListener("QuickChargeEnable", CheatsEnable);
        Msg.RemoveListener("CheatsDisable", CheatsDisable);
        Msg.RemoveListener("QuickChargeDisable", CheatsDisable);
        Msg.RemoveListener(this.gameObject, "ShowWindowComplete", this.ShowWindowComplete);
        Msg.RemoveListener(this.gameObject, "ShowNextWindowComplete", this.ShowNextWindowComplete);
    }

    public void Awake()
    {
        windowControl = this.gameObject.GetComponent<BaseWindowControl>();
    }
    
    void CheatsEnable()
    {
        // Repeated enable messages are ignored, so the stored materials are not overwritten with
        // the marked one.
        if (!cheatsEnabled)
        {
            cheatsEnabled = true;

            if (controlSet != null)
            {
                foreach (HiddenObjectInterfaceControl currHOControl in controlSet.Values)
                {
                    // save normal material
                    if (matsHONormal == null) matsHONormal = new Hashtable();
                    // The sharedMaterial is stored rather than an instance, so the original
                    // material asset is what comes back later.
                    matsHONormal.AddEx(currHOControl, currHOControl.renderer.sharedMaterial);

                    // The texture is carried over to the marked material so each object keeps its
                    // own picture.
                    Texture tex = currHOControl.renderer.material.mainTexture;
                    currHOControl.renderer.material = matHOMarked;
                    currHOControl.renderer.material.mainTexture = tex;
                    Sprt.SetColor(currHOControl.gameObject, normalColor, false);
                }
            }
        }
    }
    void CheatsDisable()
    {
        if (cheatsEnabled)
        {
            cheatsEnabled = false;

            // With no stored materials there is nothing to restore; otherwise each control also
            // gets white colour and unit scale back.
            if (matsHONormal != null)
            {
                foreach (HiddenObjectInterfaceControl currHOControl in controlSet.Values)
                {
                    // return all back
                    if (matsHONormal.Contains(currHOControl))
                    {
                        Material currMat = (Material)matsHONormal[currHOControl];
                        if (currMat != null) currHOControl.renderer.sharedMaterial = currMat;
                    }   
                    Sprt.SetColor(currHOControl.gameObject, Color.white, false);
                    currHOControl.transform.localScale = Vector3.one;
                }
                // Dropping the map lets the next CheatsEnable capture the materials anew.
                matsHONormal.Clear();
                matsHONormal = null;
            }
        }
    }
    void Update()
    {
        if (cheatsEnabled && controlSet != null && Time.time >= currMarkTime)
        {
            // With oneMarkTime 0.4 the look flips every 0.4 s, so one full pulse, enlarged with
            // intensiveColor and then normal, takes 0.8 s.
            currMarkTime = Time.time + oneMarkTime;

            Color currColor;
            Vector3 scale;
            if (currMarker)
            {
                scale = Vector3.one*oneMarkScale;
                currColor = intensiveColor;
            } 
            else
            {
                scale = Vector3.one;
                currColor = normalColor;
            }

            currMarker = !currMarker;

            foreach (HiddenObjectInterfaceControl currHOControl in controlSet.Values)
            {
                currHOControl.transform.localScale = scale;
                Sprt.SetColor(currHOControl.gameObject, currColor, false);
            }
        }
    }    

    void HOClickPenalty()
    {
        // The penalty applies only outside cheat mode and at a Difficulty other than 0.
        if (!Reg.GetCheatMode() && Reg.Get<int>("PLAYER", "Difficulty") != 0)
        {
            SoundMgr.PlaySound(null, "HiddenObjectPenalty", false, false, 999f);
            Cur.Penalty();
        }
    }
    
    
    void ShowWindowComplete()
    {
        if (!windowControl.iConfig.Contains("Saved"))
        {
            windowControl.iConfig.Add("Saved", new Hashtable());
        }
        Hashtable saved = (Hashtable)windowControl.iConfig["Saved"];
        // HOSolvedStarted still true means the scene was solved but ShowNextWindowComplete has not
        // finished it, so CheckSolve runs again when the window reopens.
        if (saved.Contains("HOSolvedStarted"))
        {
            bool HOSolvedStarted = (bool)saved["HOSolvedStarted"];
            if (HOSolvedStarted)
            {
                CheckSolve();
            }
        }
    }

    void ShowNextWindowComplete()
    {
        Hashtable saved = (Hashtable)windowControl.iConfig["Saved"];
        if (saved != null)
        {
            // Only a solve that CheckSolve started is finished here; the set joins SolvedHOSet and
            // CurrentHOSet returns to 0, so the next visit picks another set.
            if (saved.Contains("HOSolvedStarted") && (bool)saved["HOSolvedStarted"])
            {
                solvedHOSet = (ArrayList)saved["SolvedHOSet"];
                solvedHOSet.Add(hoSet);
                saved["CurrentHOSet"] = 0;
                saved["HOSolvedStarted"] = false;
    		    windowControl.SaveConfig();

                if (Stat.isDebug) Debug.LogWarning("Set HOSolvedStarted to false (HO full completed)");
            }
        }
    }

    void FindHiddenObject(object paramHash)
    {
        // Parameters that are not a Hashtable are ignored, and then no solve check happens either.
        Hashtable hash = paramHash as Hashtable;
        if (hash == null)
            return;

        windowControl.CallMessage(BaseWindowControl.iWindowControls["Console"].gameObject,
            "UpdateHOConsole", hash, false, false);

        CheckSolve();
    }

    void CheckSolve()
    {
        // This class only stores HONeedCount when a set is set up and compares it with zero here.
        // The action name carries the stage, e.g. "LocationSolved2" when one set was solved
        // before.
        if (!hoComplete && (int)windowControl.iInterwindowHash["HONeedCount"] == 0)
        {
            hoComplete = true;
            Hashtable saved = (Hashtable)windowControl.iConfig["Saved"];
            saved.AddEx("HOSolvedStarted", true);
            Msg.Call("HOClickPlainDisable");

            windowControl.CallAction("LocationSolved" + hoKeyObject);
        }
        // The config is saved on every check, solved or not.
        windowControl.SaveConfig();
    }

    private void ChooseObjectSetOf(object paramHash)
    {
        // Runs as a coroutine because the random pick may wait a frame.
        StartCoroutine(ChooseObjectSetOfCor(paramHash));
    }

    private IEnumerator ChooseObjectSetOfCor(object paramHash)
    {
        // setCount is the number of sets available; sets are numbered 1 to setCount.
        int setCount = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable);
                
        if (!windowControl.iConfig.Contains("Saved"))
        {
            windowControl.iConfig.Add("Saved", new Hashtable());
        }
        Hashtable saved = (Hashtable)windowControl.iConfig["Saved"];        
        if (!saved.Contains("SolvedHOSet"))
        {
            saved.Add("SolvedHOSet", new ArrayList());
        }
        solvedHOSet = (ArrayList)saved["SolvedHOSet"];        
        // E.g. setCount 3 with three sets already solved leaves nothing to pick, so only an error
        // is logged and the scene is not set up.
        if (solvedHOSet.Count >= setCount)
        {
            if (Stat.isDebug) Debug.LogError("!!! Solved HO sets >= available sets in config-file");
        }
        else
        {
            // E.g. with one set solved, hoKeyObject becomes 2.
            hoKeyObject = solvedHOSet.Count + 1;
            if (!saved.Contains("CurrentHOSet"))
            {
                saved.Add("CurrentHOSet", 0);
            }
            hoSet = (int)saved["CurrentHOSet"];
            
            // A stored non-zero set is reused, so reentering the scene shows the same set.
            if (hoSet == 0)
            {
                int rndCount = 0;
                while (true)
                {
                    // Random.Range with ints excludes the upper bound, hence setCount + 1.
                    hoSet = Random.Range(1, setCount + 1);
                    // E.g. with setCount 3 and set 2 solved, draws of 2 are repeated until 1 or 3
                    // comes up.
                    if (!solvedHOSet.Contains(hoSet))
                    {
                        break;
                    }
                    else
                    {
                        rndCount++;
                        // After every six failed draws the coroutine waits one frame and then
                        // keeps drawing.
                        if (rndCount > 5)
                        {
                            rndCount = 0;
                            if (Stat.isDebug) Debug.LogError("!!! Too many iterations for random select of sets for hidden object game");
                            yield return null;
                        }
                    }
                }
                saved["CurrentHOSet"] = hoSet;
                if (Stat.isDebug) Debug.Log("For hidden object scene [" + windowControl.iName + "] choosed object set number [" + hoSet + "]");
            }

            if (controlSet == null)
            {
                controlSet = new Dictionary<string, HiddenObjectInterfaceControl>();
            }
            else
            {
                // Old controls get their materials back before they leave the set, since
                // CheatsDisable only walks controlSet.
                CheatsDisable();
                controlSet.Clear();
            }
            // needCount is rebuilt from zero by the two Tune methods below.
            needCount = 0;

            foreach (string controlName in windowControl.iInterfaceControls.Keys)
            {
                BaseInterfaceControl currControl = windowControl.iInterfaceControls[controlName];
                if (currControl.iInterfaceType != InterfaceType.HiddenObject)
                {
                    continue;
                }
                HiddenObjectInterfaceControl currHOControl = (HiddenObjectInterfaceControl)currControl;
                // keyObjectNum 0 marks an ordinary set object; any other value marks the key
                // object of that stage.
                if (currHOControl.keyObjectNum == 0)
                {
                    TuneHOControl(currHOControl);
                }
                else
                {
                    TuneHOKeyObject(currHOControl);
                }
            }

            if (windowControl.iInterwindowHash.Contains("HOControlSet"))
            {
                windowControl.iInterwindowHash["HOControlSet"] = controlSet;
            }
            else
            {
                windowControl.iInterwindowHash.Add("HOControlSet", controlSet);
            }

            if (windowControl.iInterwindowHash.Contains("HONeedCount"))
            {
                windowControl.iInterwindowHash["HONeedCount"] = needCount;
            }
            else
            {
                windowControl.iInterwindowHash.Add("HONeedCount", needCount);
            }
            windowControl.SaveConfig();
            
            // Clicks are enabled only after the set is ready; CheckSolve sends
            // "HOClickPlainDisable" once it is solved.
            Msg.Call("HOClickPlainEnable");
            hoComplete = false;

            // In cheat mode the new set is highlighted at once.
            if (Reg.GetCheatMode()) CheatsEnable();
        }
    }

    /// <summary>
    /// Objects of the chosen set are shown, found ones disabled and unfound ones enabled, counted
    /// and added to the hint list; objects of other sets stay enabled but passive.
    /// </summary>
    private void TuneHOControl(HiddenObjectInterfaceControl hoControl)
    {
        hoControl.passive = false;
        if (hoControl.setNum == hoSet)
        {
            if (hoControl.finded)
            {
                hoControl.ChangeEnabled(false, false, true, true, true);
            }
            else
            {
                hoControl.ChangeEnabled(true, true, true, true, true);
                needCount++;
                GameObject go = hoControl.gameObject;
                float square = go.GetLossySquare();
                // The hint value is 800000 minus the lossy area, e.g. area 2500 gives 797500, so
                // larger objects get smaller values.
                if (square > 0) BaseControl.AddToHintList(go, 800000 - (int) square);
            }
            controlSet.Add(hoControl.iName, hoControl);
        }
        else
        {
            hoControl.passive = true;
            hoControl.ChangeEnabled(true, true, true, true, true);
        }
    }

    /// <summary>
    /// Key objects are staged: the one numbered hoKeyObject is handled like a set object, earlier
    /// ones are disabled and later ones stay enabled but passive. E.g. with hoKeyObject 3, key
    /// object 2 is disabled and key object 4 is passive.
    /// </summary>
    private void TuneHOKeyObject(HiddenObjectInterfaceControl hoControl)
    {
        hoControl.passive = false;
        if (hoControl.keyObjectNum == hoKeyObject)
        {
            if (hoControl.finded)
            {
                hoControl.ChangeEnabled(false, false, true, true, true);
            }
            else
            {
                hoControl.ChangeEnabled(true, true, true, true, true);
                needCount++;
                GameObject go = hoControl.gameObject;
                float square = go.GetLossySquare();
                if (square > 0) BaseControl.AddToHintList(go, 800000 - (int) square);
            }
            // controlSet is keyed by iName, so two active controls with one name would make
            // Dictionary.Add throw.
            controlSet.Add(hoControl.iName, hoControl);
        }
        else if(hoControl.keyObjectNum < hoKeyObject)
        {
            hoControl.ChangeEnabled(false, false, true, true, true);
        }
        else
        {
            hoControl.passive = true;
            hoControl.ChangeEnabled(true, true, true, true, true);
        }
    }
}
