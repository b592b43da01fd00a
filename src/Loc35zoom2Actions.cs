/*
 * Runs a two-dial lock mini-game. Each click on a "Roll" control advances that dial one of ten
 * places, turning the dial and scrolling a digit strip in its indicator. At wake the digit strip
 * is cut from the digitsBar1 mesh's texture, which also sets the static scale values the scroll
 * callbacks rely on, so DoAwake must run before any SetPos. Dial places are saved under "Chips"
 * after every click and restored with zero-time moves. The lock counts as solved with dial one at
 * place 3 and dial two at place 7.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine;

public class Loc35zoom2Actions : MGActions
{
    public Texture shkalaTexture;
    public Material shkalaMaterial;

    //чипы, индикаторы
    public GameObject[] _chips = new GameObject[2];
    public GameObject[] _ind = new GameObject[2];
    /// <summary>
    /// Local positions of the two indicator sprites, indexed like _chips and _chipPlace.
    /// </summary>
    Vector3[] _indPos = new Vector3[] { new Vector3(400.5f, 499f, 885f), new Vector3(574.5f, 499f, 885f)  };

    Material _mat;
    /// <summary>
    /// Set by GetShkalaTexture from the cut texture's height: _texel is one pixel row in UV units
    /// and _offset is the 70-row window an indicator shows. Both are static, so every instance
    /// shares the last computed values.
    /// </summary>
    static float _texel, _offset;

    string _ctrlPrefix = "Roll";
    /// <summary>
    /// Current place of each dial, from 1 to 10. Place p is shown at 36·p degrees, so place 1 sits
    /// at 36 and place 10 at 360.
    /// </summary>
    public int[] _chipPlace = new int[] { 1, 1 };
    /// <summary>
    /// Ten rows of one tile each; SetPos also uses y + 1 = 11 as the point where the place wraps
    /// back to 1.
    /// </summary>
    readonly Vector2 _tileSize = new Vector2(1, 10);

    private const float chipMoveTime = 0.3f;

    protected override void DoOnEnable()
    {
        Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
    }
    protected override void DoOnDisable()
    {
        Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
    }
    protected override void DoAwake()
    {
        timeBeforeLocationSolved = 0.4f;

        //найти чип
        foreach (string ctrlName in windowControl.iInterfaceControls.Keys)
            if (ctrlName.StartsWith(_ctrlPrefix))
            {
                // Control names carry a 1-based dial number after the prefix, so "Roll2" gives
                // index 1. A name with a non-numeric tail would make Convert.ToInt32 throw.
                string numS = ctrlName.Replace(_ctrlPrefix, string.Empty);
                int num = Convert.ToInt32(numS) - 1;
                _chips[num] = windowControl.iInterfaceControls[ctrlName].gameObject;
                //повернуть под нулевым углом (в положении "1")
                iTween.RotateTo(_chips[num], iTween.Hash(
                    "time", 0,
                    "islocal", true,
                    "z", 36,
                    "easetype", "linear"
                    ));
            }

        shkalaTexture = GetShkalaTexture(BaseControl.FindChildGO(gameObject, "digitsBar1", true));
        _mat = Resources.Load("Materials/Shkala1") as Material;
        // The loaded material is given the cut strip, so both indicators sample the same texture.
        _mat.mainTexture = shkalaTexture;

        for (int i = 0; i < _chipPlace.Length; i++)
        {
            _ind[i] = Sprt.Create(Vector3.zero, new Vector2(60f, 70f));
            _ind[i].transform.parent = gameObject.transform;
            _ind[i].transform.localPosition = _indPos[i];
            Sprt.Mat(_ind[i], _mat);
            // Picks tile _chipPlace[i] - 1 of the 1×10 grid, so place 1 shows the first row.
            Sprt.Tile(_ind[i], _tileSize, _chipPlace[i] - 1, true);
        }
    }

    /// <summary>
    /// Cuts out the part of the main texture covered by the mesh's UVs: the loop finds the min and
    /// max UV over all vertices, and these are scaled to pixels. Two rows are dropped at the bottom
    /// and two at the top; for example, a 512-high texture with UV y from 0.25 to 0.75 gives y =
    /// 130 and h = 252. Returns null when the material's texture is not a Texture2D, which leaves
    /// _texel and _offset unchanged.
    /// </summary>
    static Texture GetShkalaTexture(GameObject goZshkala)
    {
        MeshFilter meshFilter = goZshkala.GetComponent<MeshFilter>();
        Mesh mesh = meshFilter.sharedMesh;
        Vector2[] uv = mesh.uv;
        Vector2 uvMin = uv[0];
        Vector2 uvMax = uv[0];

        for (int v = 1; v < uv.Length; v++)
        {
            if (uv[v].x < uvMin.x)
                uvMin.x = uv[v].x;
            if (uv[v].y < uvMin.y)
                uvMin.y = uv[v].y;
            if (uv[v].x > uvMax.x)
                uvMax.x = uv[v].x;
            if (uv[v].y > uvMax.y)
                uvMax.y = uv[v].y;
        }

        Texture2D texMain = goZshkala.renderer.sharedMaterial.mainTexture as Texture2D;
        if (texMain == null) return null;

        //недрять новую текстуру со сдвигом от рисунка на фоне
        int x = (int)(uvMin.x * texMain.width);
        int y = (int)(uvMin.y * texMain.height) + 2;
        int w = (int)((uvMax.x - uvMin.x) * texMain.width);
        int h = (int)((uvMax.y - uvMin.y) * texMain.height) - 4;

        Texture2D res = new Texture2D(w, h, TextureFormat.ARGB32, false);
        res.name = "ShkalaTexture";

        Color[] pixels = texMain.GetPixels(x, y, w, h);
        res.SetPixels(pixels);
        res.Apply();

        // For example, h = 252 gives _texel ≈ 0.00397 and _offset ≈ 0.278.
        _texel = 1f / res.height;
        _offset = 70f / res.height;

        return res;
    }

    protected override void DoSaveToConfig(Hashtable miniGameSaved)
    {
        ArrayList posArr;
        // Reuses an existing list, so the same ArrayList object in the saved table is refilled. If
        // the stored value is not an ArrayList, posArr is null and nothing is written.
        if (miniGameSaved.Contains("Chips"))
            posArr = miniGameSaved["Chips"] as ArrayList;
        else
        {
            posArr = new ArrayList();
            miniGameSaved.Add("Chips", posArr);
        }

        if (posArr != null)
        {
            posArr.Clear();
            for (int i = 0; i < _chipPlace.Length; i++)
                posArr.Add(_chipPlace[i]);
        }
    }

    protected override bool DoCheckSolve()
    {
        if (_chipPlace[0] == 3 && _chipPlace[1] == 7)
            return true;

        return false;
    }

    protected override void DoFinalMove()
    {
        //nothing to do
    }

    protected override void DoSetFromConfig(Hashtable miniGameSaved)
    {
        if (miniGameSaved.Contains("Chips"))
        {
            ArrayList posArr = miniGameSaved["Chips"] as ArrayList;
            if (posArr != null)
                for (int i = 0; i < _chipPlace.Length; i++)
                    SetPos(i, (int)posArr[i], 0f);
        }
    }

    void SetPos(int chip, int place, float time)
    {
        int curPlace = _chipPlace[chip];
        _chipPlace[chip] = place;
        // Clicking past place 10 passes 11, which is stored as 1. The scroll below still runs up
        // to 71·11, so this animation keeps moving forward.
        if (place == _tileSize.y + 1)
            _chipPlace[chip] = 1;

        //развернуть чип
        int angle = 36 * _chipPlace[chip];
        iTween.RotateTo(_chips[chip], iTween.Hash(
            "time", time,
            "islocal", true,
            "z", angle,
            "easetype", "linear"
            ));

        // Scroll values are in texture rows, 71 per place, and are animated from the old place to
        // the new one. The update callback, Scroll0 or Scroll1, is chosen by name from the dial
        // index.
        int from = 71 * curPlace;
        int to = 71 * place;

        iTween.ValueTo(gameObject, iTween.Hash(
            "time", time,
            "from", from,
            "to", to,
            "onupdatetarget", gameObject,
            "onupdate", "Scroll" + chip.ToString()
            ));
    }

    //скролинг индикатора
    void Scroll0(int num)
    {
        MeshFilter mf = _ind[0].GetComponent<MeshFilter>();
        Mesh mesh = mf.mesh;
        Vector2[] uv = mesh.uv;
        // Maps a row count to the bottom V of the visible window, counting down from the top of
        // the strip; for example, num = 71 on a 252-row strip gives move ≈ 0.718, and the quad
        // spans upward from there by _offset. mf.mesh gives this indicator its own mesh instance,
        // so editing it does not change the other indicator.
        float move = 1f - num * _texel;


        uv[0] = new Vector2(0, move);
        uv[1] = new Vector2(1, move);
        uv[2] = new Vector2(0, move + _offset);
        uv[3] = new Vector2(1, move + _offset);

        mesh.uv = uv;
    }
    void Scroll1(int num)
    {
        MeshFilter mf = _ind[1].GetComponent<MeshFilter>();
        Mesh mesh = mf.mesh;
        Vector2[] uv = mesh.uv;
        // Same mapping as Scroll0, applied to the second indicator.
        float move = 1f - num * _texel;


        uv[0] = new Vector2(0, move);
        uv[1] = new Vector2(1, move);
        uv[2] = new Vector2(0, move + _offset);
        uv[3] = new Vector2(1, move + _offset);

        mesh.uv = uv;
    }

    protected override void DoQuickSolve()
    {
        //nothing to do
    }

    void ChipMouseDown(object paramHash)
    {
        Hashtable htParm = paramHash as Hashtable;
        if (htParm == null) return;
        BaseControl ctrl = (BaseControl)htParm["Sender"];
        if (ctrl == null) return;

        string numS = ctrl.iName.Replace(_ctrlPrefix, string.Empty);
        // The dial index comes from the sender's name, parsed the same way as in DoAwake.
        int num = Convert.ToInt32(numS) - 1;

        SoundMgr.PlaySound(null, "Loc_35_zoom2/LockTurn");

        SetPos(num, _chipPlace[num] + 1, chipMoveTime);

        SaveToConfig();

        // The check waits chipMoveTime, so the solve test runs after the click's 0.3 s tween has
        // finished.
        StartCoroutine("WaitAndCheck");
    }

    IEnumerator WaitAndCheck()
    {
        yield return new WaitForSeconds(chipMoveTime);
        CheckSolve();
    }


}
