/*
 * Runs a drag-and-drop puzzle in which seven chips, each a small grid of cells, must be fitted
 * into a 6x6 board grid until no board cell is left at 0. A mouse-down message starts a drag: the
 * chip's cells are lifted out of the shared board array _squareLogic and the chip gets the
 * smallest z. Update then makes the chip follow the cursor inside areaRect. On mouse-up the chip
 * snaps to the nearest board cell if its cells fit, or goes back to its initial position;
 * positions are then saved, and the solve check runs only after a successful fit. Loading saved
 * positions rebuilds the board array by placing each chip again that lies inside the board.
 */
using ObteRia;
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia.AsyncOp;

public class Loc24Actions : MGActions {
    [Serializable]
    private class Chip {
        /// <summary>
        /// Side of one board cell in local units, shared by all chips. DoAwake sets it to 414 / 6 =
        /// 69 before any chip is created, because Create scales by it.
        /// </summary>
        public static Vector2 cellSize;
        public GameObject go;
        public Vector2 logicSize;
        /// <summary>
        /// Cells are indexed logic[row][column], with row 0 at the top. A 1 fills a board cell; a
        /// -1 may lie over a blocked or an empty board cell; a 0 is skipped by every board check,
        /// write and removal.
        /// </summary>
        public int[][] logic;

        /// <summary>
        /// initPos is where a rejected chip returns. currPos is the position the chip is moved to
        /// and saved with. completePos is its solved position, used by DoFinalMove.
        /// </summary>
        public Vector3 initPos;
        public Vector3 currPos;
        public Vector2 completePos;

        /// <summary>
        /// ltPos is the top-left corner of the chip's grid relative to currPos, shifted by
        /// ltOffset; chHalfSize bounds dragging in CheckAndMove.
        /// </summary>
        public Vector2 ltPos;
        public Vector2 ltOffset;
        public Vector2 chSize;
        public Vector2 chHalfSize;

        public static Chip Create(GameObject ingo, int[][] inlogic,
                                  Vector2 inltOffset, Vector2 incompletePos) {
            Chip ch = new Chip();
            ch.go = ingo;
            ch.initPos = ch.currPos = ingo.transform.localPosition;
            ch.logic = inlogic;
            // Width comes from the first row's length, and the board loops read logic[j][i] up to
            // it, so every row must be as long as the first.
            ch.logicSize = new Vector2(ch.logic[0].Length, ch.logic.Length);
            ch.chSize = Vector2.Scale(ch.logicSize, cellSize);
            ch.chHalfSize = ch.chSize * 0.5f;
            ch.ltOffset = inltOffset;
            ch.completePos = incompletePos;
            // Example for Chip0 (3 columns, 2 rows, cell 69): chSize is (207, 138) and the half
            // size is (103.5, 69), so ltPos = (-103.5, 69) + (1, 0) = (-102.5, 69).
            ch.ltPos = new Vector2(-ch.chHalfSize.x, ch.chHalfSize.y) + ch.ltOffset;
            return ch;
        }

        /// <summary>
        /// Applies currPos to the transform at once, with no tween.
        /// </summary>
        public void PosGOtoCurrent() {
            go.transform.localPosition = currPos;
        }
    }

    [SerializeField]
    private Chip[]              _chips;
                                
