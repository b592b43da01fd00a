/*
 * Runs a sliding puzzle in which twelve chips move along a fixed graph of seventeen places, one
 * edge at a time, into a free neighbouring place. A press on a chip picks that chip and the free
 * neighbours it may enter. Update then drags it along the edge that best matches the cursor
 * direction, and it commits the move near the far end, saving positions and testing the solve rule
 * after each move. Positions are kept twice, as the chip held by each place and as the place of
 * each chip, and both records must change together. Solving locks the chips, spins two owls and
 * slides a lock aside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia;

public class Loc08Actions : MGActions {

    /// <summary>
    /// Free places next to the dragged chip's place, recomputed on each press and after each
    /// committed move; SelectLink chooses only among these.
    /// </summary>
    [SerializeField]
    List<int> _links;
    /// <summary>
    /// Vector from the chip's current place to the chosen target place; the cursor offset is
    /// projected onto it.
    /// </summary>
    [SerializeField]
    Vector3 _path;
    GameObject _owlUp, _owlDown, _waling;

    [SerializeField]
    private Hashtable chips;

    /// <summary>
    /// Board graph indexed by place number and filled by SetPlaces; each entry holds the index of
    /// the chip on it, or -1 when empty.
    /// </summary>
    [SerializeField]
    Place[] _places = new Place[17];
    /// <summary>
    /// Chip objects indexed by the number in their interface control name.
    /// </summary>
    GameObject[] _chips = new GameObject[12];

    /// <summary>
    /// Place index of each chip, the reverse of Place.chip.
    /// </summary>
    [SerializeField] 
    public int[] _chipPlace = new int[12];

    /// <summary>
    /// Chip being dragged, or -1 when no drag is active; it is set only when the pressed chip has
    /// at least one free neighbour.
    /// </summary>
    [SerializeField]
    int _needMove = -1;
    int _needRotate = -1;

    /// <summary>
    /// Target place of the current drag, or -1 while no edge is chosen.
    /// </summary>
    [SerializeField]
    int _linkToMove = -1;

    protected override void DoOnEnable ()
    {
        Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
    }

    protected override void DoOnDisable ()
    {
        Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
    }
    
    protected override void DoAwake()
    {
        timeBeforeLocationSolved = 3f;
        // A key such as Chip7 gives array index 7, so the names have to fall in Chip0 to Chip11 to
        // fit the twelve slots.
        foreach (string key in windowControl.iInterfaceControls.Keys)
        {
            if (key.StartsWith("Chip"))
            {
                int index = System.Convert.ToInt32(key.Replace("Chip", string.Empty));
                _chips[index] = windowControl.iInterfaceControls[key].gameObject;
            }
        }

        _owlUp = BaseControl.FindChildGO(gameObject, "owl_blue", true);
        _owlDown = BaseControl.FindChildGO(gameObject, "owl_red", true);
        _waling = BaseControl.FindChildGO(gameObject, "lock", true);

        // Starts with the lock closed, placed at once with no tween and no sound.
        WallingMove(false, true);

        SetPlaces();
    }

    /// <summary>
    /// Positions are in local coordinates. Each neighbour list mirrors the other end, so every edge
    /// can be walked both ways; for example, place 4 links to 0, 3, 5 and 7, and each of those
    /// lists 4.
    /// </summary>
    void SetPlaces()
    {
        _places[0] = new Place(new Vector2(307f, 341f), new int[] { 4 });
        _places[1] = new Place(new Vector2(375.5f, 650f), new int[] { 2 });
        _places[2] = new Place(new Vector2(376.5f, 533f), new int[] { 1, 6 });
        _places[3] = new Place(new Vector2(375.5f, 407f), new int[] { 4 });
        _places[4] = new Place(new Vector2(375f, 340f), new int[] { 0, 3, 5, 7 });
        _places[5] = new Place(new Vector2(375.5f, 223f), new int[] { 4 });
        _places[6] = new Place(new Vector2(491f, 530f), new int[] { 2, 8 });
        _places[7] = new Place(new Vector2(493f, 340f), new int[] { 4, 8 });
        _places[8] = new Place(new Vector2(588f, 435f), new int[] { 6, 7, 9, 10 });
        _places[9] = new Place(new Vector2(686f, 530f), new int[] { 8, 12 });
        _places[10] = new Place(new Vector2(681f, 340f), new int[] { 8, 14 });
        _places[11] = new Place(new Vector2(801.5f, 649f), new int[] { 12 });
        _places[12] = new Place(new Vector2(801.5f, 533f), new int[] { 11, 9 });
        _places[13] = new Place(new Vector2(802f, 407f), new int[] { 14 });
        _places[14] = new Place(new Vector2(801.5f, 340f), new int[] { 10, 13, 15, 16 });
        _places[15] = new Place(new Vector2(801.5f, 224f), new int[] { 14 });
        _places[16] = new Place(new Vector2(869.5f, 341f), new int[] { 14 });
    }

    [System.Serializable]
    class Place
    {
        public Vector2 pos;
        public int[] links;
        public int chip;
        public Place(Vector2 position, int[] neighbors)
        {
            pos = position;
            links = neighbors;
            chip = -1;
        }
    }

    public void Update()
    {
        // While a chip is held, the cursor offset from the chip's place drives its position along
        // one edge.
        if (_needMove != -1)
        {
            Vector2 wp = Cur.worldPos;
            Vector2 cM = wp - _places[_chipPlace[_needMove]].pos;

            // The edge is chosen once, from the first cursor offset, and is kept until the chip
            // comes near either end.
            if (_linkToMove == -1)
            {
                _linkToMove = SelectLink(cM);
                _path = _places[_linkToMove].pos - _places[_chipPlace[_needMove]].pos;
            }

            // Only offsets less than 90 degrees from the edge move the chip; behind its start
            // place it stays where it was last drawn.
            if (Vector3.Angle(_path, (Vector3)cM) < 90f)
            {
                // t is the share of the edge covered. From place 4 (375,340) toward place 7
                // (493,340), the path is (118,0); a cursor at (434,350) gives offset (59,10),
                // projection (59,0), t = 0.5, and the chip is drawn at (434,340).
                Vector3 v3Proj = Vector3.Project(cM, _path);
                float t = v3Proj.magnitude / _path.magnitude;
                wp = Vector3.Lerp(_places[_chipPlace[_needMove]].pos, _places[_linkToMove].pos, t);
                _chips[_needMove].transform.position = Sprt.ReplaceZ(wp, _chips[_needMove].transform.position);

                // Past 95 percent the move commits: the target takes the chip number, the source
                // empties, and later offsets are measured from the new place.
                if (t > 0.95f)
                {
                    _places[_linkToMove].chip = _places[_chipPlace[_needMove]].chip;
                    _places[_chipPlace[_needMove]].chip = -1;

                    _chipPlace[_needMove] = _linkToMove;
                    SaveToConfig();
                    _links = GetLinks(_needMove);
                    _linkToMove = -1;
                    CheckSolve();
                }
                // Back near the start, the edge is released so the next frame can choose another
                // direction.
                if (t < 0.05f)
                {
                    _linkToMove = -1;
                }
            }
        }
    }

    /// <summary>
    /// Returns the free neighbour whose direction from the dragged chip's place makes the smallest
    /// angle with vM; on a tie the earlier entry wins because the test is strict.
    /// </summary>
    int SelectLink(Vector3 vM)
    {
        Vector2[] directions = new Vector2[_links.Count];
        float angle = 360f; int index = 0;
        for (int i = 0; i < _links.Count; i++)
        {
            directions[i] = _places[_links[i]].pos - _places[_chipPlace[_needMove]].pos;
            float ang = Vector2.Angle(vM, directions[i]);
            if (ang < angle)
            {
                angle = ang;
                index = i;
            }
        }
        return _links[index];
    }

    /// <summary>
    /// Lists the neighbours of chip idx's place that hold no chip; the list is empty when the chip
    /// is boxed in.
    /// </summary>
    List<int> GetLinks(int idx)
    {
        List<int> neighbors = new List<int>();
        int place = _chipPlace[idx];
        for (int i = 0; i < _places[place].links.Length; i++)
        {
            int p = _places[place].links[i];
            if (_places[p].chip == -1)
            {
                neighbors.Add(p);
            }
        }
        return neighbors;
    }

    /// <summary>
    /// Places a chip at once and writes both position records; the chip's former place is not
    /// cleared, so this is used to lay out chips from saved data.
    /// </summary>
    void SetPos(int chip, int place)
    {
        _chips[chip].transform.localPosition = Sprt.ReplaceZ(_places[place].pos, _chips[chip].transform.localPosition);
        _places[place].chip = chip;
        _chipPlace[chip] = place;
    }

    /// <summary>
    /// Open puts the lock at local x 303 and closed at 189; only the animated path tweens it over
    /// timeBeforeLocationSolved and plays the unlock sound.
    /// </summary>
    void WallingMove(bool open, bool quick = false)
    {
        Vector3 position = _waling.transform.localPosition;
        if (open)
            position.x = 303f;
        else
            position.x = 189f;
        if (quick)
            _waling.transform.localPosition = position;
        else
        {
            iTween.MoveTo(_waling, iTween.Hash("position", position, "time", timeBeforeLocationSolved,
                                                "easetype", iTween.EaseType.easeOutSine, "isLocal", true));
            SoundMgr.PlaySound(null, "Loc_08/Unlock");
        }
    }

    /// <summary>
    /// The saved table maps each chip index, as a string, to its place index; all twelve keys are
    /// read and cast to int.
    /// </summary>
    protected override void DoSetFromConfig(Hashtable miniGameSaved)
    {
        if (miniGameSaved.Contains("Chips"))
        {
            chips = miniGameSaved["Chips"] as Hashtable;
            if (chips != null)
            {
                for (int i = 0; i < _chips.Length; i++)
                {
                    SetPos(i, (int)chips[i.ToString()]);
                }
            }
        }

    }

    /// <summary>
    /// Reuses the stored Chips table when one exists and writes or overwrites one entry per chip.
    /// </summary>
    protected override void DoSaveToConfig(Hashtable miniGameSaved)
    {
        if (miniGameSaved.Contains("Chips"))
            chips = miniGameSaved["Chips"] as Hashtable;
        else
        {
            chips = new Hashtable();
            miniGameSaved.Add("Chips", chips);
        }
        for (int i = 0; i < _chips.Length; i++)
        {
            if (chips.Contains(i.ToString()))
                chips[i.ToString()] = _chipPlace[i];
            else
                chips.Add(i.ToString(), _chipPlace[i]);
        }

    }

    /// <summary>
    /// Plays the install sound on every check. Solved when places 0, 3, 5, 13, 15 and 16 hold chips
    /// 6 to 11 and places 1, 2, 6, 9, 11 and 12 hold chips 0 to 5. The tests for greater than 5
    /// already exclude empty places, while the tests for less than 6 need the extra checks against
    /// -1.
    /// </summary>
    protected override bool DoCheckSolve()
    {
        SoundMgr.PlaySound(null, "Loc_08/PieceInstall");
        if (_places[0].chip > 5 && _places[3].chip > 5 && _places[5].chip > 5 && _places[13].chip > 5
            && _places[15].chip > 5 && _places[16].chip > 5 && _places[1].chip < 6 && _places[2].chip < 6
            && _places[6].chip < 6 && _places[9].chip < 6 && _places[11].chip < 6 && _places[12].chip < 6
            && _places[1].chip > -1 && _places[2].chip > -1
            && _places[6].chip > -1 && _places[9].chip > -1
            && _places[11].chip > -1 && _places[12].chip > -1)
        {
            return true;
        }
        return false;
    }

    protected override void DoFinalMove()
    {
        for (int i = 0; i < _chips.Length; i++)
        {
            _chips[i].ControlAlive(false);
        }
        Cur.Set(Cur.Types.Default);
        // The owls make one full turn in opposite directions, taking as long as the lock slide.
        iTween.RotateAdd(_owlUp, iTween.Hash("amount", new Vector3(0f, 0f, 360f), "time", timeBeforeLocationSolved,
                                                "easetype", "easeOutSine"));
        iTween.RotateAdd(_owlDown, iTween.Hash("amount", new Vector3(0f, 0f, -360f), "time", timeBeforeLocationSolved,
                                                "easetype", "easeOutSine"));
        WallingMove(true);
    }


    /// <summary>
    /// Records the pressed chip and its free neighbours; if none are free, no drag starts.
    /// </summary>
    void ChipMouseDown(object paramHash)
    {
        int index = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable);
        _needRotate = index;
        _links = GetLinks(_needRotate);
        _linkToMove = -1;
        if (_links.Count == 0)
        {
            _needMove = -1;
        }
        else
        {
            _needMove = _needRotate;
        }
    }

    /// <summary>
    /// When the chip is released mid-edge, it tweens back over half a second to the place it still
    /// belongs to, and no move is recorded.
    /// </summary>
    void ChipMouseUp(object paramHash)
    {

        if (_needRotate != -1)
        {
            _needRotate = -1;
        }
        if(_linkToMove != -1)
        {
            iTween.MoveTo(_chips[_needMove], Sprt.ReplaceZ(_places[_chipPlace[_needMove]].pos, _chips[_needMove].transform.position), 0.5f);
            _linkToMove = -1;
        }
        _needMove = -1;
        Cur.Set(Cur.Types.Default);
    }

}
