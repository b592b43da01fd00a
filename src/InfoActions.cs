/*
 * Shows a scrolling credits picture and opens a forum page. Awake hides the credits plane, and
 * InitScroll loads a Credits.png for the current language from the application folder as the
 * material's second texture, recording the mesh and per-pixel sizes that Scroll needs. ShowCredits
 * sets how far to scroll and starts ShowCreditsCor, which fades the plane in and moves the second
 * UV set one texture pixel per step, fading out and starting over each time the end is reached
 * until HideCredits stops it. OpenForum reads the address from a Forum.url file and opens it.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class InfoActions : MonoBehaviour
{
	private GameObject scroll;
	public int i = 20; // *-1
    public int hideI = -1278; //*-1 height(1426/1476/2*4) = 110/120/150  
    public int wndHeight = 400;
    private float offset;
    private float texel;
    Mesh m;
	
	void OnEnable()
    {
        Msg.AddListener(this.gameObject, "ShowCredits", new MsgDelegate1(ShowCredits));
        Msg.AddListener(this.gameObject, "HideCredits", new MsgDelegate1(HideCredits));
        Msg.AddListener(this.gameObject, "OpenForum", new MsgDelegate1(OpenForum));
    }

    void OnDisable()
    {
        Msg.RemoveListener(this.gameObject, "ShowCredits", new MsgDelegate1(ShowCredits));
        Msg.RemoveListener(this.gameObject, "HideCredits", new MsgDelegate1(HideCredits));
        Msg.RemoveListener(this.gameObject, "OpenForum", new MsgDelegate1(OpenForum));
    }
	
	void Awake()
	{
        scroll = BaseControl.FindChildGO(this.gameObject, "creditsBack", true);
        Sprt.FadeShow(scroll, false, 1f, 0f, false, false);
        StartCoroutine(InitScroll());
	}

    IEnumerator InitScroll()
    {
        Texture _tex = scroll.renderer.material.mainTexture;
        scroll.renderer.material = Resources.Load("Materials/Credits_mat") as Material;
        scroll.renderer.material.mainTexture = _tex;

        string path = "file:///" + PathUtils.GetAppPath() + "/Load/Texts/" + 
                Reg.Get<string>("SETTINGS", "Language") + "/Credits.png";

        LoadParams lp = LoadParams.Create(path);
        // On a load error m stays unset, and Scroll then leaves the mesh as it is.
        yield return StartCoroutine(LoadMgr.GetInstance().LoadWWW(lp));
        if (lp.err == null)
        {
            scroll.renderer.material.SetTexture("_SecondTex", lp.www.texture);
            m = scroll.GetComponent<MeshFilter>().mesh;
            offset = m.bounds.size.y / lp.www.texture.height; //offset now in pix
            texel = 1f/lp.www.texture.height;
        }
    }

	void ShowCredits(object paramHash)
	{
        int tScroll = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable);
		// E.g. wndHeight 400 and tScroll 1000 give hideI -600; a tScroll of 400 or less keeps the
		// previous hideI.
		if (tScroll > wndHeight)
        {
            hideI = wndHeight - tScroll; //-(tScroll - wndHeight)
            
        }
		// Started by name so that HideCredits can stop it with StopCoroutine(string).
		StartCoroutine("ShowCreditsCor");
	}
    
    IEnumerator ShowCreditsCor()
    {
		float tm = 0.5f;
        i=20; //reset
		Scroll(i);
		Sprt.FadeShow(scroll, true, 1f, tm*2, false, false);
		// The fade takes 1 s and the wait 1.5 s, so scrolling starts after the plane is fully
		// shown.
		yield return new WaitForSeconds(tm*3);
        float tStep = 0.02f;
        while (true)
        {
			Scroll(i);
            // Each 0.02 s step lowers i by 1 and moves the picture by one texture pixel; from 20
            // down to -600 that is 620 steps, about 12.4 s plus frame delays.
            i--;
            yield return new WaitForSeconds(tStep);
			if (i < hideI)
			{
				Sprt.FadeShow(scroll, false, 1f, tm*2, false, false);
				yield return new WaitForSeconds(tm*3);
				i=20; //reset
				Scroll(i);
				Sprt.FadeShow(scroll, true, 1f, tm*2, false, false);
				yield return new WaitForSeconds(tm*3);
			}            
        }        
    }
    
    private void Scroll(int num)
    {
        if (m == null) return; // the credits picture is not loaded (yet)
		Vector2[] uvs = m.uv; //offs y
		// E.g. for a 2000-pixel texture texel is 0.0005, so i 20 gives 0.01, and the strip shown
		// spans v from to-offset up to to.
		float to = num*texel; // min-128 max-1378
		uvs[0] = new Vector2(0f , to-offset); // point1(0,0offs)
		uvs[1] = new Vector2(1f , to-offset); // point2(1,0offs)
		uvs[2] = new Vector2(0f , to);        // point3(0, 1) 
		uvs[3] = new Vector2(1f , to); 
        // Only uv2 is rewritten, so the first UV set used for the main texture stays as it is.
        m.uv2 = uvs;    
    }
    
	void HideCredits(object paramHash)
	{
		float tm = 0.1f;
		// The fade-out here takes 0.1 s, quicker than the 1 s fades of the show loop.
		StopCoroutine("ShowCreditsCor");
		Sprt.FadeShow(scroll, false, 1f, tm, false, false);
	}    

    void OpenForum(object paramHash)
    {
        string _url = LoadForumURL();
        if (!string.IsNullOrEmpty(_url)) Application.OpenURL(_url);
    }

    string LoadForumURL()
    {
        // In the editor the Load folder is looked up inside the path PathUtils.GetDataPath
        // returns, in a build one level above it.
        string path = Application.isEditor ? "/Load/Forum.url" : "/../Load/Forum.url";
        string resultstr = string.Empty;

        path = PathUtils.GetDataPath() + path;

        // get url from file
        if (File.Exists(path))
        {
            StreamReader fileRead = new StreamReader(path);
            // Returns the text after the first "=" of the first line starting with "URL="; a
            // missing file or no such line gives an empty string, and OpenForum then opens
            // nothing.
            while (fileRead.Peek() >= 0)
            {
                var line = fileRead.ReadLine();
                if (!string.IsNullOrEmpty(line) && line.StartsWith("URL="))
                {
                    resultstr = line.SubstrAfterFirst("=");
                    break;
                }
            }
            fileRead.Close();
        }
        return resultstr;
    }
}