    /// <summary>
    /// Saved-state table received in DoSetFromConfig; SetSavedPos writes the chip positions into
    /// it.
    /// </summary>
    private Hashtable           _saved;
    [SerializeField]            
    private Vector2             _moveOffset;
    [SerializeField]
    private Vector2             squareLogicSize = new Vector2(6f, 6f);
    [SerializeField]
    private Rect                areaRect = new Rect(89f, 192f, 862f, 548f);
    [SerializeField]
    private Rect                sqaureRect = new Rect(310f, 262f, 414f, 414f);
    /// <summary>
    /// Board state indexed [row][column]. Values: -1 is blocked, 0 is empty, a chip's cell value
    /// where a chip covers the cell, and 99 where a chip's nonzero cell covers a blocked cell, so
    /// that removal can restore the -1.
    /// </summary>
    [SerializeField]
    private int[][]             _squareLogic = new int[][] {
                                    new int[]   {-1, -1,  0, -1, -1,  0},
                                    new int[6]  { 0,  0,  0,  0,  0,  0},
                                    new int[6]  { 0,  0,  0,  0,  0,  0},
                                    new int[6]  { 0,  0,  0,  0,  0,  0},
                                    new int[6]  { 0,  0,  0,  0,  0,  0},
                                    new int[]   {-1, -1, -1,  0, -1, -1}
                                };
    /// <summary>
    /// Same starting layout as _squareLogic; DoFinalMove switches the board to this array before
    /// placing the chips.
    /// </summary>
    [SerializeField]
    private int[][] _squareLogicEmpty = new int[][] {
                                    new int[]   {-1, -1,  0, -1, -1,  0},
                                    new int[6]  { 0,  0,  0,  0,  0,  0},
                                    new int[6]  { 0,  0,  0,  0,  0,  0},
                                    new int[6]  { 0,  0,  0,  0,  0,  0},
                                    new int[6]  { 0,  0,  0,  0,  0,  0},
                                    new int[]   {-1, -1, -1,  0, -1, -1}
                                };

    /// <summary>
    /// Index of the chip being dragged, or -1 when none; Update moves a chip only while this is
    /// set.
    /// </summary>
    [SerializeField]
    private int                 _chipMove = -1;

    protected override void DoOnEnable() {
        Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
    }

    protected override void DoOnDisable() {
        Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
    }

    protected override void DoAwake() {
        timeBeforeLocationSolved = 0.2f;
        // Must be set before InitChips, because Chip.Create derives each chip's size from it.
        Chip.cellSize = new Vector2(sqaureRect.width / squareLogicSize.x,
                                    sqaureRect.width / squareLogicSize.x);
        InitChips();
    }

    /// <summary>
    /// Builds the seven chips from the controls Chip0 to Chip6, each with its own ltOffset and
    /// solved position. The array index must equal the number in the control's name, since the
    /// mouse handlers parse that number back into an index.
    /// </summary>
    private void InitChips() {
        _chips = new Chip[7];
        int[][] logic = null;
        BaseInterfaceControl ictrl = null;

        logic = new int[][] {
            new int[]   {-1, -1,  1},
            new int[]   { 1,  0,  0}
        };
        ictrl = windowControl.iInterfaceControls["Chip0"];
        // With the ltPos worked out in Create, completePos (412.5, 607) maps through GetLogXY to
        // board cell (0, 0): (412.5 - 102.5 - 310) / 69 = 0 and (676 - 607 - 69) / 69 = 0.
        _chips[0] = Chip.Create(ictrl.gameObject, logic, new Vector2(1f, 0f), new Vector2(412.5f, 607));

        logic = new int[][] {
            new int[]   {-1,  0},
            new int[]   { 1,  1},
            new int[]   { 1,  1},
            new int[]   { 1,  1}
        };
        ictrl = windowControl.iInterfaceControls["Chip1"];
        _chips[1] = Chip.Create(ictrl.gameObject, logic, new Vector2(0f, 0f), new Vector2(586f, 538f));

        logic = new int[][] {
            new int[]   {-1,  1},
            new int[]   { 0,  1},
            new int[]   { 0,  1}
        };
        ictrl = windowControl.iInterfaceControls["Chip2"];
        _chips[2] = Chip.Create(ictrl.gameObject, logic, new Vector2(1f, 0f), new Vector2(654f, 572.5f));

        logic = new int[][] {
            new int[]   { 0,  1,  1},
            new int[]   { 1,  1,  1},
            new int[]   { 1,  0,  0}
        };
        ictrl = windowControl.iInterfaceControls["Chip3"];
        _chips[3] = Chip.Create(ictrl.gameObject, logic, new Vector2(1f, 0f), new Vector2(412.5f, 503.5f));

        logic = new int[][] {
            new int[]   { 0,  1},
            new int[]   { 1,  1},
            new int[]   {-1, -1}
        };
        ictrl = windowControl.iInterfaceControls["Chip4"];
        _chips[4] = Chip.Create(ictrl.gameObject, logic, new Vector2(1f, 1f), new Vector2(378f, 364.5f));

        logic = new int[][] {
            new int[]   { 1,  0},
            new int[]   { 1,  1},
            new int[]   {-1,  0}
        };
        ictrl = windowControl.iInterfaceControls["Chip5"];
        _chips[5] = Chip.Create(ictrl.gameObject, logic, new Vector2(1f, 1f), new Vector2(516f, 364.5f));

        logic = new int[][] {
            new int[]   { 0,  0,  1},
            new int[]   { 0,  1,  1},
            new int[]   { 1, -1, -1}
        };
        ictrl = windowControl.iInterfaceControls["Chip6"];
        _chips[6] = Chip.Create(ictrl.gameObject, logic, new Vector2(0f, 0f), new Vector2(620.5f, 365.5f));
    }

