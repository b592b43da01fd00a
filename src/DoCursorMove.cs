/*
 * Drags its GameObject with Cur.worldPos while keeping the grab offset. It can optionally clamp
 * the object inside a named collider of its window and raise it above other dragged items. OnParse
 * reads the "over", "return" and "limitCollider" keys, and OnInit records the start position,
 * offset, limit rectangle and depth order. OnUpdate moves the object every frame, and OnKill can
 * tween it back to where the drag began before firing the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class DoCursorMove : Do
{
    //---------------------
    public bool over = false;
    public bool ret = false;

    public string limitCollider = string.Empty;
    //---------------------
    Vector3 _offset;
    Vector3 _oldpos;

    GameObject _limitColliderGO;
    /// <summary>
    /// X/y rectangle of the limit collider, built from its lossy bounds minimum and size.
    /// </summary>
    Rect _limitRect;
    
    Vector3 _goExtents;
    
    /// <summary>
    /// Shared through the window's iInterwindowHash under "GOUpperPosList", so every over-drag in
    /// the same window uses one list, most recently grabbed first.
    /// </summary>
    List<GameObject> _goUpperPosList;

    //--------------------------------------------------------------------
    protected override void OnParse(System.Collections.Hashtable hash)
    {
        if (hash.Contains("over"))
        {
            over = (bool)hash["over"];
        }
        if (hash.Contains("return"))
        {
            ret = (bool)hash["return"];
        }
        if (hash.Contains("limitCollider"))
        {
            limitCollider = (string)hash["limitCollider"];
        }

    }
    //--------------------------------------------------------------------
    protected override void OnInit()
    {

        //если был задан лимитер для доктора - грузим его
        GameObject locWindowGO = null;
        if (!string.IsNullOrEmpty(limitCollider))
        {
            locWindowGO = BaseControl.GetWindowGO(gameObject);
            if (locWindowGO != null)
            {
                _limitColliderGO = BaseControl.FindChildGO(locWindowGO, limitCollider);
                Vector3 boundsMin = _limitColliderGO.GetLossyBoundsMin();
                Vector3 boundsSize = _limitColliderGO.GetLossySize();
                    _limitRect = new Rect(boundsMin.x, boundsMin.y, boundsSize.x, boundsSize.y);
                _goExtents = gameObject.GetLossyExtents();
            }
        }
        
        if (over)
        {

            if(locWindowGO == null)
                locWindowGO = BaseControl.GetWindowGO(gameObject);

            BaseWindowControl wndControl = locWindowGO.GetControl<BaseWindowControl>();
            if (wndControl != null)
            {
                _goUpperPosList = wndControl.iInterwindowHash["GOUpperPosList"] as List<GameObject>;
                if (_goUpperPosList == null)
                {
                    _goUpperPosList = new List<GameObject>();
                    wndControl.iInterwindowHash.AddEx("GOUpperPosList", _goUpperPosList);
                }

                // The grabbed object goes to z 0 and the head of the list, and each other entry
                // gets z = index * 10. A list of [A, B, C] with A grabbed puts A at 0, B at 10 and
                // C at 20.
                gameObject.transform.localPosition = gameObject.transform.localPosition.ReplaceZ(0);

                _goUpperPosList.Remove(gameObject);
                _goUpperPosList.Insert(0, gameObject);

                GameObject go;
                for(int i = 1; i < _goUpperPosList.Count;i++)
                {
                    go = _goUpperPosList[i];
                    if (go != null)
                    {
                        go.transform.localPosition = go.transform.localPosition.ReplaceZ(i * 10);
                    }
                }
            }
        }
        // Recorded after the z change, so a return tween goes back to z 0 when over is on and the
        // window control was found.
        _oldpos = gameObject.transform.localPosition;

        // Keeping this offset stops the object jumping so that its pivot sits under the pointer on
        // the first update.
        _offset = gameObject.transform.localPosition - Cur.worldPos;
    }
    //--------------------------------------------------------------------
    protected override void OnUpdate()
    {

        Vector3 pos = Cur.worldPos + _offset;

        if (!string.IsNullOrEmpty(limitCollider))
        {
            //проверка на "границы"
            Vector3 goMin = pos - _goExtents;
            Vector3 goMax = pos + _goExtents;

            // Pushes the object back inside along each axis. Example: with rect xMin 0, xMax 100
            // and half-width 10, a pos.x of 5 gives goMin.x -5, so pos.x becomes 10. The max check
            // runs second, so an object wider than the rect ends up aligned to the max edge.
            if (goMin.x < _limitRect.xMin)
            {
                pos.x = _limitRect.xMin + _goExtents.x;
            }
            if (goMax.x > _limitRect.xMax)
            {
                pos.x = _limitRect.xMax - _goExtents.x;
            }

            if (goMin.y < _limitRect.yMin)
            {
                pos.y = _limitRect.yMin + _goExtents.y;
            }
            if (goMax.y > _limitRect.yMax)
            {
                pos.y = _limitRect.yMax - _goExtents.y;
            }
        }
            

        if (!over)
        {
            pos.z = 0;
        }
        else
        {
            pos.z = _oldpos.z;
        }
        
        gameObject.transform.localPosition = pos;

    }
    //--------------------------------------------------------------------
    protected override void OnKill()
    {
        if (ret)
        {
            if (over && _goUpperPosList != null)
            {
                _goUpperPosList.Remove(gameObject);
            }
            // iTween attaches the tween to the GameObject, not to this component, so it keeps
            // running after Kill destroys the component.
            iTween.MoveTo(gameObject, iTween.Hash("name", gameObject.name + "RetFromDrag",
                "isLocal", true,
                "position", _oldpos,
                "easetype", iTween.EaseType.easeOutQuad,
                "time", 0.2f));
        }

        CallbackAction();
    }
    //--------------------------------------------------------------------
    //--------------------------------------------------------------------
    //--------------------------------------------------------------------
    //--------------------------------------------------------------------
}
