/*
 * Runs a chip-swapping puzzle in which six chips sit on seven places, with chips 0–2 (type 0) on
 * the left, chips 3–5 (type 1) on the right and the middle place empty. Pressing a chip and
 * dragging diagonally past a threshold moves it one place (drag up) or jumps it two (drag down)
 * left or right into an empty place. Each move plays a curved animation, turns the gear group for
 * the chip's side and counts a 15-step board down. At zero, a layout with the type 1 chips on the
 * left, the centre empty and the type 0 chips on the right plays the finishing handle-and-gear
 * sequence; any other layout resets chips and counter. Layout, counter and flags are written to
 * the window config after changes and restored by SetFromConfig.
 */
using UnityEngine;
using ObteRia;
using System.Collections;

public class Loc53Actions : MonoBehaviour
{
    private const float tmFinalAnim = 1f;
	private bool _solved = false;
    private bool _doAnimate = false;
    private BaseWindowControl _windowControl;
    private Bat[] _bats = new Bat[6];
    /// <summary>
    /// Seven places from left to right, where index 3 is the centre and starts empty. Each
    /// Place.chNum holds the chip on it or -1, and it must stay the inverse of Bat.num.
    /// </summary>
    private Place[] _places = new Place[7];
    /// <summary>
    /// Index of the chip that was pressed and has not yet moved, or -1. Mouse down sets it and
    /// Update reads it each frame.
    /// </summary>
    private int _needMove = -1;
	/// <summary>
	/// Squared distance in bats-local units that the cursor must move from the chip's place before
	/// a move is chosen; 2500 is a 50-unit radius.
	/// </summary>
	private float moveSensitive = 2500;
    private Gear[] _gears = new Gear[11];
	private Vector3 _path;
    /// <summary>
    /// A negative speed plays a clip backwards, which is how leftward moves reuse the rightward
    /// curves.
    /// </summary>
    private float speedAnim = 1.7f;
    private float speedAnimBack = -2f;
    /// <summary>
    /// Moves left before the layout is judged; ChangeBoard counts it down, and reaching 0 makes
    /// CheckSolve act.
    /// </summary>
    private int curStep = 15;
    private GameObject _owlUp;
    private GameObject _owlDown;
    private GameObject _waling;
    private BaseMasterInterfaceControl _exit;
    /// <summary>
    /// Height of one digit on the counter strips. The initPos vectors are the strips with zero
    /// offset, which ResetBoard produces for a counter of 1 (tens 0, units 1 - 1 = 0).
    /// </summary>
    private float sizeNum = 32.5f;
    private Vector3 initPosNumMajor = new Vector3(895,248.5f,780);
    private Vector3 initPosNumMinor = new Vector3(918,85,770);
    private Transform bats;
    /// <summary>
    /// Solved layout by place: chip 5 on place 0 down to chip 0 on place 6, with -1 for the empty
    /// centre. SetInPlaces applies it directly.
    /// </summary>
    private int[] keyPos = {5,4,3,-1,2,1,0 };
    private Transform handle;
    /// <summary>
    /// Invisible cube that the handle is parented to, so rotating it swings the handle about the
    /// anchor's position.
    /// </summary>
    private GameObject handleAnchor;
    private AnimationClip move_f11;
    private AnimationClip move_f12;
    private GameObject majorNum;
    private GameObject minorNum;
	
	/// <summary>
	/// A chip counts as moving from StartMove's first frame until its 1.1 s wait ends, and
	/// CheckAndMove ignores drags on a moving chip.
	/// </summary>
	enum State
	{
		moving,
		stopped
	}
    
    /// <summary>
    /// Region a gear turns with: left for moves starting on places 0–2, center for place 3, right
    /// for places 4–6. Gears typed none turn only in RotateAllGears.
    /// </summary>
    enum Type
    {
        left,
        center,
        right,
        none
    }