    /// <summary>
    /// Begins a drag: cancels any pending solve call, the chip's running snap tween and its delayed
    /// put sound.
    /// </summary>
    private void StartMove(int chipNum) {
        _chipMove = chipNum;
        StopCoroutine("CallLocationSolved");
        iTween.StopByName(_chips[_chipMove].go, "PutChip");
        StopCoroutine("SoundAfterMove");
        // Runs while currPos still holds the placed position, so the removal uses the same cell
        // the chip was put on.
        CheckAndDel(_chipMove);
        ShiftChips(_chipMove);

        // Measured in this object's local space, the same space Update converts the cursor into.
        _moveOffset = (Vector2)(_chips[_chipMove].currPos - gameObject.transform.InverseTransformPoint(Cur.worldPos));
    }

    /// <summary>
    /// Only a mouse-up on the chip being dragged tries to place it. The state is saved either way.
    /// </summary>
    private void StopMove(int chipNum) {
        bool isPut = false;
        if (chipNum == _chipMove) {
            isPut = CheckAndPut(_chipMove);
            _chipMove = -1;
        }
        SaveToConfig();
        if (isPut) {
            CheckSolve();
        }
    }

    /// <summary>
    /// Gives the chip the smallest z among all chips and adds 10 to every chip whose z was smaller
    /// than its old z, which keeps the others in order. Example: dragged z 30 and others 10, 20,
    /// 40; the others become 20, 30, 40 and the dragged chip gets 10.
    /// </summary>
    private void ShiftChips(int chipNum) {
        float oldZ = _chips[chipNum].go.transform.localPosition.z;
        float minZ = oldZ;
        foreach (Chip ch in _chips) {
            if (ch != _chips[chipNum]) {
                float z = ch.go.transform.localPosition.z;
                if (z < minZ) {
                    minZ = z;
                }
                if (z < oldZ) {
                    ch.currPos = ch.go.transform.localPosition.ReplaceZ(z + 10f);
                    ch.PosGOtoCurrent();
                }
            }
        }
        _chips[chipNum].currPos = _chips[chipNum].go.transform.localPosition.ReplaceZ(minZ);
        _chips[chipNum].PosGOtoCurrent();
    }

    /// <summary>
    /// Clamps currPos so the chip's rectangle stays inside areaRect, then applies it. For example,
    /// Chip0 (half width 103.5) keeps its x between 192.5 and 847.5.
    /// </summary>
    private void CheckAndMove(int chipNum) {
        Chip ch = _chips[chipNum];

        Vector2 minVec2 = new Vector2(areaRect.xMin + ch.chHalfSize.x,
                                      areaRect.yMin + ch.chHalfSize.y);
        Vector2 maxVec2 = new Vector2(areaRect.xMax - ch.chHalfSize.x,
                                      areaRect.yMax - ch.chHalfSize.y);
        if (ch.currPos.x < minVec2.x) {
            ch.currPos.x = minVec2.x;
        }
        if (ch.currPos.x > maxVec2.x) {
            ch.currPos.x = maxVec2.x;
        }
        if (ch.currPos.y < minVec2.y) {
            ch.currPos.y = minVec2.y;
        }
        if (ch.currPos.y > maxVec2.y) {
            ch.currPos.y = maxVec2.y;
        }
        ch.PosGOtoCurrent();
    }

