/*
 * Runs an 8×8 tiling puzzle in which thirteen pieces with occupancy matrices are dragged by the
 * cursor, snapped onto a logical grid when dropped on the square, and reported solved once no grid
 * cell is left at 0. Mouse messages drive StartMove and StopMove, and Update follows the cursor in
 * between. Each drop goes through GetLogXY, InSquare and CheckLogic before PutLogic records the
 * cells in _squareLogic and ChipPut animates the snap. Piece positions, the solved flag and the
 * replay flag are written under the config key "Saved" after every drop and read back by
 * SetFromConfig. QuickSolve clears the grid and sends each piece to its completePos, then
 * FinalMove blocks input, waits and raises LocationSolved.
 */
using System;
using System.Collections;
using UnityEngine;
using ObteRia;

public class Loc71Actions : MonoBehaviour
{

    /// <summary>
    /// One draggable piece: its scene object, its occupancy matrix and the positions the drag logic
    /// moves between, all in the window's local coordinates except completePos, which is in grid
    /// cells.
    /// </summary>
    class Chip
    {
        /// <summary>
        /// Side of one grid cell in local units, shared by all pieces. Awake must set it before any
        /// Create call, because Create derives chSize from it.
        /// </summary>
        public static Vector2 cellSize;

        public GameObject go;
        public Vector2 logicSize;
        /// <summary>
        /// Occupancy matrix indexed [row][column], with row 0 at the top; nonzero entries are the
        /// cells the piece covers.
        /// </summary>
        public int[][] logic;
        /// <summary>
        /// Position a rejected drop returns to. It is updated when the piece is dropped freely
        /// outside the square and border, and when positions are restored from the save.
        /// </summary>
        public Vector3 initPos;
        /// <summary>
        /// Target position used for every grid calculation; during a PutChip tween it can differ
        /// from the transform's actual position.
        /// </summary>
        public Vector3 currPos;
        /// <summary>
        /// Grid cell (column, row) where the piece's top-left corner sits in the solved layout.
        /// </summary>
        public Vector2 completePos;
        /// <summary>
        /// Offset from the piece's centre to its top-left corner, with y pointing up, so x is
        /// negative and y is positive.
        /// </summary>
        public Vector2 ltPos;
        public Vector2 chSize;
        public Vector2 chHalfSize;

        /// <summary>
        /// Builds a piece from its scene object, whose current local position becomes both initPos
        /// and currPos; the third argument is not read here.
        /// </summary>
        public static Chip Create(GameObject ingo, int[][] inlogic, Vector2 incompletePos, Vector2 completePos)
        {
            Chip _ch = new Chip();
            _ch.go = ingo;
            _ch.initPos = ingo.transform.localPosition;
            _ch.currPos = ingo.transform.localPosition;
            _ch.logic = inlogic;
            // Width comes from the length of the first row and height from the row count, so every
            // row of the matrix must have the same length.
            _ch.logicSize = new Vector2(_ch.logic[0].Length, _ch.logic.Length);
            _ch.chSize = Vector2.Scale(_ch.logicSize, cellSize);
            _ch.chHalfSize = _ch.chSize * 0.5f;
            _ch.completePos = completePos;
            // Example: a 2×2 piece with 53.75-unit cells has chSize 107.5, chHalfSize 53.75 and
            // ltPos (-53.75, 53.75).
            _ch.ltPos = new Vector2(-_ch.chHalfSize.x, _ch.chHalfSize.y);

            return _ch;
        }

        public void PosGOtoCurrent()
        {
            go.transform.localPosition = currPos;
        }
    }

    private BaseWindowControl _windowControl;

    /// <summary>
    /// Стартовая позиция квадрата
    /// </summary>
    public Vector2 startPos = new Vector2(512, 384);
    /// <summary>
    /// Размер зоны для перетаскивания
    /// </summary>
    public Rect areaRect = new Rect(0, 90, 1024, 678);
    /// <summary>
    /// Размеры квадрата для сборки
    /// </summary>
    public Rect sqaureRect = new Rect(270, 300, 430, 430);
    /// <summary>
    /// Границы за которые нельзя помещать детали
    /// </summary>
    public Rect borderRect = new Rect(230, 255, 515, 513);
    /// <summary> Размер квадрата как набора едениц </summary>
    public Vector2 squareLogicSize = new Vector2(8, 8);
    /// <summary>
    /// квадрат как логическая матрица
    /// 0 - пусто
    /// 1 - сама деталь
    /// </summary>
    private int[][] _squareLogic = new int[][]{
        new int[8],
        new int[8],
        new int[8],
        new int[8],
        new int[8],
        new int[8],
        new int[8],
        new int[8]};
    /// <summary>
    /// Template of an all-zero grid; QuickSolve copies its rows, so writes to _squareLogic never
    /// reach this array.
    /// </summary>
    private int[][] _squareLogicEmpty = new int[][]{
        new int[8],
        new int[8],
        new int[8],
        new int[8],
        new int[8],
        new int[8],
        new int[8],
        new int[8]};