    /// <summary>
    /// Runtime record for one chip: num is its current place, type its group (0 or 1, fixed in
    /// Awake), and initPos its starting local position.
    /// </summary>
    private class Bat
    {
        public GameObject go;
        public int num;
        public int type;
        public State state;
        public Vector3 initPos;
        public Vector3 curPos;

        public Bat()
        {
        }

        public void PosGOtoCurrent()
        {
            go.transform.localPosition = curPos;
        }
    }

    /// <summary>
    /// pos is the place's x,y in the bats container's local space; chNum is the chip index on it,
    /// or -1 if empty.
    /// </summary>
    private class Place
    {
        public Vector2 pos;
        public int chNum;

        public Place(Vector2 position)
        {
            pos = position;
            chNum = -1;
        }
    }

    private class Gear
    {
        public GameObject go;
        /// <summary>
        /// +1 or -1: the way this gear turns for a positive move, and for RotateAllGears.
        /// </summary>
        public int dirMove;
        public Type type;

        public Gear(GameObject _go, int _dir, Type _type)
        {
            go = _go;
            dirMove = _dir;
            type = _type;
        }
    }

    /// <summary>
    /// Chip and handle messages are bound to this object, while QuickSolve is listened for
    /// globally; OnDisable removes the same five.
    /// </summary>
    private void OnEnable()
    {
        Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
        Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.AddListener(gameObject, "RotateHandle", RotateHandle);
        Msg.AddListener("QuickSolve", QuickSolve);
    }
    
    private void OnDisable()
    {
        Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
        Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
        Msg.RemoveListener(gameObject, "RotateHandle", RotateHandle);
        Msg.RemoveListener("QuickSolve", QuickSolve);
    }

    public void Awake()
	{
        _windowControl = gameObject.GetComponent<BaseWindowControl>();
        bats = BaseControl.FindChildGO(gameObject, "bats", true).transform;
        handle = BaseControl.FindChildGO(gameObject, "handle", true).transform;
        majorNum = BaseControl.FindChildGO(gameObject, "left", true);
        minorNum = BaseControl.FindChildGO(gameObject, "right", true);
        move_f11 = Resources.Load("Animations/animBat1") as AnimationClip;
        move_f12 = Resources.Load("Animations/animBat2") as AnimationClip;
        // q maps chip index to starting place and skips the centre, so chips 0–2 go to places 0–2
        // and chips 3–5 to places 4–6.
        int q = 0;
        for (int i = 0; i < 6; i++)
        {
            _bats[i] = new Bat();
            _bats[i].go = _windowControl.GetInterfaceControl("Chip" + i).gameObject;
            _bats[i].initPos = _bats[i].go.transform.localPosition;
            // Each chip gets its own Animation holding both clips, which StartMove plays under a
            // temporary anchor.
            _bats[i].go.AddComponent("Animation");
            _bats[i].go.animation.AddClip(move_f11, "curveUp");
            _bats[i].go.animation.AddClip(move_f12, "curveDown");
            if (i > 2)
                q = i + 1;
            else
                q = i;
            _places[q] = new Place(_windowControl.GetInterfaceControl("Chip" + i).gameObject.transform.localPosition);
            _places[q].chNum = i;
            // type = q - i is 0 for chips 0–2 and 1 for chips 3–5, and CheckSolve compares these
            // digits.
            _bats[i].type = q - i;
            _bats[i].num = q;
           
        }
       
        // The centre place has no chip to copy a position from, so its coordinates are fixed here.
        _places[3] = new Place(new Vector3(517.5f,465,745));
        initGears();
        initHandle();
    }

    private void initHandle()
    {
        handleAnchor = GameObject.CreatePrimitive(PrimitiveType.Cube);
        handleAnchor.renderer.enabled = false;
        handleAnchor.transform.parent = transform;
        handleAnchor.name = "anchor_handle";
        handleAnchor.transform.localPosition = new Vector3(123,637,710);
        handle.parent = handleAnchor.transform;
        // Time 0 applies the -10 degree resting tilt at once. Later swings add ±20 in pairs and so
        // return here.
        iTween.RotateTo(handleAnchor, iTween.Hash("z", -10, "easetype", iTween.EaseType.easeInQuart, "islocal", true, "time", 0));
    }