    /// <summary>
    /// Succeeds when the chip's whole grid is inside the board and every cell fits; the chip's
    /// cells are then written into the board and the chip is snapped to the cell. Otherwise it
    /// plays the wrong-put sound and sends the chip back to initPos.
    /// </summary>
    private bool CheckAndPut(int chipNum) {
        bool isPut = false;
        Chip ch = _chips[chipNum];
        Vector2 logXY = GetLogXY(ch);
        int logx = (int)logXY.x;
        int logy = (int)logXY.y;
        if (InSquare(ch, logx, logy) && CheckAndPutLogic(ch, logx, logy)) {
            isPut = true;
        }
        if (isPut) {
            ChipPut(chipNum, logx, logy);
            return true;
        } else {
            ChipReset(ch);
            return false;
        }
    }

    /// <summary>
    /// Rounds the chip's top-left corner to the nearest board cell. The column counts rightward
    /// from sqaureRect.xMin, and the row counts downward from sqaureRect.yMax.
    /// </summary>
    private Vector2 GetLogXY(Chip ch) {
        int logx = Mathf.RoundToInt((ch.currPos.x + ch.ltPos.x - sqaureRect.xMin) / Chip.cellSize.x);
        int logy = Mathf.RoundToInt((sqaureRect.yMax - ch.currPos.y - ch.ltPos.y) / Chip.cellSize.y);
        return new Vector2(logx, logy);
    }

    private bool CheckAndPutLogic(Chip ch, int logx, int logy) {
        if (!CheckLogic(ch, logx, logy)) {
            return false;
        }
        PutLogic(ch, logx, logy);
        return true;
    }

