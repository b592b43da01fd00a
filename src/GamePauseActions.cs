/*
 * Closes the pause window on an "Escape" message by going back to the previous window, but only
 * while "GamePause" is current and no window change is running.
 */
using UnityEngine;
using ObteRia;

public class GamePauseActions : MonoBehaviour
{
    /// <summary>
    /// Static because the static Escape handler uses it; the last Awake decides which window
    /// control it holds.
    /// </summary>
    static BaseWindowControl windowControl = null;

    void OnEnable()
    {
        Msg.AddListener("Escape", Escape);
    }
    
    void OnDisable()
    {
        Msg.RemoveListener("Escape", Escape);
    }

    static void Escape()
    {
		WindowMgr wMgr = WindowMgr.GetInstance();
        if (!wMgr.showInProgress)
        {
            if (wMgr.currWindowName == "GamePause")
            {
                windowControl.CallAction("DisableNoSave");
                wMgr.ShowPrevious();
                windowControl.CallAction("EnableNoSave");
            }
        }
    }

    public void Awake()
    {
        windowControl = this.gameObject.GetComponent<BaseWindowControl>();
    }
}