    /// <summary>
    /// Анимировать при инициализации квадрата
    /// </summary>
    private bool _doAnimate;
    /// <summary>
    /// Set by CallLocationSolved or restored by GetSavedPos, and written to the save as "solved".
    /// </summary>
    private bool _solved;

    /// <summary>
    /// Thirteen pieces whose indexes match the numbers in their control names ("Chip00" to
    /// "Chip12") and the order of the saved "Places" list.
    /// </summary>
    private Chip[] _chips;
    /// <summary>
    /// Номер двигаемого квадрата
    /// </summary>
    private int _chipMove = -1;

    private Hashtable _saved;
    /// <summary>
    /// Difference between the piece's position and the cursor at pickup, so the piece keeps its
    /// grab point instead of jumping its centre to the cursor.
    /// </summary>
    private Vector2 _moveOffset;

    /// <summary>
    /// Delay CallLocationSolved waits before reporting the solve; the tmMove parameters of
    /// CheckAndPut, ChipPut and ChipGo shadow this field.
    /// </summary>
    private float tmMove = 1.5f;

    /// <summary>
    /// The mouse and config messages are bound to this object, while QuickSolve is a global
    /// broadcast; all four are removed in OnDisable, so a disabled window reacts to none of them.
    /// </summary>
    void OnEnable()
    {
        Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
        Msg.AddListener("QuickSolve", QuickSolve);
    }

    void OnDisable()
    {
        Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
        Msg.RemoveListener("QuickSolve", QuickSolve);
    }

    /// <summary>
    /// Parses the "x, y, z" text written by SetSavedPos; a string with fewer than three
    /// comma-separated parts throws IndexOutOfRangeException.
    /// </summary>
    private Vector3 GetV3FromStr(string str)
    {
        string[] strs = str.Split(',');

        return new Vector3(
            ObteRia.CommonExtensions.ParseFloat(strs[0]),
            ObteRia.CommonExtensions.ParseFloat(strs[1]),
            ObteRia.CommonExtensions.ParseFloat(strs[2]));
    }

    public void Awake()
    {
        _windowControl = gameObject.GetComponent<BaseWindowControl>();

        // Сдвигаем z маски
        GameObject _maskGO = BaseControl.FindChildGO(gameObject, "mask", true);
        _maskGO.transform.localPosition = new Vector3(
            _maskGO.transform.localPosition.x,
            _maskGO.transform.localPosition.y,
            885);

        // Both axes use the square's width, so cells are square and the rect's height is not used;
        // the defaults give 430 / 8 = 53.75.
        Chip.cellSize = new Vector2(sqaureRect.width / squareLogicSize.x, sqaureRect.width / squareLogicSize.x);
        // Must come after cellSize is set, since each Chip.Create call scales its size by it.
        InitChips();
    }