    private void initGears()
    {
        _gears[0] = new Gear(_windowControl.GetInterfaceControl("Gear01").gameObject,-1, Type.none);
        _gears[1] = new Gear(_windowControl.GetInterfaceControl("Gear02").gameObject, 1, Type.none);
        _gears[2] = new Gear(_windowControl.GetInterfaceControl("Gear03").gameObject, 1, Type.right);
        _gears[3] = new Gear(_windowControl.GetInterfaceControl("Gear04").gameObject, 1, Type.left);
        _gears[4] = new Gear(_windowControl.GetInterfaceControl("Gear05").gameObject, -1, Type.left);
        _gears[5] = new Gear(_windowControl.GetInterfaceControl("Gear06").gameObject, 1, Type.left);

        _gears[6] = new Gear(_windowControl.GetInterfaceControl("Gear07").gameObject, -1, Type.center);

        _gears[7] = new Gear(_windowControl.GetInterfaceControl("Gear08").gameObject, -1, Type.right);
        _gears[8] = new Gear(_windowControl.GetInterfaceControl("Gear09").gameObject, 1, Type.right);
        _gears[9] = new Gear(_windowControl.GetInterfaceControl("Gear10").gameObject, -1, Type.left);
        _gears[10] = new Gear(_windowControl.GetInterfaceControl("Gear11").gameObject, -1, Type.right);
        
    }


    /// <summary>
    /// Maps the drag direction from the chip's place to a move: right/up +1, right/down +2, left/up
    /// -1, left/down -2. Each bound keeps the target within places 0–6; for example, a chip on
    /// place 5 may step to 6 but may not jump. A zero x or y component matches no branch, so
    /// nothing happens.
    /// </summary>
    private void CheckAndMove(int chNum, Vector2 vM)
    {
        if(_bats[chNum].state == State.moving)
            return;

        if (vM.x > 0 && vM.y> 0)
        {
            if (_bats[_needMove].num > 5)
                return;

            // The fourth argument picks the left end of the move as the anchor place. Rightward
            // moves use the chip's own place (0) and play forward, while leftward moves use the
            // target (-1 or -2) and play backward.
            ChipPut(_needMove, "curveUp", speedAnim, 0, 1);
        }
        else if (vM.x > 0 && vM.y < 0)
        {
            if (_bats[_needMove].num > 4)
                return;

            ChipPut(_needMove, "curveDown",-speedAnimBack , 0, 2);
        }
        else if (vM.x < 0 && vM.y > 0)
        {
            if (_bats[_needMove].num <1)
                return;

            ChipPut(_needMove, "curveUp", -speedAnim , -1,-1);
        }
        else if (vM.x < 0 && vM.y < 0)
        {
            if (_bats[_needMove].num <2)
                return;

            ChipPut(_needMove,"curveDown", speedAnimBack, -2,-2);
        }
       
    }