    /// <summary>
    /// Writes the chip's nonzero cells into the board, storing 99 over blocked cells. Call it only
    /// after CheckLogic has passed at the same cell.
    /// </summary>
    private void PutLogic(Chip ch, int logx, int logy) {
        int lgc;
        int slgc;
        for (int i = 0; i < ch.logicSize.x; i++) {
            for (int j = 0; j < ch.logicSize.y; j++) {
                lgc = ch.logic[j][i];
                slgc = _squareLogic[logy + j][logx + i];
                if (lgc != 0) {
                    if (slgc == -1) {
                        _squareLogic[logy + j][logx + i] = 99;
                    } else {
                        _squareLogic[logy + j][logx + i] = lgc;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reverse of PutLogic: a 99 goes back to -1, and any other covered cell goes back to 0.
    /// </summary>
    private void DelLogic(Chip ch, int logx, int logy) {
        int lgc;
        int slgc;
        for (int i = 0; i < ch.logicSize.x; i++) {
            for (int j = 0; j < ch.logicSize.y; j++) {
                lgc = ch.logic[j][i];
                slgc = _squareLogic[logy + j][logx + i];
                if (lgc != 0) {
                    if (slgc == 99) {
                        _squareLogic[logy + j][logx + i] = -1;
                    } else {
                        _squareLogic[logy + j][logx + i] = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same rounding as GetLogXY, so a chip that has not moved since it was put removes
    /// exactly the cells it wrote. A chip whose grid falls outside the board changes nothing.
    /// </summary>
    private void CheckAndDel(int chipNum) {
        Chip ch = _chips[chipNum];
        int logx = Mathf.RoundToInt((ch.currPos.x + ch.ltPos.x - sqaureRect.xMin) / Chip.cellSize.x);
        int logy = Mathf.RoundToInt((sqaureRect.yMax - ch.currPos.y - ch.ltPos.y) / Chip.cellSize.y);
        if (InSquare(ch, logx, logy)) {
            DelLogic(ch, logx, logy);
        }
    }

    /// <summary>
    /// True when the chip's whole grid, starting at that cell, lies inside the 6x6 board. This
    /// keeps the board loops that follow within the arrays.
    /// </summary>
    private bool InSquare(Chip ch, int logx, int logy) {
        if (logx >= 0 && logy >= 0 &&
            logx + ch.logicSize.x <= squareLogicSize.x &&
            logy + ch.logicSize.y <= squareLogicSize.y) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Rejects a placement in two cases: a chip cell other than -1 lies on a -1 board cell, or any
    /// nonzero chip cell lies on a board cell above 0 (including 99). An empty board cell accepts
    /// any chip cell.
    /// </summary>
    private bool CheckLogic(Chip ch, int logx, int logy) {
        int lgc;
        int slgc;
        for (int i = 0; i < ch.logicSize.x; i++) {
            for (int j = 0; j < ch.logicSize.y; j++) {
                lgc = ch.logic[j][i];
                slgc = _squareLogic[logy + j][logx + i];
                if (lgc != 0) {
                    if (slgc == -1 && lgc != -1) {
                        return false;
                    }
                    if (slgc > 0) {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Inverse of GetLogXY, so the chip snaps exactly onto the cell. For Chip0 at (0, 0): 0 * 69 +
    /// 102.5 + 310 = 412.5 and 676 - 0 - 69 = 607, which is its completePos.
    /// </summary>
    private void ChipPut(int chipNum, int logx, int logy) {
        Chip ch = _chips[chipNum];
        float cx = logx * Chip.cellSize.x - ch.ltPos.x + sqaureRect.xMin;
        float cy = sqaureRect.yMax - logy * Chip.cellSize.y - ch.ltPos.y;
        ch.currPos = new Vector3(cx, cy, ch.currPos.z);
        ChipGo(ch);
    }

    /// <summary>
    /// Plays the wrong-put sound and tweens the chip back to its starting position.
    /// </summary>
    private void ChipReset(Chip ch) {
        SoundMgr.PlaySound(null, "Loc_24/PartPutWrong", false, false, 999f);
        ch.currPos = ch.initPos.ReplaceZ(ch.currPos);
        ChipGo(ch);
    }

    /// <summary>
    /// Tweens to currPos over 0.2 s under the name PutChip, which StartMove stops by that name. The
    /// coroutine is also started by name so StartMove can stop it, and its 0.2 s wait matches the
    /// tween time.
    /// </summary>
    private void ChipGo(Chip ch) {
        iTween.MoveTo(ch.go, iTween.Hash(
                                    "name", "PutChip",
                                    "isLocal", true,
                                    "position", ch.currPos,
                                    "easetype", iTween.EaseType.easeOutQuad,
                                    "time", 0.2f));
        StartCoroutine("SoundAfterMove");
    }

    private IEnumerator SoundAfterMove() {
        yield return new WaitForSeconds(0.2f);
        SoundMgr.PlaySound(null, "Loc_24/PartPut", false, false, 999f);
    }

    /// <summary>
    /// While a chip is dragged, moves it to the cursor's local position plus the grab offset, keeps
    /// its z, then clamps it to areaRect.
    /// </summary>
    public void Update() {
        if (_chipMove != -1) {
            Vector2 vec2 = (Vector2)Cur.worldPos;
            vec2 = (Vector2)gameObject.transform.InverseTransformPoint(vec2);
            _chips[_chipMove].currPos = ((Vector3)(vec2 + _moveOffset)).ReplaceZ(_chips[_chipMove].currPos.z);
            CheckAndMove(_chipMove);
        }
    }

    /// <summary>
    /// Transforms are updated only when saved current positions were found; a null table leaves
    /// _saved unset.
    /// </summary>
    protected override void DoSetFromConfig(Hashtable miniGameSaved) {
        if (miniGameSaved != null) {
            _saved = miniGameSaved;
            if (GetSavedPos()) {
                for (int i = 0; i < _chips.Length; i++) {
                    _chips[i].PosGOtoCurrent();
                }
            }
        }
    }

    protected override void DoSaveToConfig(Hashtable miniGameSaved) {
        SetSavedPos();
        miniGameSaved = _saved;
    }

    /// <summary>
    /// Restores initial and current positions from "x, y, z" strings by chip index. Each chip whose
    /// grid lies inside the board is placed again to rebuild the board array; a chip whose cells
    /// fail the check keeps its position but adds no board cells. Returns true only when current
    /// positions were saved.
    /// </summary>
    private bool GetSavedPos() {
        bool resb = false;
        //ChipsInitPos
        ArrayList savedChipsInitPos = _saved["ChipsInitPos"] as ArrayList;
        if (savedChipsInitPos != null) {
            for (int i = 0; i < savedChipsInitPos.Count; i++) {
                _chips[i].initPos = BaseActionsParser.ParseVector3(savedChipsInitPos[i] as string);
            }
        }

        //ChipCurPos
        ArrayList savedChipsCurrPos = _saved["ChipsCurrPos"] as ArrayList;
        if (savedChipsCurrPos != null) {
            for (int i = 0; i < savedChipsCurrPos.Count; i++) {
                _chips[i].currPos = BaseActionsParser.ParseVector3(savedChipsCurrPos[i] as string);
                _chips[i].PosGOtoCurrent();
                Vector2 logxy = GetLogXY(_chips[i]);
                if (InSquare(_chips[i], (int)logxy.x, (int)logxy.y)) {
                    CheckAndPutLogic(_chips[i], (int)logxy.x, (int)logxy.y);
                }
            }
            resb = true;
        }
        return resb;
    }

    /// <summary>
    /// Writes each chip's currPos as an "x, y, z" string, replacing the list when it is missing or
    /// its length differs from the chip count. Initial positions are not written here.
    /// </summary>
    private void SetSavedPos() {
        ArrayList savedChipsCurrPos = _saved["ChipsCurrPos"] as ArrayList;
        if (savedChipsCurrPos == null || savedChipsCurrPos.Count != _chips.Length) {
            savedChipsCurrPos = new ArrayList(new object[_chips.Length]);
            _saved.AddEx("ChipsCurrPos", savedChipsCurrPos);
        }
        Vector3 vec;
        for (int i = 0; i < savedChipsCurrPos.Count; i++) {
            vec = _chips[i].currPos;
            savedChipsCurrPos[i] = vec.x.ToFloatString() + ", " +
                                   vec.y.ToFloatString() + ", " +
                                   vec.z.ToFloatString();
        }
    }

    /// <summary>
    /// Solved when no board cell is 0; blocked cells and cells covered by a chip's -1 both count as
    /// filled.
    /// </summary>
    protected override bool DoCheckSolve() {
        for (int i = 0; i < squareLogicSize.x; i++) {
            for (int j = 0; j < squareLogicSize.y; j++) {
                if (_squareLogic[j][i] == 0) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Switches the board to the empty layout, then moves each chip not already at completePos
    /// there and places it through CheckAndPut, which also tweens it and plays the put sound.
    /// </summary>
    protected override void DoFinalMove() {
        _squareLogic = _squareLogicEmpty;
        Chip ch;
        for (int i = 0; i < _chips.Length; i++) {
            ch = _chips[i];
            if ((Vector2)ch.currPos != ch.completePos) {
                ch.currPos = ((Vector3)ch.completePos).ReplaceZ(ch.currPos);
                CheckAndPut(i);
            }
        }
    }

    /// <summary>
    /// The chip index is the sender's control name with "Chip" removed, so "Chip3" gives 3. The
    /// message table must hold the sender under "Sender".
    /// </summary>
    private void ChipMouseDown(object paramHash) {
        Hashtable hash = paramHash as Hashtable;
        if (hash == null) {
            return;
        }
        BaseControl control = (BaseControl)hash["Sender"];
        if (control == null) {
            return;
        }
        string body = control.iName.Replace("Chip", String.Empty);
        int chipnum = Convert.ToInt32(body);
        StartMove(chipnum);
    }

    /// <summary>
    /// Same name-to-index parsing as ChipMouseDown; this one ends the drag.
    /// </summary>
    private void ChipMouseUp(object paramHash) {
        Hashtable hash = paramHash as Hashtable;
        if (hash == null) {
            return;
        }
        BaseControl control = (BaseControl)hash["Sender"];
        if (control == null) {
            return;
        }
        string body = control.iName.Replace("Chip", String.Empty);
        int chipnum = Convert.ToInt32(body);
        StopMove(chipnum);
    }
}