    /// <summary>
    /// Fills the thirteen pieces from fixed matrices and solved cells. The occupied cells total 12
    /// × 5 + 4 = 64, exactly the 8 × 8 grid.
    /// </summary>
    void InitChips()
    {
        _chips = new Chip[13];
        int[][] _logic;
        BaseInterfaceControl _ic;
        Vector2 _compPos;

        _logic = new[]
        {
            new[] { 0, 1, 0 },
            new[] { 1, 1, 1 },
            new[] { 0, 0, 1 },
        };
        _ic = _windowControl.iInterfaceControls["Chip00"];
        // The solved cell is (column, row) of the matrix's top-left corner: this piece covers
        // columns 5–7 in rows 2–4 of the finished grid.
        _compPos = new Vector2(5, 2);
        _chips[0] = Chip.Create(_ic.gameObject, _logic, new Vector2(136.5f, 685), _compPos);

        _logic = new[]
        {
            new[] { 0, 1, 1 },
            new[] { 0, 1, 0 },
            new[] { 1, 1, 0 },
        };
        _ic = _windowControl.iInterfaceControls["Chip01"];
        _compPos = new Vector2(0, 1);
        _chips[1] = Chip.Create(_ic.gameObject, _logic, new Vector2(76.5f, 566), _compPos);

        _logic = new[]
        {
            new[] { 1, 0 },
            new[] { 1, 0 },
            new[] { 1, 1 },
            new[] { 0, 1 },
        };
        _ic = _windowControl.iInterfaceControls["Chip02"];
        _compPos = new Vector2(2, 2);
        _chips[2] = Chip.Create(_ic.gameObject, _logic, new Vector2(162.5f, 474), _compPos);

        _logic = new[]
        {
            new[] { 1, 0, 0 },
            new[] { 1, 1, 0 },
            new[] { 0, 1, 1 },
        };
        _ic = _windowControl.iInterfaceControls["Chip03"];
        _compPos = new Vector2(2, 5);
        _chips[3] = Chip.Create(_ic.gameObject, _logic, new Vector2(95, 384.5f), _compPos);

        _logic = new[]
        {
            new[] { 1, 0, 0 },
            new[] { 1, 1, 1 },
            new[] { 1, 0, 0 },
        };
        _ic = _windowControl.iInterfaceControls["Chip04"];
        _compPos = new Vector2(3, 1);
        _chips[4] = Chip.Create(_ic.gameObject, _logic, new Vector2(145, 216), _compPos);

        _logic = new[]
        {
            new[] { 1, 0, 1 },
            new[] { 1, 1, 1 },
        };
        _ic = _windowControl.iInterfaceControls["Chip05"];
        _compPos = new Vector2(5, 6);
        _chips[5] = Chip.Create(_ic.gameObject, _logic, new Vector2(316.5f, 188.5f), _compPos);

        _logic = new[]
        {
            new[] { 1, 1, 1, 1, 1 },
        };
        _ic = _windowControl.iInterfaceControls["Chip06"];
        // The 5×1 bar at (3, 0) fills row 0 from column 3 to 7, and Chip12 at (0, 0) fills columns
        // 0–2 of the same row, so together they complete it.
        _compPos = new Vector2(3, 0);
        _chips[6] = Chip.Create(_ic.gameObject, _logic, new Vector2(550, 217), _compPos);

        _logic = new[]
        {
            new[] { 1, 1, 1, 1 },
            new[] { 0, 0, 0, 1 },
        };
        _ic = _windowControl.iInterfaceControls["Chip07"];
        _compPos = new Vector2(4, 1);
        _chips[7] = Chip.Create(_ic.gameObject, _logic, new Vector2(806, 190.5f), _compPos);

        _logic = new[]
        {
            new[] { 1, 1, 0 },
            new[] { 1, 1, 1 },
        };
        _ic = _windowControl.iInterfaceControls["Chip08"];
        _compPos = new Vector2(0, 6);
        _chips[8] = Chip.Create(_ic.gameObject, _logic, new Vector2(831.5f, 311.5f), _compPos);

        _logic = new[]
        {
            new[] { 0, 1, 0 },
            new[] { 1, 1, 1 },
            new[] { 0, 1, 0 },
        };
        _ic = _windowControl.iInterfaceControls["Chip09"];
        _compPos = new Vector2(5, 4);
        _chips[9] = Chip.Create(_ic.gameObject, _logic, new Vector2(916.5f, 431.5f), _compPos);

        _logic = new[]
        {
            new[] { 1, 0 },
            new[] { 1, 1 },
            new[] { 1, 0 },
            new[] { 1, 0 },
        };
        _ic = _windowControl.iInterfaceControls["Chip10"];
        _compPos = new Vector2(4, 3);
        _chips[10] = Chip.Create(_ic.gameObject, _logic, new Vector2(803.5f, 482), _compPos);

        _logic = new[]
        {
            new[] { 1, 1 },
            new[] { 1, 1 },
        };
        _ic = _windowControl.iInterfaceControls["Chip11"];
        _compPos = new Vector2(0, 4);
        _chips[11] = Chip.Create(_ic.gameObject, _logic, new Vector2(879.5f, 616.5f), _compPos);

        _logic = new[]
        {
            new[] { 1, 1, 1 },
            new[] { 1, 0, 0 },
            new[] { 1, 0, 0 },
        };
        _ic = _windowControl.iInterfaceControls["Chip12"];
        _compPos = new Vector2(0, 0);
        _chips[12] = Chip.Create(_ic.gameObject, _logic, new Vector2(830, 675), _compPos);
    }

    /// <summary>
    /// Makes sure the "Saved" table exists, then writes the current state through SetSavedPos and
    /// persists the config.
    /// </summary>
    void SaveToConfig()
    {
        _saved = _windowControl.iConfig["Saved"] as Hashtable;
        if (_saved == null)
        {
            _saved = new Hashtable();
            _windowControl.iConfig.AddEx("Saved", _saved);
        }

        // chips
        SetSavedPos();

        _windowControl.SaveConfig();
    }