    /// <summary>
    /// Animates one move by parenting the chip to a hidden anchor at the move's left place, where
    /// the clip's curve is laid out. It updates places and num before the first yield, and since
    /// StartCoroutine runs to that yield at once, the CheckSolve and SaveToConfig calls in ChipPut
    /// already see the new layout. Input stays off during the 1.1 s wait.
    /// </summary>
    private  IEnumerator StartMove(int chNum, string nameAnim, float speedAnim,int dispAnim,int dispPlace)
    {
        Msg.Call("StopInputAllow");
        
        SoundMgr.PlaySound(null, "Loc_53/FigureMove", false, false, 999f);
		
		Vector3 batPos = _bats[chNum].go.transform.localPosition;
		Vector3 placePos = _places[_bats[chNum].num + dispAnim].pos;

		GameObject batAnchor = GameObject.CreatePrimitive(PrimitiveType.Cube);
		batAnchor.renderer.enabled = false;
	    batAnchor.name = "anchor_" + _bats[chNum].num;
	    batAnchor.transform.localPosition = new Vector3(placePos.x, placePos.y, batPos.z);
        batAnchor.transform.parent = bats;
        // Setting localPosition again after parenting places the anchor at the place's coordinates
        // in the bats container's space, keeping the chip's own z.
        batAnchor.transform.localPosition = new Vector3(placePos.x, placePos.y, batPos.z);
		_bats[chNum].go.transform.parent = batAnchor.transform;

		Animation _anim = _bats[chNum].go.animation;
		_anim.playAutomatically = false;
        AnimationState _state = _bats[chNum].go.animation[nameAnim];
        _state.speed = speedAnim;

        // A backward clip starts from its end and runs to its start, carrying the chip from the
        // right place to the left one.
        if (speedAnim < 0)
        {
            _state.time = _state.length;
        }

        _anim.Play(nameAnim);

        _bats[chNum].state = State.moving;
	    // The old place is cleared before the new one is written, so the chip is recorded on one
	    // place only.
	    _places[_bats[chNum].num].chNum = -1;
        _bats[chNum].num += dispPlace;
	    _places[_bats[chNum].num].chNum = chNum;

        yield return new WaitForSeconds(1.1f);
        
        Msg.Call("StartInputAllow");
		
		// Reparenting keeps the chip's world position, so it stays where the clip left it when the
		// anchor is destroyed.
		_bats[chNum].go.transform.parent = bats;
		Destroy(batAnchor);
        _bats[chNum].state = State.stopped;
    }

    /// <summary>
    /// The counter digits turn red once no moves remain and white otherwise.
    /// </summary>
    private void ColoredNum(int curStep)
    {
        if (curStep < 1)
        {
            Sprt.SetColor(majorNum, Color.red, false);
            Sprt.SetColor(minorNum, Color.red, false);
        }
        else
        {
            Sprt.SetColor(majorNum, Color.white, false);
            Sprt.SetColor(minorNum, Color.white, false);
        }
    }

    /// <summary>
    /// Tweens every chip back to its starting position over 0.5 s and rebuilds the same place
    /// mapping as Awake, leaving the centre empty.
    /// </summary>
    private void ResetBats()
    {
        int q = 0;
        for (int i = 0; i < _bats.Length; i++)
        {
            _bats[i].curPos = _bats[i].initPos;
            _bats[i].state = State.stopped;
            iTween.MoveTo(_bats[i].go, iTween.Hash("name", "moveBat" + i, "position", _bats[i].curPos, "easetype", iTween.EaseType.linear, "islocal", true, "time", 0.5f));
            
            if (i > 2)
                q = i + 1;
            else
                q = i;
            _places[q].chNum = i;
            _bats[i].num = q;
        }
        _places[3].chNum = -1;
    }

    /// <summary>
    /// Scrolls the two-digit counter strips to show num. The units strip is offset from 1, with 0
    /// placed after 9. For example, 15 gives coef 1 and units 4, so the tens strip moves down one
    /// digit and the units strip up four.
    /// </summary>
    private void ResetBoard(int num)
    {
        int coef = num/10;
        int units = num % 10;
        if (units == 0)
            units += 9;
        else
            units--;
        majorNum.transform.localPosition = initPosNumMajor - new Vector3(0, coef * sizeNum, 0);
        minorNum.transform.localPosition = initPosNumMinor + new Vector3(0, units * sizeNum, 0);
        curStep = num;
        ColoredNum(curStep);
    }

