/*
 * Runs a 4x4 tile puzzle: sixteen chip controls are dragged between cells or rotated a quarter
 * turn by a tap, and the puzzle is solved when every chip sits on a cell whose recorded side
 * values match the chip's current ones. Awake builds the cells from the starting layout, and that
 * layout is the solution. Mouse messages drive a loop: StartMove, then Update follows the cursor,
 * then StopMove and CheckAndPut snap or release the chip. After each change CheckLogic recolours
 * conflicts, CheckCorrectPos swaps in grey markers, CheckSolve may start the solve coroutines, and
 * SaveToConfig stores positions, angles and cells. SetFromConfig restores them later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine.SceneManagement;

public class Loc48Actions : MonoBehaviour {
	BaseWindowControl _windowControl;
	bool _solved; 
	private int _countControls = 16;
	int _mouseSens = 5;
	private Vector3 _mouseDownPos;
	public Vector2 squareLogicSize = new Vector2(6f, 6f);
	
	BaseMasterInterfaceControl[] _controls;
	BaseMasterInterfaceControl[] _controlsG;
	Stone[] _stones;
	public Vector2 startPos = new Vector2(512f, 384f);
	public Rect areaRect = new Rect(89, 192, 862, 548);
	public Rect sqaureRect = new Rect(310, 262, 414, 414);
	/// <summary>
	/// One row per cell (index r*4+c), holding four side values in the order up, right, down, left,
	/// the same order as neighbors. Awake and PutLogic store the stone's own logic array here, not
	/// a copy, so RotateLogic also changes the row.
	/// </summary>
	int[][] _squareLogic = new int[][] {
	                                   new int[] {0, 0, 0, 0},
                                       new int[] {0, 0, 0, 0},
				                       new int[] {0, 0, 0, 0},
                                       new int[] {0, 0, 0, 0},
	                                   new int[] {0, 0, 0, 0},
                                       new int[] {0, 0, 0, 0},
				                       new int[] {0, 0, 0, 0},
                                       new int[] {0, 0, 0, 0},
	                                   new int[] {0, 0, 0, 0},
                                       new int[] {0, 0, 0, 0},
				                       new int[] {0, 0, 0, 0},
                                       new int[] {0, 0, 0, 0},
	                                   new int[] {0, 0, 0, 0},
                                       new int[] {0, 0, 0, 0},
				                       new int[] {0, 0, 0, 0},
                                       new int[] {0, 0, 0, 0}};
	private int[] _opposite = new int[] {2, 3, 0, 1};
	/// <summary>
	/// num is the index of the stone on the cell or -1, neighbors holds the cell index on each side
	/// or -1 at the border, and correctLogic holds the side values of the solved layout.
	/// </summary>
	class Place {
		public bool isOccupied;
		public int num; 
		public int[] neighbors;
		public Vector3 pos;
		public int[] correctLogic = new int[4];
	}
	private Place[] _places;
	/// <summary>
	/// Index of the stone being dragged; -1 while no drag is active.
	/// </summary>
	private int _stoneMove = -1;
	private Hashtable _saved;
	private Vector2 _moveOffset;
	void OnEnable() {
		Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
		Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
		Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
		Msg.AddListener("QuickSolve", QuickSolve);
	}
	void OnDisable() {
		Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
		Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
		Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
		Msg.RemoveListener("QuickSolve", QuickSolve);
	}

	public void Awake() {
		_windowControl = gameObject.GetComponent<BaseWindowControl>();
		InitStones();
		// Cell centres are 147 units apart, and row 0 is the top row at y 663. For example, cell 5
		// (r1, c1) is at (426, 516, 790), since z rises by 10 per cell from 740.
		int currentZ = 730;
		for (int r = 0; r < 4; r++) {
			for (int c = 0; c < 4; c++) {
				float x = 279 + c * 147;
				float y = 663 - r * 147;
				currentZ += 10;
				_places[r * 4 + c] = new Place();
				_places[r * 4 + c].num = r * 4 + c;
				_places[r * 4 + c].pos = new Vector3(x, y, currentZ);
				_places[r * 4 + c].isOccupied = true;
			}
		}
		for (int i = 0; i < _countControls; i++) {
			_stones[i].numCenter = i;
			// offset is the stone's offset from its cell centre in the starting layout.
			// offsetDirect is a copy that is turned together with the stone.
			_stones[i].offset = _stones[i].currPos - _places[i].pos;
			_stones[i].offsetDirect = _stones[i].currPos - _places[i].pos;
		}
		_stones[0].logic = new int[] {0, 1, 0, 0};
		_stones[1].logic = new int[] {0, 1, -1, -1};
		_stones[2].logic = new int[] {0, 0, 0, -1};
		_stones[3].logic = new int[] {0, 0, -1, 0};
		_stones[4].logic = new int[] {0, -1, 0, 0};
		_stones[5].logic = new int[] {1, -1, 0, 1};
		_stones[6].logic = new int[] {0, 1, -1, 1};
		_stones[7].logic = new int[] {1, 0, 0, -1};
		
		_stones[8].logic = new int[] {0, 1, 0, 0};
		_stones[9].logic = new int[] {0, 0, 1, -1};
		_stones[10].logic = new int[] {1, 1, -1, 0};
		_stones[11].logic = new int[] {0, 0, 0, -1};
		_stones[12].logic = new int[] {0, 0, 0, 0};
		_stones[13].logic = new int[] {-1, 0, 0, 0};
		_stones[14].logic = new int[] {1, -1, 0, 0};
		_stones[15].logic = new int[] {0, 0, 0, 1};
		// Side order is up, right, down, left. Cell 0 has no cell above or to its left, so those
		// entries are -1.
		_places[0].neighbors = new int[] { -1, 1, 4, -1};
		_places[1].neighbors = new int[] {-1, 2, 5, 0};
		_places[2].neighbors = new int[] {-1, 3, 6, 1};
		_places[3].neighbors = new int[] {-1, -1, 7, 2};
		_places[4].neighbors = new int[] {0, 5, 8, -1};
		_places[5].neighbors = new int[] {1, 6, 9, 4};
		_places[6].neighbors = new int[] {2, 7, 10, 5};
		_places[7].neighbors = new int[] {3, -1, 11, 6};
		_places[8].neighbors = new int[] {4, 9, 12, -1};
		_places[9].neighbors = new int[] {5, 10, 13, 8};
		_places[10].neighbors = new int[] {6, 11, 14, 9};
		_places[11].neighbors = new int[] {7, -1, 15, 10};
		_places[12].neighbors = new int[] {8, 13, -1, -1};
		_places[13].neighbors = new int[] {9, 14, -1, 12};
		_places[14].neighbors = new int[] {10, 15, -1, 13};
		_places[15].neighbors = new int[] {11, -1, -1, 14};
		for (int i = 0; i < _countControls; i ++) {
			_squareLogic[i] = _stones[i].logic;
		}
		for (int i = 0; i < _countControls; i ++) {
			for (int h = 0; h < 4; h++) {
				// Copied element by element so later rotations of the stones cannot change the
				// target values.
				_places[i].correctLogic[h] = _stones[i].logic[h];
			}
		}
	}
	private void PrintLogic() {
		for (int i = 0; i < _countControls; i++) {
			Debug.Log("ligic[" + i + "] = (" + _squareLogic[i][0] + "," + _squareLogic[i][1] + "," + _squareLogic[i][2] + "," + _squareLogic[i][3] + ")");
		}
	}
	void InitStones() {
		_stones = new Stone[_countControls];
		_places = new Place[_countControls];
		_controls = new BaseMasterInterfaceControl[_countControls];
		_controlsG = new BaseMasterInterfaceControl[_countControls];
		for (int i = 0; i < _countControls; i++) {
			// Control names are zero-padded, for example "Gray07" and "Chip07". Each grey marker
			// is pushed 160 units deeper in z.
			_controlsG[i] = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("Gray" + string.Format("{0:00}", i));
			Vector3 posG = _controlsG[i].gameObject.transform.localPosition;
			_controlsG[i].gameObject.transform.localPosition = new Vector3(posG.x, posG.y, posG.z + 160);
			_controls[i] = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("Chip" + string.Format("{0:00}", i));
			_stones[i] = Stone.Create(_controls[i].gameObject, i);
		}
	}
	/// <summary>
	/// Compares the two arrays through the concatenated decimal text of their elements. m2 must
	/// have at least m1.Length entries.
	/// </summary>
	private bool CompareMass(int[] m1, int[] m2) {
		string m1str = string.Empty;
		string m2str = string.Empty;
		for (int i = 0; i < m1.Length; i++) {
			m1str = m1str + m1[i].ToString();
			m2str = m2str + m2[i].ToString();
		}
		if (m1str == m2str) {
			return true;
		} else {
			return false;
		}
	}
	// повернуть вектор v на 90 градусов по часовой стрелке
	private Vector3 RotateV3on90(Vector3 v, int count = 1) {
		for (int i = 0; i < count; i++) {
			// For example, (1, 0) becomes (0, -1) and then (-1, 0), so right turns to down and
			// then to left.
			v = new Vector3(v.y, -v.x, v.z);
		}
		return(v);
	}

	/// <summary>
	/// Saved entries have the form "x, y, z, angle, cell". Index 3 reads the angle and index 4
	/// reads the cell; the leading space on these fields is accepted by Convert.ToInt32.
	/// </summary>
	private int GetParamFromStr(string str, int param) {
		string[] valueStr = new string[5];
		valueStr = str.Split(',');
		return System.Convert.ToInt32(valueStr[param]);
	}

	private Vector3 GetV3FromStr(string str) {
		string[] valueStr = str.Split(',');
		return new Vector3(valueStr[0].ParseFloat(), valueStr[1].ParseFloat(), valueStr[2].ParseFloat());
	}

	/// <summary>
	/// numCenter is the cell index or -1 when off the board. initPos is where the stone returns if
	/// dropped off the scene. rotateAngle steps through 0, -90, -180 and -270.
	/// </summary>
	class Stone {
		public int num;
		public int numCenter;
		public bool isFreeze;
		public GameObject go;
		public int[] logic;
		public int rotateAngle;
		public Vector3 initPos;
		public Vector3 currPos;
		public Vector3 offset;
		public Vector3 offsetDirect;
		public static Stone Create(GameObject ingo, int num) {
			Stone res = new Stone();
			res.num = num;
			res.go = ingo;
			res.currPos = ingo.transform.localPosition;
			res.initPos = ingo.transform.localPosition; // хранит положение камня в начале игры или же где камень отпущен
			res.rotateAngle = 0;
			res.numCenter = num;
			return res;
		}

		public void PosGOtoCurrent(){
			go.transform.localPosition = currPos;
		}

		public void RotateTo(int angle) {
			// Time 0 applies the local z rotation at once, so a saved angle of -90 sets z to -450.
			iTween.RotateTo(go, iTween.Hash("z", angle - 360, "easetype", iTween.EaseType.spring, 
			                                "islocal", true, "time", 0f));
			if (angle == 0) {
				isFreeze = true;
			}
			rotateAngle = angle; 
		}
	}


	// повернуть логику камня
	private void RotateLogic(int stNum, int countRotate = 1) {
		// One pass is one clockwise quarter turn: each value moves to the next side. For example,
		// stone 7's {1, 0, 0, -1} becomes {-1, 1, 0, 0}. A countRotate of zero or less leaves the
		// logic unchanged.
		for (int cr = 0; cr < countRotate; cr++) { // сколько раз поворачивать логику камня
			int tempAn = _stones [stNum].logic [3];
			_stones [stNum].logic [3] = _stones [stNum].logic [2];
			_stones [stNum].logic [2] = _stones [stNum].logic [1];
			_stones [stNum].logic [1] = _stones [stNum].logic [0];
			_stones [stNum].logic [0] = tempAn;
		}
	}
	// поворот камня по тапу
	private void RotateStone(int stNum) {
		SoundMgr.PlaySound(null, "Loc_48/Rotate");
		iTween.RotateAdd(_stones[stNum].go, iTween.Hash("z", -90, "easetype", iTween.EaseType.spring, 
		                                                "islocal", true, "time", 0f));
		// обновить логику 
		RotateLogic(stNum);
		// The angle wraps to 0 after four taps: -270 minus 90 gives -360, which is stored as 0.
		int rAn = _stones[stNum].rotateAngle - 90;
		if (rAn == -360) {
			rAn = 0;
		}
		_stones[stNum].rotateAngle = rAn;
		// изменить логику в таблице 
		if (_stones[stNum].numCenter != -1) {
			_squareLogic[_stones[stNum].numCenter] = _stones[stNum].logic;
			CheckLogic(_stones[stNum].numCenter);
			// The stone is re-placed around its cell using the offset turned by this tap.
			// offsetDirect itself is only updated after this, so both calls use the same rotation.
			StonePut(stNum, _places[_stones[stNum].numCenter].pos + RotateV3on90(_stones[stNum].offsetDirect), 0f);
			CheckCorrectPos(stNum); // именение нарисовки корректного камня
		}
		_stones[stNum].offsetDirect = RotateV3on90(_stones[stNum].offsetDirect);
		CheckSolve();
		SaveToConfig();
	}
	/// <summary>
	/// Reuses or creates the "Saved" table in the window config. Entries are written in stone index
	/// order because SetFromConfig reads them back by that index.
	/// </summary>
	void SaveToConfig() {
		_saved = _windowControl.iConfig["Saved"] as Hashtable;
		if (_saved == null) {
			_saved = new Hashtable();
			_windowControl.iConfig.AddEx("Saved", _saved);
		}
		ArrayList ar = new ArrayList(_stones.Length);
		for (int i = 0; i < _stones.Length; i++) {
			Vector3 v = _stones[i].currPos;
			ar.Add(string.Empty + v.x.ToFloatString() + ", " + v.y.ToFloatString() + ", "
			       + v.z.ToFloatString() + ", "
			       + _stones[i].rotateAngle + ", " + _stones[i].numCenter);
		}
		_saved.AddEx("solved", _solved);
		_saved.AddEx("Places", ar);
		_windowControl.SaveConfig();
	}
	// поднимаем камень
	private void StartMove(int stNum) {
		_stoneMove = stNum;
		// Picking up a chip cancels a pending solve sequence, since the board is about to change.
		StopCoroutine("FinalMove");
		StopCoroutine("CallLocationSolved");
		ShiftStoneZ(_stoneMove);
		// Keeps the grab point under the cursor so the stone does not jump to the cursor when the
		// drag starts.
		_moveOffset = _stones[_stoneMove].currPos - transform.InverseTransformPoint(Cur.worldPos);
	}
	// CheckAndPut опускаем камень
	private void StopMove(int stNum) {
		// A release only places the stone if it is the one being dragged, but the config is saved
		// either way.
		if (stNum == _stoneMove) {
			CheckAndPut(_stoneMove);
			_stoneMove = -1;
		}
		SaveToConfig();
	}

	// поставить z координату нажатого камня выше всех остальных 
	void ShiftStoneZ(int stNum) {
		// The picked stone takes the smallest z among all stones, and each stone that had a
		// smaller z moves back by 10. For example, with picked z 800 and others at 760, 790 and
		// 850, the others go to 770, 800 and 850 and the picked stone gets 760.
		float oldZ = _stones[stNum].go.transform.localPosition.z;
		float minZ = oldZ;
		for (int i = 0; i < _stones.Length; i++) {
			if (i != stNum) {
				Stone st = _stones[i];
				float zz = st.go.transform.localPosition.z;
				if (zz < minZ) {
					minZ = zz;
				} 
				if (zz < oldZ) {
					// поменять глубину на z + 10;
					st.currPos = Sprt.ReplaceZ(st.go.transform.localPosition, zz + 10f);
					st.PosGOtoCurrent();
				}
			}
		}
		_stones[stNum].currPos = Sprt.ReplaceZ(_stones[stNum].go.transform.localPosition, minZ);
		_stones[stNum].PosGOtoCurrent();
	}

	void CheckAndMove(int stNum) {
		Stone st = _stones[stNum];
		st.PosGOtoCurrent();
	}
	// расстояние от камня до ячейки
	class Distance {
		public int num;
		public float dist;
	}
	// найти ячейку ближайшую к камню stNum
	private int ShortestPath(int stNum) {
		// Measures 2D distance from the stone to each cell centre, sorts the distances ascending
		// and returns the closest cell.
		Distance[] dist = new Distance[_countControls];
		for (int i = 0; i < _countControls; i++) {
			dist[i] = new Distance();
			dist[i].num = i;
			dist[i].dist = Vector2.Distance(_stones[stNum].currPos, _places[i].pos);
		}
		System.Array.Sort(dist, delegate(Distance a, Distance b) {
			return a.dist.CompareTo(b.dist);
		});
		return dist[0].num;
	}
	// каждый раз при перетягивании камнем на место обновляем логическую мат-цу
	private void PutLogic(int stNum) {
		// Needs numCenter to be a valid cell already, so callers assign it first.
		_squareLogic[_stones[stNum].numCenter] = _stones[stNum].logic;
		_places[_stones[stNum].numCenter].num = stNum;
	}
	private void DelLogic(int placeNum, int stNum) {
		for (int i = 0; i < _countControls; i++) {
			int j = 0;
			for (; i < 4; i++) {
				if (_places[i].neighbors[j] == placeNum) {
					_squareLogic[i][j] = -1;
				}
			}
		}
		// Reads numCenter before callers reassign it, which is why CheckAndPut calls this before
		// setting the new cell.
		_places[_stones[stNum].numCenter].num = -1; // камень ушел с клетки -stNum
	}

	// сравниваем _stones[stNum].logic с correctLogic его ячейки
	private bool CheckCorrectPos(int stNum) {
		// Matching only switches the cell's grey marker on and disables the chip. A later mismatch
		// does not undo this here.
		if (_stones[stNum].numCenter == -1) { 
			return false;
		}
		if (CompareMass(_places[_stones[stNum].numCenter].correctLogic, _stones[stNum].logic) == true) {
			_controlsG[_stones[stNum].numCenter].ChangeEnabled(isEnable: true, freeze: true, savePrevActive: false);
			_controls[stNum].ChangeEnabled(isEnable: false, freeze: false, savePrevActive: false, changeColor: true);
			return true;
		}
		return false;
	}
	// при перетягивании проверяем расположение камней--
	private bool CheckLogic(int placeNum) {
		bool res = true;
		// Checks every occupied cell, colouring its stone white when all four sides are consistent
		// and yellow otherwise.
		for (int i = 0; i < _countControls; i++) {
			Place p = _places[i];
			res = true;
			if (p.num != -1) { // камень есть на этом месте
				for (int j = 0; j < 4; j++) {
					int ne = p.neighbors[j];
					if (ne == -1) {    // сравниваем с пустым местом
						// At the border, any positive side value is a conflict.
						if (_squareLogic[i][j] > 0) {
							res = false;
						}
					} else {
						// Empty neighbour cells impose no rule.
						if (_places[ne].num == -1) {
							continue;
						}
						// _opposite maps a side to the opposite side (0<->2, 1<->3), so this reads the
						// neighbour's edge that touches side j of this place.
						int lfComp = _squareLogic[ne][_opposite[j]];
						// A side and its facing side must not sum above zero: 1 against -1 is
						// allowed, but 1 against 0 or against 1 is a conflict.
						if (lfComp + _squareLogic[i][j] > 0) {
							res = false;
						}
					}
				}
				if (res == true) {
					Sprt.SetColor(_stones[p.num].go, Color.white);
				} else {
					Sprt.SetColor(_stones[p.num].go, Color.yellow);
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Returns true when the drop point lies in the grid area. Inside it, the stone snaps to a free
	/// nearest cell or back to its own place. Outside it, the stone leaves the board.
	/// </summary>
	private bool CheckAndPut(int stNum) {
		if (InSquare(stNum)) {
			int nearest = ShortestPath(stNum);
			Vector3 newpos; 
			if (_places[nearest].isOccupied == false) {
				// old place
				if (_stones[stNum].numCenter != -1) { // не вышел за пределы сцены
					_places[_stones[stNum].numCenter].isOccupied = false;
					DelLogic(_stones[stNum].numCenter, stNum); 
				}
				_stones[stNum].numCenter = nearest;
				_places[nearest].num = stNum;
				_places[nearest].isOccupied = true;
				PutLogic(stNum);
				// new place
				newpos = _places[nearest].pos + _stones[stNum].offsetDirect; 
				CheckLogic(nearest);
				CheckSolve();
			} else {
				// The nearest cell is taken, and that includes the stone's own cell, so the stone
				// returns to its cell or, if it is off the board, to initPos.
				if (_stones[stNum].numCenter == -1) {
					newpos = _stones[stNum].initPos;
				}  else {
					newpos = _places[_stones[stNum].numCenter].pos + _stones[stNum].offsetDirect;
				}
			}
			StonePut(stNum, newpos, 0.2f);
			return true;
		} else {
			// камень вне сетки
			if (_stones[stNum].numCenter != -1) {
				_places[_stones[stNum].numCenter].isOccupied = false;
				Sprt.SetColor(_stones[stNum].go, Color.white);
				DelLogic(_stones[stNum].numCenter, stNum);
				CheckLogic(_stones[stNum].numCenter);
			}
			// Only a drop beyond the scene bounds sends the stone back to initPos. Any other drop
			// outside the grid leaves it where it is, and that spot becomes its new initPos.
			if (OutScene(stNum)) {
				StonePut(stNum, _stones[stNum].initPos, 0.2f);
			}
			_stones[stNum].numCenter = -1;
			_stones[stNum].initPos = _stones[stNum].currPos;
			return false;
		}
	}
	
	
	
	// проверяем что камень попал в область установочных ячеек 
	private bool InSquare(int stNum) {
		Stone s = _stones[stNum];
		// The accepted area (x 200 to 800, y 150 to 750) is wider than the outer cell centres,
		// which span x 279 to 720 and y 222 to 663.
		if ((s.currPos.x > 200 && s.currPos.x < 800) && (s.currPos.y > 150 && s.currPos.y < 750)) {
			return true;
		}
		return false;
	}
	
	private bool OutScene(int stNum) {
		Stone s = _stones[stNum];
		if ((s.currPos.x > 1024 || s.currPos.x < 0) || (s.currPos.y > 768 || s.currPos.y < 100)) {
			return true;
		}
		return false;
	}
	
	
	// ставим камень в координаты pos, сохраняя его глубину
	private void StonePut(int stNum, Vector3 pos, float tmMoveStone) {
		Stone s = _stones[stNum];
		// Only x and y are taken from pos, so the stacking order set by ShiftStoneZ is kept.
		s.currPos = new Vector3(pos.x, pos.y, s.currPos.z);
		StoneGo(stNum, tmMoveStone);
	}
	private void StoneGo (int stNum, float tmMoveStone = 0.5f) {
		Stone s = _stones[stNum];
		// The tween is named per stone, for example "PutStone3".
		iTween.MoveTo(s.go, iTween.Hash("name", "PutStone" + s.num, "isLocal", true,
		                                             "position", s.currPos, "easetype", iTween.EaseType.linear, "time", tmMoveStone));
		CheckCorrectPos(stNum);
	}
	
	/// <summary>
	/// Compares each stone against the cell it sits on, so stones with equal side values are
	/// interchangeable. For example, stones 2 and 11 both hold {0, 0, 0, -1}.
	/// </summary>
	private void CheckSolve () {
		bool allCorrect = true;
		for (int i = 0; i < _countControls; i++) {
			if (_stones[i].numCenter == -1) {
				allCorrect = false;
			} else if (CompareMass(_places[_stones[i].numCenter].correctLogic, _stones[i].logic) == false) {
				allCorrect = false;
			}
		}
		if (allCorrect == true) {
			StartCoroutine("FinalMove");
		}
	}
	IEnumerator CallLocationSolved() {
		yield return new WaitForSeconds(0.1f);
		_windowControl.CallAction("LocationSolved");
		_solved = true;
		SaveToConfig();
		Msg.Call("StartInputAllow");
	}
	IEnumerator FinalMove() {
		
		// Together with the 0.1 s in CallLocationSolved, the solved action fires 0.6 s after the
		// final move. A new drag within that time cancels it.
		yield return new WaitForSeconds(0.5f);
		StartCoroutine("CallLocationSolved");
	}
	IEnumerator SetInPlaces() {
		Msg.Call("StopInputAllow");
		for (int i = 0; i < _stones.Length; i++) {
			iTween.MoveTo(_stones[i].go, iTween.Hash(
				"position", _places[i].pos + _stones[i].offset,
				"time", 0.5f,
				"easetype", iTween.EaseType.spring,
				"isLocal", true
			));
			iTween.RotateTo(_stones[i].go, iTween.Hash("z", 0, "easetype", iTween.EaseType.spring, 
			                                                "islocal", true, "time", 0.5f));
			_stones[i].currPos = _places[i].pos + _stones[i].offset;
			_stones[i].offsetDirect = _stones[i].offset;
			_stones[i].numCenter = i;
			// Adds quarter turns until the stone is back to its starting orientation. For example,
			// rotateAngle -90 gives 270/90 = 3 further turns, four in all; an angle of 0 gives
			// four turns, which also leaves the logic unchanged.
			RotateLogic(i, (360 + _stones[i].rotateAngle) / 90);
			_stones[i].rotateAngle = 0;
			PutLogic(i);
		}
		SaveToConfig();	
		// Waits slightly longer than the 0.5 s tweens before recolouring and checking the
		// solution.
		yield return new WaitForSeconds(0.6f);
		CheckLogic(0);
		SoundMgr.PlaySound(null, "Loc_48/Put");
		for (int i = 0; i < _countControls; i++) {
			CheckCorrectPos(i);
		}
		CheckSolve();
		Msg.Call("StartInputAllow");
	}
	
	public void Update() {
		if (_stoneMove != -1) {
			// The cursor is converted into this object's local space so it matches currPos, and
			// the stone keeps its z.
			Vector2 mousePos = Cur.worldPos;
			mousePos = (Vector2)transform.InverseTransformPoint(mousePos);
			_stones[_stoneMove].currPos = Sprt.ReplaceZ(mousePos + _moveOffset, _stones[_stoneMove].currPos.z);
			CheckAndMove(_stoneMove);
		}

	}


	private void SetFromConfig(object paramHash) {
		int angleDiff = 0;
		for (int i = 0; i < _countControls; i++) {
			// All cells start empty with -1 sides, and saved stones then reclaim their cells.
			_places[i].num = -1;
			_squareLogic[i] = new int[]{-1, -1, -1, -1};
			_places[i].isOccupied = false;
		}
		if (_windowControl.iConfig.Contains("Saved")) {
			_saved = _windowControl.iConfig["Saved"] as Hashtable;
			if (_saved != null) {
				ArrayList ar = _saved["Places"] as ArrayList;
				for (int i = 0; i < ar.Count; i++) {
					// angleDiff is the saved angle minus the current one. For example, a current
					// angle of 0 and a saved angle of -180 give -180, so the logic and
					// offsetDirect turn 2 quarter turns.
					angleDiff = GetParamFromStr(ar[i] as string, 3) - _stones[i].rotateAngle;
					_stones[i].currPos = GetV3FromStr(ar[i] as string);
					_stones[i].initPos = GetV3FromStr(ar[i] as string);
					_stones[i].RotateTo(GetParamFromStr(ar[i] as string, 3));
					_stones[i].numCenter = GetParamFromStr(ar[i] as string, 4);
					RotateLogic(i, -angleDiff / 90);
					if (_stones[i].numCenter != -1) {
						_places[_stones[i].numCenter].num = i;
						_places[_stones[i].numCenter].isOccupied = true;
						PutLogic(i);
					}
					_stones[i].offsetDirect = RotateV3on90(_stones[i].offsetDirect, -angleDiff / 90);
					_stones[i].PosGOtoCurrent();
				}
				_solved = (bool)_saved["solved"];
			}
		}
		// A restored board that already matches starts the solve sequence again.
		CheckLogic(0);
		CheckSolve();
	}
	
	
	
	
	private void ChipMouseDown(object paramHash) {
		_mouseDownPos = Cur.worldPos;
		Hashtable currHash = paramHash as Hashtable;
		if (currHash == null) {
			return;
		}
		BaseControl winControl = (BaseControl)currHash["Sender"];
		if (winControl == null) {
			return;
		}
		// The chip index is parsed from the sender's name, so "Chip07" gives 7.
		string numString = winControl.iName.Replace("Chip", string.Empty);
		int chipNum = System.Convert.ToInt32(numString);
		StartMove(chipNum);
	}
	
	private void ChipMouseUp(object paramHash) {
		Hashtable currHash = paramHash as Hashtable;
		if (currHash == null) {
			return;
		}
		BaseControl winControl = (BaseControl)currHash["Sender"];
		if (winControl == null) {
			return;
		}
		string numString = winControl.iName.Replace("Chip", string.Empty);
		int chipNum = System.Convert.ToInt32(numString);
		StopMove(chipNum);
		// A cursor movement under 5 units between press and release counts as a tap. StopMove has
		// already snapped the stone back into its cell before it is rotated.
		if (Vector2.Distance(_mouseDownPos, Cur.worldPos) < _mouseSens) {
			RotateStone(chipNum);
		} else {
			SoundMgr.PlaySound(null, "Loc_48/Put");
		}
	}

	void QuickSolve() {
		// Runs only when this window is the current one.
		if (gameObject == WindowMgr.GetCurrentWindowControl().gameObject) {
			StartCoroutine("SetInPlaces");
		}
	}
}