    /// <summary>
    /// Restores piece positions and flags from the "Saved" table and re-registers every restored
    /// piece that lies on the grid. Returns true whenever the key exists, even if its value is not
    /// a Hashtable.
    /// </summary>
    bool GetSavedPos()
    {
        bool _res = false;
        if (_windowControl.iConfig.Contains("Saved"))
        {
            _saved = _windowControl.iConfig["Saved"] as Hashtable;
            if (_saved != null)
            {
                // чипы
                ArrayList _plcs = _saved["Places"] as ArrayList;
                // Entry i belongs to _chips[i], so the saved list must keep the same order as
                // InitChips.
                for (int i = 0; i < _plcs.Count; i++)
                {
                    Chip _ch = _chips[i];
                    _ch.currPos = GetV3FromStr((string)_plcs[i]);
                    _ch.initPos = _ch.currPos;
                    Vector2 _logxy = GetLogXY(_ch);
                    int _logx = (int)_logxy.x;
                    int _logy = (int)_logxy.y;
                    // Only pieces whose restored position falls on the grid claim cells;
                    // CheckAndPutLogic skips a piece that would overlap one already registered.
                    if (InSquare(_ch, _logx, _logy))
                    {
                        CheckAndPutLogic(_chips[i], (int)_logxy.x, (int)_logxy.y);
                        ShowShadow(i, false);
                    }
                }

                // Both flags are unboxed directly, so the save must contain both keys as booleans.
                _solved = (bool)_saved["solved"];
                _doAnimate = (bool)_saved["DoAnimate"];
            }
            _res = true;
        }
        return _res;
    }

    /// <summary>
    /// Writes each piece's currPos as an "x, y, z" string, in _chips order, together with the
    /// solved and replay flags.
    /// </summary>
    void SetSavedPos()
    {
        _saved = _windowControl.iConfig["Saved"] as Hashtable;
        if (_saved == null)
        {
            _saved = new Hashtable();
            _windowControl.iConfig.AddEx("Saved", _saved);
        }

        // chips
        ArrayList _pls = new ArrayList(_chips.Length);
        for (int i = 0; i < _chips.Length; i++)
        {
            Vector3 _pl = _chips[i].currPos;
            _pls.Add(string.Empty +
                _pl.x.ToFloatString() + ", " +
                _pl.y.ToFloatString() + ", " +
                _pl.z.ToFloatString());
        }

        _saved.AddEx("solved", _solved);
        _saved.AddEx("Places", _pls);
        _saved.AddEx("DoAnimate", _doAnimate);

        _windowControl.SaveConfig();
    }

    /// <summary>
    /// Returns at the first cell still equal to 0; only when the loops finish, meaning no cell is
    /// 0, is the solved sequence started through QuickSolve.
    /// </summary>
    void CheckSolve()
    {
        for (int logx = 0; logx < squareLogicSize.x; logx++)
        {
            for (int logy = 0; logy < squareLogicSize.y; logy++)
            {
                // The grid is indexed [row][column], so logy selects the row.
                if (_squareLogic[logy][logx] == 0) return;
            }
        }

        QuickSolve();
    }

    /// <summary>
    /// Started by name in FinalMove, so StartMove can cancel it with
    /// StopCoroutine("CallLocationSolved") if a piece is picked up during the wait.
    /// </summary>
    IEnumerator CallLocationSolved()
    {
        if (tmMove > 0) yield return new WaitForSeconds(tmMove);
        _windowControl.CallAction("LocationSolved");
        _solved = true;
        SaveToConfig();
        Msg.Call("StartInputAllow");
    }

    /// <summary>
    /// Picks up a piece. CheckAndDel has to run before ShiftChips, because ShiftChips overwrites
    /// currPos with the transform position, and the grid cells to free are found from the old
    /// currPos. _moveOffset is then measured from that updated position.
    /// </summary>
    void StartMove(int chipNum)
    {
        _chipMove = chipNum;

        // Cancels a pending solve report, and any put sound still queued by ChipGo, since both
        // were started by name.
        StopCoroutine("CallLocationSolved");

        // если в процессе перескока
        iTween.StopByName(_chips[_chipMove].go, "PutChip");
        StopCoroutine("SoundAfterMove");

        SoundBeforeMove();

        // показ тени
        ShowShadow(chipNum, true);
        // удалим логический квадрат
        CheckAndDel(_chipMove);
        // сдвинем зачипы
        ShiftChips(_chipMove);
        // расчитаем смещение позиции
        _moveOffset = _chips[_chipMove].currPos - gameObject.transform.InverseTransformPoint(Cur.worldPos);
    }