    /// <summary>
    /// Decrements the counter by one and scrolls the strips instantly to match. From x1 to x0, the
    /// units strip rises nine digits to its 0 slot. From x0, for example 10 to 9, the tens strip
    /// rises one digit and the units strip drops one (offset 9 to 8); otherwise only the units
    /// strip drops one. At 0 or below it does nothing.
    /// </summary>
    private void ChangeBoard()
    {
        if(curStep<1)
            return;
        if (curStep%10 == 1)
        {
            iTween.MoveAdd(minorNum, iTween.Hash("name", "moveNum", "y", sizeNum*9, "easetype", iTween.EaseType.linear, "islocal", true, "time", 0));
        }
        else
        {
            if (curStep % 10 == 0)
                iTween.MoveAdd(majorNum, iTween.Hash("name", "moveNum", "y", sizeNum, "easetype", iTween.EaseType.linear, "islocal", true, "time", 0));
            iTween.MoveAdd(minorNum, iTween.Hash("name", "moveNum", "y", -sizeNum, "easetype", iTween.EaseType.linear, "islocal", true, "time", 0));
        }
        curStep--;
        ColoredNum(curStep);
    }
    
    /// <summary>
    /// Turns each gear of the group by 90 degrees over 1 s, in the direction of the move's sign
    /// times dirMove, flipped for a two-place jump. For example, dirMove -1 with a -2 move gives
    /// (-1)(-1) = 1, flipped to -1, which is -90 degrees. dispPlace must not be 0.
    /// </summary>
    private void RotateGears(Type _t, int dispPlace)
    {
        for (int i = 0; i < _gears.Length; i++)
        {
            if(_gears[i].type != _t)
                continue;
            int turn = (dispPlace / Mathf.Abs(dispPlace)) * _gears[i].dirMove;
            if (Mathf.Abs(dispPlace) == 2)
                turn = -turn;
            iTween.RotateAdd(_gears[i].go, iTween.Hash("name", "rotateGear" + i, "z", turn*90, "easetype", iTween.EaseType.linear, "islocal", true, "time", 1f));
        }
    }

    /// <summary>
    /// Turns every gear, including those typed none, by dirMove × angle; the reset and the final
    /// sequence use it.
    /// </summary>
    private void RotateAllGears(float time, float angle = 15)
    {
        for (int i = 0; i < _gears.Length; i++)
        {
            iTween.RotateAdd(_gears[i].go, iTween.Hash("name", "rotateGear" + i, "z", _gears[i].dirMove*angle, "easetype", iTween.EaseType.linear, "islocal", true, "time", time));
        }
    }

    /// <summary>
    /// Rejects a move whose target place is occupied. Otherwise it turns the gears of the region
    /// the chip starts in, starts the move, counts one step, checks the layout and saves.
    /// CheckAndMove's bounds keep num + dispPlace inside the array.
    /// </summary>
    private void ChipPut(int chNum, string nameAnim, float speedAnim,int dispAnim,int dispPlace)
    {
        if (_places[_bats[chNum].num + dispPlace].chNum != -1)
            return;
        if (_bats[chNum].num < 3)
        {
            RotateGears(Type.left, dispPlace);
        }
        else if (_bats[chNum].num > 3)
        {
            RotateGears(Type.right, dispPlace);
        }
        else
        {
            RotateGears(Type.center, dispPlace);
        }
        StartCoroutine(StartMove(chNum, nameAnim, speedAnim, dispAnim, dispPlace));

        ChangeBoard();
        CheckSolve();
        SaveToConfig();
    }

    /// <summary>
    /// While a chip is held, measures the cursor's x,y offset from that chip's place in bats-local
    /// space. Once the offset passes the threshold, one move is attempted and the hold is released,
    /// so a press yields at most one move.
    /// </summary>
    public  void Update(){
		if (_needMove != -1) {
			Vector2 _vM = (Vector2)bats.InverseTransformPoint(Cur.worldPos) - _places[_bats[_needMove].num].pos;
			if (_vM.sqrMagnitude > moveSensitive) {
				CheckAndMove(_needMove,_vM);
				_needMove = -1;
			}
		}
	}
    
    
    /// <summary>
    /// Input is re-enabled here, after FinalMove or SetInPlaces turned it off.
    /// </summary>
    private IEnumerator CallLocationSolved()
    {
        yield return new WaitForSeconds(1);
        _windowControl.CallAction("LocationSolved");
		_solved = true;
		SaveToConfig();
        Msg.Call("StartInputAllow");
	}

