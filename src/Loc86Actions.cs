/*
 * Runs a 5x5 sliding-tile puzzle in which 24 chips fill a grid whose centre cell starts empty, and
 * clicking a chip slides it into an empty cell in its own row or column. Each move updates the
 * logical grid first (SwitchLogic), then tweens the chip, and after the tween StopMove refreshes
 * the line indicators, saves and tests for a win. The count of completed rows and columns is the
 * progress value that drives the progress bar, arrow, gear and two scrolls. The layout and solved
 * flag round-trip through the window config as 25 row-major chip indices, with -1 for the empty
 * cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ObteRia;

using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public class Loc86Actions : MonoBehaviour
{
    BaseWindowControl _windowControl;

    /// <summary>
    /// Grid cells indexed [i, j]. Each Place keeps a fixed slot position and records which chip
    /// (num) and which chip identity (type) sits there; num is -1 when the cell is empty.
    /// </summary>
    Place[,] _square = new Place[5, 5];
    /// <summary>
    /// Indexed by chip number minus one. Awake fills it row-major over the grid, skipping the
    /// centre, so index k belongs to the control named Chip(k+1).
    /// </summary>
    Chip[] _chips = new Chip[24];

    float tmFinalAnim = 1f; //Final Animation
	
	GameObject[] _iVer = new GameObject[4];
	GameObject[] _iHor = new GameObject[4];
	
	bool _solved;
	
	BaseMasterInterfaceControl _checkCard;
	BaseMasterInterfaceControl _exit;

	GameObject _gear;			//Gear
	GameObject _arrow;			//Arrow
    GameObject _scroll;         //Scroll
    GameObject _scroll2;        //Second Scroll
	GameObject[] _tops;			//Progress Bar
	
	Vector3 initPosArrow;		//Ini Arrow Local Position
    Vector3 initPosScroll;      //Ini Scroll Local Position
    Vector3 initPosScroll2;     //Ini SecondScroll Local Position
	/// <summary>
	/// Progress value last shown. CheckIndicator re-animates the bar only when the new count
	/// differs from it. It starts at 0, which matches the initial bar where only the first segment
	/// is visible.
	/// </summary>
	int _lastState;				//Last Progress

	/// <summary>
	/// Duration in seconds of the gear, scroll and arrow tweens.
	/// </summary>
	float tmMove = 0.6f;

    void OnEnable()
    {
        Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);

        Msg.AddListener("QuickSolve", QuickSolve);
    }

    void OnDisable()
    {
        Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
        Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);

        Msg.RemoveListener("QuickSolve", QuickSolve);
    }

    public void Awake ()
    {
        _windowControl = gameObject.GetComponent<BaseWindowControl>();

        _gear = BaseControl.FindChildGO(gameObject, "gear", true);
        _scroll = BaseControl.FindChildGO(gameObject, "scroll", true);
        // A clone of the scroll placed 600 units above it. GearMove shifts both by the same
        // amount, so they move as one strip.
        _scroll2 = Instantiate(_scroll) as GameObject;
        _scroll2.transform.parent = transform;
        _scroll2.transform.localPosition = _scroll.transform.localPosition + new Vector3(0, 600f, 0);

        //Save local pos
        initPosScroll = _scroll.transform.localPosition;
        initPosScroll2 = _scroll2.transform.localPosition;

        _arrow = BaseControl.FindChildGO(gameObject, "arrow", true).gameObject;

        //Save local pos
        initPosArrow = _arrow.transform.localPosition;

        //Chips
        int k = 0;
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                // The centre cell (2,2) holds no chip. Its place gets a fixed position, type (0,0)
                // and num -1, and k is not advanced, so the chips are numbered 0..23.
                if ((i == j)&&(i==2))
                {
                    _square[i, j] = Place.Create(new Vector3(477.5f, 401, 630), Vector2.zero, -1);
                    continue;
                }

                BaseInterfaceControl ctrl = _windowControl.iInterfaceControls["Chip" + (k+1)];

                _chips[k] = Chip.Create(i, j, ctrl.gameObject);
                // A chip's cell takes the chip's starting local position as its fixed slot
                // position, so the scene layout defines the grid geometry.
                _square[i, j] = Place.Create(_chips[k].currPos, _chips[k].type, k);
                k++;
            }
        }

        //---------------Progressbar start--------------
		GameObject progressBar = BaseControl.FindChildGO(gameObject, "top", true);
        // _tops[0] is top/close and the middle slots are the children of "top" in sibling order.
        // The last slot is set to top/open, replacing what the loop stored there. A segment's
        // index is the progress count it shows.
        _tops = new GameObject[progressBar.transform.childCount];
        _tops[0] = BaseControl.FindChildGO(gameObject, "top/close", true);
		for (int i = 0; i < (progressBar.transform.childCount - 1);i++)
		{
		    _tops[i + 1] = progressBar.transform.GetChild(i + 1).gameObject; 
		}
        _tops[progressBar.transform.childCount - 1] = BaseControl.FindChildGO(gameObject, "top/open", true);
		
		// Only the first segment, the close one, stays visible at start.
		for (int i = 1; i < progressBar.transform.childCount;i++)
		{
		    _tops[i].renderer.enabled = false;
		}
		//-------------Progressbar end ------------
       
	    //--------------Indicators start-------------
		GameObject indicators = BaseControl.FindChildGO(gameObject, "down", true);
		
		
		// The children of "down" are taken in sibling order: the first four become vertical
		// indicators and the rest horizontal ones. All of them start hidden.
		for (int i = 0; i < indicators.transform.childCount;i++)
		{
		    GameObject ind = indicators.transform.GetChild(i).gameObject;
			ind.renderer.enabled = false;
			if (i < 4)
			{
				_iVer[i] = indicators.transform.GetChild(i).gameObject;	
			}
			else
			{
				_iHor[i-4] = indicators.transform.GetChild(i).gameObject;
			}
		}
		//--------------Indicators end-------------
		
		CheckIndicator(true);

    }

    /// <summary>
    /// Builds a new array of m's values by repeatedly taking entry j from the untaken prefix
    /// m[0..max] and shifting the later entries left over it. m itself is overwritten in the
    /// process, and the result has the same length as m.
    /// </summary>
    int[] ShuffleChips(int[] m)
    {
        int[] shuffled_array = new int[m.Length];
        System.Random z = new System.Random();

        int max = m.Length - 1;
        for (int i = 0; i < m.Length; i++)
        {
            // Next(0, max) gets a random number between 0 (inclusive)
            // and n (exclusive).
            int j = z.Next(0, max);
            shuffled_array[i] = m[j];

            // move the last element down to the current position.
            for (int k = j; k < max; k++)
            {
                m[k] = m[k + 1];
            }

            // Step down the last element that's in the list.
            max--;
        }

        return shuffled_array;
    }

    /// <summary>
    /// Writes the grid into the "Saved" table, creating the table on the first save. "chips" holds
    /// the 25 place nums row-major (-1 for the empty cell) and "solved" holds the flag.
    /// SetFromConfig reads them back in the same order, so the two loops must stay in step.
    /// </summary>
    void SaveToConfig()
    {
		Hashtable hashtable = _windowControl.iConfig["Saved"] as Hashtable;
        if (hashtable == null)
        {
            hashtable = new Hashtable();
            _windowControl.iConfig.AddEx("Saved", hashtable);
        }

        ArrayList arraylist = new ArrayList(_chips.Length);
        for (int j = 0; j < 5; j++)
        {
            for (int k = 0; k < 5;k++ )
            arraylist.Add(_square[j,k].num);
        }

        hashtable.AddEx("solved", _solved);
        hashtable.AddEx("chips", arraylist);
        _windowControl.SaveConfig();
    }
	
	void FinalMove()
	{
        StartCoroutine(CallLocationSolved());
	}
	
	/// <summary>
	/// Stores the new progress in _lastState. Both scrolls then move down 20 units and the gear
	/// turns to -20 degrees per step, as absolute targets from the saved start. For example,
	/// progress 3 puts the scrolls 60 units below start and the gear at z -60. quick makes the
	/// tweens instant and skips the sound.
	/// </summary>
	void GearMove(int _progress,bool quick) //Gear Animation
	{
		_lastState = _progress;
		
		float tmGear = tmMove;
		float tmScroll = tmMove;
        
		if (quick)
		{
			tmGear = 0;
		    tmScroll = 0;
		}
		else
		{
			SoundMgr.PlaySound(null, "Loc_86/ChainMove_GearRotation", false, false);
		}
		
		Vector3 pos = initPosScroll + (Vector3.down * 20 * _progress);
        Vector3 pos2 = initPosScroll2 + (Vector3.down * 20 * _progress);
		iTween.MoveTo(_scroll,iTween.Hash("position",pos,"time",tmScroll,"easetype",iTween.EaseType.easeInOutQuad,"isLocal",true));
        iTween.MoveTo(_scroll2, iTween.Hash("position", pos2, "time", tmScroll, "easetype", iTween.EaseType.easeInOutQuad, "isLocal", true));

		float rot = 0;
		rot = rot + (-20 * _progress);
		iTween.RotateTo(_gear,iTween.Hash("z",rot,"time",tmGear,"easetype",iTween.EaseType.easeInOutQuad,"isLocal",true));
	}
	
	void ArrowMove(Vector3 _targetPos,bool quick)//Arrow Animation
	{
		if (quick)
		{
            iTween.MoveTo(_arrow, iTween.Hash("position", _targetPos, "time", 0, "easetype", iTween.EaseType.easeOutSine, "isLocal", true));
			return;
		}
        iTween.MoveTo(_arrow, iTween.Hash("position", _targetPos, "time", tmMove, "easetype", iTween.EaseType.easeOutSine, "isLocal", true));
	}
	
	/// <summary>
	/// Blocks input and waits tmFinalAnim seconds. It then reports LocationSolved, and only after
	/// that sets _solved and saves.
	/// </summary>
	IEnumerator CallLocationSolved()
    {
        Msg.Call("StopInputAllow");
        yield return new WaitForSeconds(tmFinalAnim);
        _windowControl.CallAction("LocationSolved");
		
		_solved = true;
		SaveToConfig();
    }

    /// <summary>
    /// The board is won when every occupied cell holds the chip whose keyPos is that cell; the
    /// empty cell is skipped wherever it is. The 24 keyPos values cover every cell except (2,2), so
    /// a full match also puts the hole in the centre. The _solved check stops an already solved
    /// restored board from replaying the final sequence.
    /// </summary>
    void CheckSolve()
    {
        bool win = true;
        for (int i = 0; i < 5; i++)
            for (int j = 0; j < 5; j++)
            {
                Vector2 key = new Vector2(i,j);
                int ch = _square[i, j].num;
                if (ch == -1) continue;

                if (_chips[ch].keyPos != key) win = false;
            }
        if (win && !_solved)
        {
            FinalMove();
        }
    }

    /// <summary>
    /// Used by QuickSolve. It blocks input, writes each chip back to its home cell in the same
    /// row-major order as Awake, empties the centre and tweens each chip there over 0.5 s. The
    /// logical state changes at once, so the indicator, solve and save calls see the solved grid
    /// before the tweens end.
    /// </summary>
    IEnumerator SetInPlaces()
    {	
		Msg.Call("StopInputAllow");
		
        int k = 0;
        for (int i = 0; i < 5; i++)
            for (int j = 0; j < 5; j++)
            {
                if ((i == j) && (i == 2))
                {
					// Marks the centre empty with type (-1,-1), unlike the (0,0) that Awake gives
					// it. CheckIndicator skips an empty centre either way.
					_square[i, j].Update(new Vector2(-1, -1), -1);
                    continue;
                }
                _chips[k].GoToLogicPos(i, j, _square[i, j].pos);
                _square[i, j].Update(_chips[k].type, k);

                iTween.MoveTo(_chips[k].go, iTween.Hash("name", "moveChip" + i, "position", _square[i, j].pos, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true, "time", 0.5f));

                k++;
            }
			
		CheckIndicator();
		CheckSolve();
		SaveToConfig();
		
		yield return new WaitForSeconds(0.6f);
    }
	
	/// <summary>
	/// Shows only segment _progress, then slides the arrow horizontally to that segment's x,
	/// keeping the arrow's start y and z. It then moves the gear and scrolls. _progress must be a
	/// valid index into _tops.
	/// </summary>
	void SetProgressBar(int _progress,bool quick)
	{
	    for (int i = 0; i < _tops.Length; i++)
	    {
			bool state;
			if (i == _progress)
			{
				state = true;
			}
			else
			{
				state = false;
			}
			_tops[i].renderer.enabled = state;
	    }
		Vector3 pos = new Vector3(_tops[_progress].transform.localPosition.x,initPosArrow.y,initPosArrow.z);
			
		ArrowMove(pos,quick);
		GearMove(_progress,quick);
	}	
	
	/// <summary>
	/// A row i counts as complete when every place in _square[i, *] has type.x == i, and a column j
	/// when every place in _square[*, j] has type.y == j. The empty centre is skipped, but an empty
	/// cell elsewhere has type (-1,-1), which breaks its row and its column. Rows and columns add
	/// to one total from 0 to 10, which is the progress value.
	/// </summary>
	void CheckIndicator(bool quick = false)
	{
        int _countOfOpened = 0;
	    bool state = true;
		//Ver Ind
		for (int i = 0; i < 5; i++)
        {
            state = true;
			for (int j = 0; j < 5; j++)
			{
				if ((_square[i,j].num == -1)&&(i == 2)&&(j == 2))continue;
				if (_square[i,j].type.x != i) 
				{
					state = false;
					break;
				}
			}
            if (state)
            {
                ++_countOfOpened;
            }
			// Five lines share four indicators, so indices 3 and 4 shift down to slots 2 and 3.
			if (i > 2)
			{
				_iVer[i-1].renderer.enabled = state;
			}
			else
			{
				 _iVer[i].renderer.enabled = state;
			}
        }
		//Hor Ind
		for (int j = 0; j < 5; j++)
        {
            state = true;
			for (int i = 0; i < 5; i++)
			{
				if ((_square[i,j].num == -1)&&(i == 2)&&(j == 2))continue;
				if (_square[i,j].type.y != j) 
				{
					state = false;
					break;
				}
			}
            if (state)
            {
                ++_countOfOpened;
            }
			// Columns use the same index shift as the row indicators.
			if (j > 2)
			{
				_iHor[j-1].renderer.enabled = state;
			}
			else
			{
				 _iHor[j].renderer.enabled = state;
			}
        }
		
		// Only a change in the count moves the bar, arrow and gear. With quick (Awake and config
		// restore) the jump is instant.
		if (_countOfOpened != _lastState)
		{
			SetProgressBar(_countOfOpened,quick);
		}
	}

    /// <summary>
    /// Runs after a chip's tween: refreshes the indicators, saves, then tests for a win.
    /// </summary>
    void StopMove(Chip ch)
    {
		CheckIndicator();
		
		SaveToConfig();
        CheckSolve();
    }

    /// <summary>
    /// The tween takes 0.3 s, so the 0.4 s wait lets it end before StopMove reads the board.
    /// </summary>
    IEnumerator ChipMove(Chip ch, int logx, int logy)
    {
        SoundMgr.PlaySound(null, "Loc_86/MoveChip", false, false);
        iTween.MoveTo(ch.go, iTween.Hash("name", "MoveChip", "isLocal", true, "position", _square[logx, logy].pos, "easetype", iTween.EaseType.easeOutQuad, "time", 0.3f));
        yield return new WaitForSeconds(0.4f);
        StopMove(ch);
    }

    /// <summary>
    /// The chip's old cell is read from posLogic before GoToLogicPos overwrites it. The target
    /// place takes the chip first, and then the old place is marked empty.
    /// </summary>
    void SwitchLogic(int chNum, int logx, int logy)
    {
        Chip ch = _chips[chNum];
        _square[logx, logy].Update(ch.type,chNum);

        int x = Mathf.RoundToInt(ch.posLogic.x);
        int y = Mathf.RoundToInt(ch.posLogic.y);

        _square[x, y].Update(new Vector2(-1, -1), -1);

        ch.GoToLogicPos(logx, logy, _square[logx, logy].pos);

    }

    /// <summary>
    /// Returns true and starts the slide animation only when IsMoving finds an empty neighbour;
    /// otherwise the grid is left unchanged.
    /// </summary>
    bool CheckAndMove(int chNum)
    {
        bool result = false;

        Chip ch = _chips[chNum];

        //Check And Move
        int logx = -1, logy = -1;
        if (IsMoving(ch, ref logx, ref logy))
        {
            SwitchLogic(chNum, logx, logy);
            result = true;
        }

        if (result)
        { 
            StartCoroutine(ChipMove(ch, logx, logy));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scans the 3x3 block around the chip, clamped to the 0..4 grid, and takes the first empty
    /// place that shares the chip's row or column, so diagonal holes are ignored. For example, a
    /// chip at (0,3) scans (0,2),(0,3),(0,4),(1,2),(1,3),(1,4), and only (0,2), (0,4) and (1,3)
    /// qualify. On success x and y receive the hole's coordinates.
    /// </summary>
    bool IsMoving(Chip ch, ref int x, ref int y)
    {
        int tx = Mathf.RoundToInt(ch.posLogic.x);
        int tx0 = Mathf.Max(0, tx - 1);
        int tx1 = Mathf.Min(4, tx + 1);

        int ty = Mathf.RoundToInt(ch.posLogic.y);
        int ty0 = Mathf.Max(0, ty - 1);
        int ty1 = Mathf.Min(4, ty + 1);

        for (int i = tx0; i <= tx1; i++)
            for (int j = ty0; j <= ty1; j++)
            {
                if (_square[i, j].num == -1)
                    if ((i == tx) || (j == ty))
                    {
                        x = i;
                        y = j;
                        return true;
                    }
            }
        return false;
    }


    /// <summary>
    /// One grid cell. pos stays fixed after Awake, while type and num follow whichever chip
    /// occupies the cell.
    /// </summary>
    class Place
    {
        public Vector3 pos;
        public Vector2 type;
        public int num;

        public static Place Create(Vector3 _p, Vector2 _t, int _n)
        {
            Place pl = new Place();
            pl.pos = _p;
            pl.type = _t;
            pl.num = _n;
            return pl;
        }
        public void Update(Vector2 _t, int _n)
        {
            type = _t;
            num = _n;
        }
    }
    /// <summary>
    /// keyPos is the home cell used by the win test, and type is the identity the indicators
    /// compare; both equal the starting cell. posLogic is the current cell, and currPos is that
    /// cell's slot position.
    /// </summary>
    class Chip
    {
        public GameObject go;
        public Vector2 keyPos;
        public Vector3 currPos;
        public Vector2 posLogic;
        public Vector2 type;

        public static Chip Create(int i, int j, GameObject _go)
        {
            Chip ch = new Chip();
            ch.go = _go;
            ch.currPos = _go.transform.localPosition;
            ch.posLogic = new Vector2(i, j);
            ch.keyPos = new Vector2(i, j);
            ch.type = new Vector2(i, j);
            return ch;
        }

        /// <summary>
        /// Snaps the transform without a tween; the config restore uses this.
        /// </summary>
        public void GoToCurrentPos()
        {
            go.transform.localPosition = currPos;
        }

        public void GoToLogicPos(int i, int j, Vector3 _p)
        {
            posLogic = new Vector2(i, j);
            currPos = _p;
        }
    }

	/// <summary>
    /// Action: "ChipMouseDown"
    /// Param Hash: <c>paramHash[0] (int)</c> - Chip number
    /// </summary>
    void ChipMouseDown(object paramHash)
    {
        // The action's chip number is 1-based, while _chips is 0-based.
        int chNum = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable);
        chNum--;

        CheckAndMove(chNum);

        // Saves whether or not the chip moved; a successful move saves again after its tween.
        SaveToConfig();
    }
	
	/// <summary>
    /// Action: "SetFromConfig"
    /// </summary>
    void SetFromConfig(object paramHash)
    {
        // Walks the saved nums in the same row-major order SaveToConfig wrote them and snaps each
        // chip into its cell without animation. It then redraws the indicators instantly and
        // re-runs the win test.
        if (_windowControl.iConfig.Contains("Saved"))
        {
            var m_configSaved = _windowControl.iConfig["Saved"] as Hashtable;
            if (m_configSaved.Contains("chips"))
            {
                int k = 0;
                ArrayList arrlist = m_configSaved["chips"] as ArrayList;
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        int num = (int)arrlist[k];
                        if (num == -1)
                            _square[i, j].Update(new Vector2(-1, -1), -1);
                        else
                        {
                            _chips[num].GoToLogicPos(i, j, _square[i, j].pos);
                            _chips[num].GoToCurrentPos();
                            _square[i, j].Update(_chips[num].type, num);
                        }
                        k++;
                    }
                }
            }
            _solved = (bool)m_configSaved["solved"];
        }
		CheckIndicator(true);
        CheckSolve();
    }

    /// <summary>
    /// Action: "QuickSolve"
    /// </summary>
    void QuickSolve()
    {
        // QuickSolve is a global message, so only the window currently shown reacts to it.
        if (gameObject == WindowMgr.GetCurrentWindowControl().gameObject)
        {
            StartCoroutine("SetInPlaces");
            
        }
    }
}