    /// <summary>
    /// Drops a piece if it is the one being dragged; mismatched releases skip the placement but
    /// still save. A solve check runs only after a successful snap.
    /// </summary>
    void StopMove(int chipNum)
    {
        bool _solvedCall = false;
        if (chipNum == _chipMove)
        {
            // проверим и освободим место
            _solvedCall = CheckAndPut(_chipMove, 0.2f);

            _chipMove = -1;
        }

        SaveToConfig();

        if (_solvedCall)
        {
            CheckSolve();
        }
    }

    /// <summary>
    /// Brings the piece to the front by giving it the smallest z. Example: with z values A=0, B=10
    /// and C=20, moving C makes A 10, B 20 and C 0, so the others keep their relative order. Pieces
    /// already behind C are not touched.
    /// </summary>
    void ShiftChips(int chipNum)
    {
        Chip _curChip = _chips[chipNum];
        float _zCurr = _curChip.go.transform.localPosition.z;
        float _zMaxMosed = _zCurr;

        // сдвинем чипы
        for (int i = 0; i < _chips.Length; i++)
        {
            if (i != chipNum)
            {
                Chip _ch = _chips[i];
                float _zCh = _ch.go.transform.localPosition.z;
                if (_zCh < _zMaxMosed) _zMaxMosed = _zCh;
                if (_zCh < _zCurr)
                {
                    // Each other piece's currPos is also reset to its transform position here, not
                    // only its z.
                    _ch.currPos = _ch.go.transform.localPosition.ReplaceZ(_zCh + 10);
                    _ch.PosGOtoCurrent();
                }
            }
        }
        _chips[chipNum].currPos = _chips[chipNum].go.transform.localPosition.ReplaceZ(_zMaxMosed);
        _chips[chipNum].PosGOtoCurrent();
    }

    /// <summary>
    /// Clamps the centre so the whole bounding box stays inside areaRect. For the 5×1 bar (half
    /// size 134.375 × 26.875), x stays in 134.375–889.625 and y in 116.875–741.125.
    /// </summary>
    void CheckAndMove(int chipNum)
    {
        Chip _ch = _chips[chipNum];

        Vector2 _ltch = new Vector2(areaRect.xMin + _ch.chHalfSize.x, areaRect.yMin + _ch.chHalfSize.y);
        Vector2 _rbch = new Vector2(areaRect.xMax - _ch.chHalfSize.x, areaRect.yMax - _ch.chHalfSize.y);

        // чтобы нельзя было уносить за зону размещения
        if (_ch.currPos.x < _ltch.x) _ch.currPos.x = _ltch.x;
        if (_ch.currPos.x > _rbch.x) _ch.currPos.x = _rbch.x;
        if (_ch.currPos.y < _ltch.y) _ch.currPos.y = _ltch.y;
        if (_ch.currPos.y > _rbch.y) _ch.currPos.y = _rbch.y;

        _ch.PosGOtoCurrent();
    }

    /// <summary>
    /// Handles a drop in one of three ways. If the piece fits on the grid without overlap, it snaps
    /// there and the method returns true. If it lands in the border zone or overlaps, it animates
    /// back to initPos. If it lands outside both, it stays where dropped and that spot becomes its
    /// new initPos.
    /// </summary>
    bool CheckAndPut(int chipNum, float tmMove)
    {
        bool _res = false;
        Chip _ch = _chips[chipNum];
        Vector2 _logxy = GetLogXY(_ch);
        int _logx = (int)_logxy.x;
        int _logy = (int)_logxy.y;
        // проверим можно ли поставить
        if (InSquare(_ch, _logx, _logy))
        {
            // в квадрате
            if (CheckAndPutLogic(_ch, _logx, _logy)) _res = true;
        }
        else
        {
            // в граничной зоне деталь возвращается
            if (InBorder(_ch))
            {
                // A border drop takes the same reset path as an overlapping one.
                _res = false;
            }
            else
            {
                // запомним новую позицию вне квадрата
                _ch.initPos = _ch.currPos;
                // Returns early so no tween or put sound starts for a free drop.
                return false;
            }
        }

        // заказ на перемещение
        if (_res)
        {
            ChipPut(chipNum, _logx, _logy, tmMove);
            return true;
        }
        else
        {
            ChipReset(_ch);
            return false;
        }
    }