    /// <summary>
    /// After the delay, jerks the handle, resets the counter to 15 and the chips to their start,
    /// saves, and spins all gears 15 degrees, keeping input off for about 0.7 s. CheckSolve passes
    /// 1.1 s so the last chip's move finishes first; the RotateHandle message passes 0.
    /// </summary>
    private IEnumerator RotateHandleCor(float time)
    {
        yield return new WaitForSeconds(time);

        SoundMgr.PlaySound(null, "Loc_53/TryTurn", false, false, 999f);
        Msg.Call("StopInputAllow");
        iTween.RotateAdd(handleAnchor, iTween.Hash("z", -20, "easetype", iTween.EaseType.linear, "islocal", true, "time", 0.1f));
        yield return new WaitForSeconds(0.2f);
        iTween.RotateAdd(handleAnchor, iTween.Hash("z", 20, "easetype", iTween.EaseType.linear, "islocal", true, "time", 0.2f));
        ResetBoard(15);
        ResetBats();
        SaveToConfig();
        RotateAllGears(0.2f);
        yield return new WaitForSeconds(0.5f);
        Msg.Call("StartInputAllow");
    }

    /// <summary>
    /// Waits 1.1 s for the last move's animation, pulls the handle down, spins all gears 30 degrees
    /// over 1.7 s, returns the handle and then starts CallLocationSolved, with input off
    /// throughout.
    /// </summary>
    private IEnumerator FinalMove()
    {
        Msg.Call("StopInputAllow");
        yield return new WaitForSeconds(1.1f);
        SoundMgr.PlaySound(null, "Loc_53/HandleTurn", false, false, 999f);
        iTween.RotateAdd(handleAnchor, iTween.Hash("z", -20, "easetype", iTween.EaseType.linear, "islocal", true, "time", 0.3f));
        yield return new WaitForSeconds(0.4f);
        RotateAllGears(1.7f,30);
        yield return new WaitForSeconds(1.8000001f);
        iTween.RotateAdd(handleAnchor, iTween.Hash("z", 20, "easetype", iTween.EaseType.linear, "islocal", true, "time", 0.4f));
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("CallLocationSolved");
    }

    /// <summary>
    /// Encodes the layout as each place's chip type, or -1 if empty, in place order. The start
    /// reads 000-1111, and the goal 111-1000 has type 1 chips on places 0–2, the centre empty and
    /// type 0 chips on 4–6. The result is acted on only when the counter is 0.
    /// </summary>
    private bool CheckSolve()
    {
        bool _solve = false;
        string _result = string.Empty;
        for (int i = 0; i < _places.Length; i++)
        {
            if (_places[i].chNum == -1)
                _result += "-1"; 
            else
                _result += _bats[_places[i].chNum].type.ToString();
        }

        if (_result == "111-1000")
        {
            _solve = true;
        } 
        else {
            _solve = false;
        }

        if (curStep == 0)
        {
            if (_solve)
            {
                StartCoroutine(FinalMove());
            }
            else if (!_solve)
            {
                StartCoroutine(RotateHandleCor(1.1f));
            }
        }
        return _solve;
    }

    /// <summary>
    /// Writes solved, DoAnimate, the counter and the chip index for each place into the window's
    /// Saved table, creating the table if absent, then saves the config.
    /// </summary>
    private void SaveToConfig()
	{
        Hashtable saved = _windowControl.iConfig["Saved"] as Hashtable;
		if(saved == null)
		{
			saved = new Hashtable();
			_windowControl.iConfig.AddEx("Saved", saved);
		}		
        ArrayList _pl = new ArrayList(_places.Length);
        for (int i = 0; i < _places.Length; i++)
        {
            _pl.Add(_places[i].chNum);
        }	
		saved.AddEx("solved", _solved);
        saved.AddEx("DoAnimate", _doAnimate);
		saved.AddEx("curstep", curStep);
        saved.AddEx("Places", _pl);
        _windowControl.SaveConfig();
    }

