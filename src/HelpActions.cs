/*
 * Pages through help text in this window with a cross-fade. Two text objects take turns:
 * ChangePage writes the text for "Page" plus the current number, from the text section named after
 * the window, into the hidden object and fades it in while the shown one fades out. NextPage and
 * PrevPage move the page number with wrap-around, and SetFromConfig takes the start page and page
 * count from the saved config, seeding them from the defaults when absent.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class HelpActions : MonoBehaviour
{
    BaseWindowControl windowControl = null;
    GameObject[] textPages;
    /// <summary>
    /// Pages are numbered 1 to pageNumber.
    /// </summary>
    int currentPage = 1;
    int pageNumber = 8;
    int currentObj = 0; //0-1
    /// <summary>
    /// Duration of each fade in ChangePage, in seconds.
    /// </summary>
    float changeTime = 0.5f;

    void OnEnable()
    {
        Msg.AddListener(this.gameObject, "NextPage", new MsgDelegate1(NextPage));
        Msg.AddListener(this.gameObject, "PrevPage", new MsgDelegate1(PrevPage));
        Msg.AddListener(this.gameObject, "SetFromConfig", new MsgDelegate1(SetFromConfig));
    }

    void OnDisable()
    {
        Msg.RemoveListener(this.gameObject, "NextPage", new MsgDelegate1(NextPage));
        Msg.RemoveListener(this.gameObject, "PrevPage", new MsgDelegate1(PrevPage));
        Msg.RemoveListener(this.gameObject, "SetFromConfig", new MsgDelegate1(SetFromConfig));
    }

    public void Awake()
    {
        windowControl = this.gameObject.GetComponent<BaseWindowControl>();
        textPages = new GameObject[2];
        textPages[0] = BaseControl.FindChildGO(this.gameObject, "Helpers/textPage1", true);
        textPages[1] = BaseControl.FindChildGO(this.gameObject, "Helpers/textPage2", true);
        // Both pages start hidden with fade time 0, so the first ChangePage fades one in from
        // nothing.
        Sprt.FadeShow(textPages[0], false, 1f, 0f, false, true);
        Sprt.FadeShow(textPages[1], false, 1f, 0f, false, true);
    }

    private void ChangePage()
    {
        string whichPage = "Page" + currentPage.ToString();
		string textMessage = Reg.GetText(windowControl.iName, whichPage);
        int nextObj = 0;
        if (currentObj == 0)
        {
            nextObj = 1;
        }
        else
        {
            nextObj = 0;
        }
        
        SpriteTextMeshExtentions.SpriteTextSet(textPages[nextObj], textMessage);
        //reset text size to default
        SpriteTextMeshExtentions.SpriteTextRebuildSize(textPages[nextObj]);
                
        Sprt.FadeShow(textPages[currentObj], false, 1f, changeTime, false, true);
        Sprt.FadeShow(textPages[nextObj], true, 1f, changeTime, false, true);

        // Swapping the index makes the next change fade out the page just shown.
        currentObj = nextObj;
    }
    
    private void NextPage(object paramHash)
    {
        currentPage++;

        // E.g. with 8 pages, going forward from page 8 gives page 1.
        if (currentPage > pageNumber)
        {
            currentPage = 1;
        }

        ChangePage();
    }

    private void PrevPage(object paramHash)
    {
        currentPage--;

        // E.g. going back from page 1 gives pageNumber, 8 by default.
        if (currentPage < 1)
        {
            currentPage = pageNumber;
        }

        ChangePage();
    }

    private void SetFromConfig(object paramHash)
    {
        if (!windowControl.iConfig.Contains("Saved"))
        {
            windowControl.iConfig.Add("Saved", new Hashtable());
        }

        // A value under "Saved" that is not a Hashtable is replaced with a new table.
        Hashtable saved = windowControl.iConfig["Saved"] as Hashtable;
        if (saved == null)
        {
            saved = new Hashtable();
            windowControl.iConfig["Saved"] = saved;
        }

        // Missing keys are seeded from the current fields, so the defaults 1 and 8 are stored on
        // first use and stored values win afterwards.
        if (!saved.Contains("CurrentPage"))
        {
            saved.Add("CurrentPage", currentPage);
        }
        currentPage = (int)saved["CurrentPage"];

        if (!saved.Contains("PageNumber"))
        {
            saved.Add("PageNumber", pageNumber);
        }
        pageNumber = (int)saved["PageNumber"];

        ChangePage();
    }
}