    /// <summary>
    /// Converts the top-left corner into grid cells, with rows counted down from the square's top.
    /// Example: a 2×2 piece centred at (400, 600) gives round((400 − 53.75 − 270) / 53.75) = 1 and
    /// round((730 − 600 − 53.75) / 53.75) = 1.
    /// </summary>
    Vector2 GetLogXY(Chip ch)
    {
        int _logx = Mathf.RoundToInt((ch.currPos.x + ch.ltPos.x - sqaureRect.xMin) / Chip.cellSize.x);
        int _logy = Mathf.RoundToInt((sqaureRect.yMax - ch.currPos.y - ch.ltPos.y) / Chip.cellSize.y);

        return new Vector2(_logx, _logy);
    }

    /// <summary>
    /// Registers the cells only if CheckLogic finds none of them taken.
    /// </summary>
    bool CheckAndPutLogic(Chip ch, int logx, int logy)
    {
        if (!CheckLogic(ch, logx, logy)) return false;
        PutLogic(ch, logx, logy);
        return true;
    }

    /// <summary>
    /// Copies the piece's nonzero entries into the grid at the offset; zero entries leave the grid
    /// cell as it was.
    /// </summary>
    void PutLogic(Chip ch, int logx, int logy)
    {
        for (int i = 0; i < ch.logicSize.x; i++)
        {
            for (int j = 0; j < ch.logicSize.y; j++)
            {
                // деталь
                int _chv = ch.logic[j][i];
                if (_chv != 0)
                    _squareLogic[logy + j][logx + i] = _chv;
            }
        }
    }