    /// <summary>
    /// Sets the counter to 0, writes keyPos into places and num, and tweens each chip i to the
    /// starting spot of chip 5-i, so chip 5 lands on place 0. After the 0.6 s wait for the 0.5 s
    /// tweens, CheckSolve sees 111-1000 at count 0 and starts FinalMove.
    /// </summary>
    private IEnumerator SetInPlaces()
    {
        Msg.Call("StopInputAllow");
        ResetBoard(0);
        for (int i = 0; i < keyPos.Length; i++)
        {
            _places[i].chNum = keyPos[i];
            if (keyPos[i] == -1)
               continue; 
            _bats[keyPos[i]].num = i;
        }
        for (int i = 0; i < _bats.Length; i++)
        {
            _bats[i].curPos = _bats[5-i].initPos;
            _bats[i].state = State.stopped;
            iTween.MoveTo(_bats[i].go, iTween.Hash("name", "moveBat" + i, "position", _bats[i].curPos, "easetype", iTween.EaseType.linear, "islocal", true, "time", 0.5f));
        }
        SaveToConfig();
        yield return new WaitForSeconds(0.6f);
        CheckSolve();
    }

    /// <summary>
    /// The message is global, so every listening instance saves the flag, but only the window
    /// currently shown runs the animated solve.
    /// </summary>
    private void QuickSolve()
    {
        _doAnimate = true;
        SaveToConfig();
        if(gameObject == WindowMgr.GetCurrentWindowControl().gameObject)
            StartCoroutine("SetInPlaces");
    }
    
		/// <summary>
		/// Chip controls are named Chip plus their index, so removing Chip leaves the index. A
		/// press only records the chip, and Update makes the move.
		/// </summary>
		private void ChipMouseDown(object paramHash)
		{
        Hashtable _param = paramHash as Hashtable;
		if(_param == null)
			return;

		BaseControl _sender = (BaseControl)_param["Sender"];
		if(_sender == null)
			return;

        string name = _sender.iName.Replace("Chip", string.Empty);
        int _num = System.Convert.ToInt32(name);
        _needMove = _num;
		}
		
		private void ChipMouseUp(object paramHash)
		{
        	if(_needMove != -1)
            	_needMove = -1;
		}

        /// <summary>
        /// Manual reset from the handle, with no delay.
        /// </summary>
        private void RotateHandle(object paramHash)
        {
            StartCoroutine(RotateHandleCor(0f));
        }
		
		/// <summary>
		/// For each saved place holding a chip, snaps that chip to the place's position and links
		/// num and chNum. The flags and counter are then read and the strips redrawn. Without a
		/// Saved entry the counter keeps its current value. A saved count of 0 re-runs CheckSolve,
		/// so a finished or failed board resumes its ending.
		/// </summary>
		private void SetFromConfig(object paramHash)
		{
            if (_windowControl.iConfig.Contains("Saved"))
            {
                Hashtable saved = _windowControl.iConfig["Saved"] as Hashtable;
                if (saved.Contains("Places"))
                {
                    ArrayList _pl = saved["Places"] as ArrayList;
                    for (int i = 0; i < _pl.Count; i++)
                    {
                        int _num = (int) _pl[i];
                        _places[i].chNum = _num ;
                        if (_num != -1)
                        {
                            _bats[_num].curPos = _places[i].pos;
                            _bats[_num].num = i;
                            _places[i].chNum = _num;
                            _bats[_num].PosGOtoCurrent();
                            _bats[_num].state = State.stopped;
                        }
                    }
                }
                
                // These casts rely on SaveToConfig writing these keys together with Places.
                _solved = (bool)saved["solved"];
                _doAnimate = (bool)saved["DoAnimate"];
                curStep = (int) saved["curstep"];
                ResetBoard(curStep);
            }
            if (curStep == 0)
                CheckSolve();
		}
}