    /// <summary>
    /// Frees only the cells the piece covers: a cell holding 99 becomes -1 and any other becomes 0.
    /// </summary>
    void DelLogic(Chip ch, int logx, int logy)
    {
        for (int i = 0; i < ch.logicSize.x; i++)
        {
            for (int j = 0; j < ch.logicSize.y; j++)
            {
                // деталь
                int _chv = ch.logic[j][i];
                // квадратик
                int _sqv = _squareLogic[logy + j][logx + i];
                if (_chv != 0)
                {
                    if (_sqv == 99)
                        _squareLogic[logy + j][logx + i] = -1;
                    else
                        _squareLogic[logy + j][logx + i] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same formula as GetLogXY on the position the piece held before the drag, which is
    /// where PutLogic registered it.
    /// </summary>
    void CheckAndDel(int chipNum)
    {
        Chip _ch = _chips[chipNum];
        int _logx = Mathf.RoundToInt((_ch.currPos.x + _ch.ltPos.x - sqaureRect.xMin) / Chip.cellSize.x);
        int _logy = Mathf.RoundToInt((sqaureRect.yMax - _ch.currPos.y - _ch.ltPos.y) / Chip.cellSize.y);
        // проверим можно ли поставить
        if (InSquare(_ch, _logx, _logy))
        {
            // в квадрате, удалим с квадрата
            DelLogic(_ch, _logx, _logy);
        }
    }

    /// <summary>
    /// True when the piece's whole matrix, placed at that top-left cell, lies inside the 8×8 grid.
    /// </summary>
    bool InSquare(Chip ch, int logx, int logy)
    {
        if (logx >= 0 &&
            logy >= 0 &&
            logx + ch.logicSize.x <= squareLogicSize.x &&
            logy + ch.logicSize.y <= squareLogicSize.y) return true;
        return false;
    }

    /// <summary>
    /// True if any of the four bounding-box corners lies strictly inside borderRect, so a piece
    /// only touching an edge does not count.
    /// </summary>
    bool InBorder(Chip ch)
    {
        Vector2 _localft = new Vector2(ch.currPos.x - ch.chHalfSize.x, ch.currPos.y + ch.chHalfSize.y);
        Vector2 _localfd = new Vector2(ch.currPos.x - ch.chHalfSize.x, ch.currPos.y - ch.chHalfSize.y);
        Vector2 _localrt = new Vector2(ch.currPos.x + ch.chHalfSize.x, ch.currPos.y + ch.chHalfSize.y);
        Vector2 _localrd = new Vector2(ch.currPos.x + ch.chHalfSize.x, ch.currPos.y - ch.chHalfSize.y);

        if (_localfd.x > borderRect.xMin &&
            _localfd.y > borderRect.yMin &&
            _localfd.x < borderRect.xMax &&
            _localfd.y < borderRect.yMax) return true;
        if (_localrt.x > borderRect.xMin &&
            _localrt.y > borderRect.yMin &&
            _localrt.x < borderRect.xMax &&
            _localrt.y < borderRect.yMax) return true;
        if (_localft.x > borderRect.xMin &&
            _localft.y > borderRect.yMin &&
            _localft.x < borderRect.xMax &&
            _localft.y < borderRect.yMax) return true;
        if (_localrd.x > borderRect.xMin &&
            _localrd.y > borderRect.yMin &&
            _localrd.x < borderRect.xMax &&
            _localrd.y < borderRect.yMax) return true;

        return false;
    }

    /// <summary>
    /// Rejects a placement only where a covered cell meets a grid value above 0; cells at 0 or
    /// below count as free. Callers must check InSquare first, or the indexes can leave the grid.
    /// </summary>
    bool CheckLogic(Chip ch, int logx, int logy)
    {
        for (int i = 0; i < ch.logicSize.x; i++)
        {
            for (int j = 0; j < ch.logicSize.y; j++)
            {
                // деталь
                int _chv = ch.logic[j][i];
                // квадратик
                int _sqv = _squareLogic[logy + j][logx + i];
                if (_chv != 0 && _sqv > 0) return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Moves every child of the piece, not a single one, keeping each child's own z. Showing jumps
    /// the children to (3, −3) at once; hiding eases them back to (0, 0) over 0.2 s.
    /// </summary>
    void ShowShadow(int chipNum, bool show)
    {
        Chip _ch = _chips[chipNum];
        int _chldcount = _ch.go.transform.GetChildCount();
        for (int i = 0; i < _chldcount; i++)
        {
            Transform _trn = _ch.go.transform.GetChild(i);
            if (show)
                iTween.MoveTo(_trn.gameObject,
                    iTween.Hash(
                        "name", "MoveShadow",
                        "isLocal", true,
                        "position", new Vector3(3, -3, 0).ReplaceZ(_trn.localPosition.z),
                        "easetype", iTween.EaseType.easeOutQuad,
                        "time", 0f
                    )
                );
            else
                iTween.MoveTo(_trn.gameObject,
                    iTween.Hash(
                        "name", "MoveShadow",
                        "isLocal", true,
                        "position", Vector3.zero.ReplaceZ(_trn.localPosition.z),
                        "easetype", iTween.EaseType.easeOutQuad,
                        "time", 0.2f
                    )
                );
        }
    }

    /// <summary>
    /// выкладывает чип на поле
    /// и запускает анимацию перемещения
    /// </summary>
    /// <param name="chipNum"></param>
    /// <param name="logx"></param>
    /// <param name="logy"></param>
    /// <param name="tmMove"></param>
    void ChipPut(int chipNum, int logx, int logy, float tmMove)
    {
        ShowShadow(chipNum, false);
        Chip _ch = _chips[chipNum];

        // Inverse of GetLogXY: cell (1, 1) for a 2×2 piece gives x = 53.75 + 53.75 + 270 = 377.5
        // and y = 730 − 53.75 − 53.75 = 622.5, the centre of that cell block.
        float _localx = (logx * Chip.cellSize.x) - _ch.ltPos.x + sqaureRect.xMin;
        float _localy = sqaureRect.yMax - (logy * Chip.cellSize.y) - _ch.ltPos.y;

        _ch.currPos = new Vector3(_localx, _localy, _ch.currPos.z);

        ChipGo(_ch, tmMove);
    }

    /// <summary>
    /// Sends the piece back to initPos over 0.2 s, passing currPos to ReplaceZ for the depth.
    /// </summary>
    void ChipReset(Chip ch)
    {
        ch.currPos = ch.initPos.ReplaceZ(ch.currPos);

        ChipGo(ch, 0.2f);
    }

    /// <summary>
    /// Names the tween "PutChip" so StartMove can stop it if the piece is grabbed mid-flight. The
    /// put sound is queued right away rather than when the tween ends.
    /// </summary>
    void ChipGo(Chip ch, float tmMove)
    {
        iTween.MoveTo(ch.go,
            iTween.Hash(
                "name", "PutChip",
                "isLocal", true,
                "position", ch.currPos,
                "easetype", iTween.EaseType.easeOutQuad,
                "time", tmMove
            )
        );

        StartCoroutine("SoundAfterMove");
    }

    private void SoundBeforeMove()
    {
        SoundMgr.PlaySound(gameObject, "Loc_71/Take", false, false, 999);
    }

    /// <summary>
    /// Started by name so StartMove can cancel it before it plays.
    /// </summary>
    private IEnumerator SoundAfterMove()
    {
        yield return new WaitForSeconds(0.01f);
        SoundMgr.PlaySound(gameObject, "Loc_71/Put", false, false, 999);
    }

    /// <summary>
    /// While a piece is held, its position follows the cursor in the window's local space, plus the
    /// grab offset, and is then clamped to the drag area.
    /// </summary>
    public void Update()
    {
        // переместить текущий квадрат
        if (_chipMove != -1)
        {
            Vector2 _mouse = Cur.worldPos;
            _mouse = gameObject.transform.InverseTransformPoint(_mouse);
            // The Vector2 conversion drops z, so the piece's current depth is put back explicitly.
            _chips[_chipMove].currPos = ((Vector3)(_mouse + _moveOffset)).ReplaceZ(_chips[_chipMove].currPos.z);

            CheckAndMove(_chipMove);
        }
    }

    /// <summary>
    /// Applies the saved layout when the window is set up. A saved replay flag reruns the solved
    /// sequence; otherwise a restored layout that already fills the grid triggers the solve.
    /// </summary>
    void SetFromConfig(object paramHash)
    {
        // установка расставнки
        // из config сохраняемых данных
        if (_windowControl.iConfig.Contains("Saved"))
        {
            _saved = _windowControl.iConfig["Saved"] as Hashtable;
            if (_saved != null)
            {
                // Transforms are moved only here, because GetSavedPos changes currPos alone.
                if (GetSavedPos())
                {
                    for (int i = 0; i < _chips.Length; i++)
                    {
                        _chips[i].PosGOtoCurrent();
                    }
                }
            }

        }

        // просмотр фигуры уже собранной
        if (_doAnimate)
        {
            StartCoroutine(FinalMove());
        }
        else
        {
            CheckSolve();
        }
    }

    /// <summary>
    /// The sender's control name selects the piece: "Chip07" becomes "07" and then 7. A non-numeric
    /// remainder makes Convert.ToInt32 throw.
    /// </summary>
    void ChipMouseDown(object paramHash)
    {
        Hashtable _ht = paramHash as Hashtable;
        if (_ht == null) return;
        BaseControl _ctrl = (BaseControl)_ht["Sender"];
        if (_ctrl == null) return;

        int _chipNum = Convert.ToInt32(_ctrl.iName.Replace("Chip", string.Empty));

        StartMove(_chipNum);
    }

    void ChipMouseUp(object paramHash)
    {
        Hashtable _ht = paramHash as Hashtable;
        if (_ht == null) return;
        BaseControl _ctrl = (BaseControl)_ht["Sender"];
        if (_ctrl == null) return;

        int _chipNum = Convert.ToInt32(_ctrl.iName.Replace("Chip", string.Empty));

        StopMove(_chipNum);
    }

    /// <summary>
    /// Waits 0.2 s, blocks input, then starts the named solve report that later allows input again.
    /// </summary>
    IEnumerator FinalMove()
    {
        yield return new WaitForSeconds(0.2f);
        Msg.Call("StopInputAllow");
        StartCoroutine("CallLocationSolved");
    }

    /// <summary>
    /// быстрое решение
    /// или нажата кнопка быстрого решения
    /// посылается на все объекты, но срабатывает только если текущее
    /// </summary>
    void QuickSolve()
    {
        // QuickSolve is broadcast to every listener, so only the current window saves _doAnimate,
        // rearranges its pieces and starts FinalMove.
        if (gameObject == WindowMgr.GetCurrentWindowControl().gameObject)
        {
            // Saving the replay flag before the pieces move lets a reload run FinalMove instead of
            // the drag puzzle.
            _doAnimate = true;
            SaveToConfig();
            // обнулить логику игры
            _squareLogic = new int[_squareLogicEmpty.Length][];
            for (int r = 0; r < _squareLogicEmpty.Length; r++)
                _squareLogic[r] = (int[])_squareLogicEmpty[r].Clone();

            // переместить все кусочки в установленные места
            for (int i = 0; i < _chips.Length; i++)
            {
                Chip _ch = _chips[i];
                // This compares the local position with the grid cell (column, row) stored in
                // completePos.
                if ((Vector2)_ch.currPos != _ch.completePos)
                {
                    float _localx = _ch.completePos.x;
                    float _localy = _ch.completePos.y;

                    // Same cell-to-position conversion as ChipPut; for the bar at (3, 0): x =
                    // 161.25 + 134.375 + 270 = 565.625 and y = 730 − 0 − 26.875 = 703.125.
                    _localx = (_localx * Chip.cellSize.x) - _ch.ltPos.x + sqaureRect.xMin;
                    _localy = sqaureRect.yMax - (_localy * Chip.cellSize.y) - _ch.ltPos.y;

                    _ch.currPos = new Vector3(_localx, _localy, _ch.currPos.z);

                    // The position is rounded back to the same cell, so this registers the cells
                    // and starts a 0.5 s snap tween.
                    CheckAndPut(i, 0.5f);
                }
            }

            // The second save stores the final positions that were set in the loop.
            SaveToConfig();
            StartCoroutine(FinalMove());
        }
    }

}
