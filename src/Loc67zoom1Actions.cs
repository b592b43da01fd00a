/*
 * Lets the player drag four plummet stones up and down and snap each one to one of three rope
 * heights. The location is solved when the height indices match idx. ChipMouseDown starts a drag
 * by recording the stone's offset from the cursor. Update then makes that stone follow the
 * cursor's vertical position, and ChipMouseUp snaps it to the nearest height, saves, and checks
 * the solve. _stoneMove is the shared drag state, and SetFromConfig restores saved heights from
 * the window config.
 */
using System.Collections;
using UnityEngine;
using ObteRia;

public class Loc67zoom1Actions : MonoBehaviour {
	
	private BaseWindowControl _windowControl;
	private BaseMasterInterfaceControl[] _controls;
	private BaseMasterInterfaceControl[] _marks;
	private Stone[] _stones;
	private int _countControls = 4;
	private float[] _offsY = { 376f, 406f, 436f }; // array of pos Y of rope
	private int[] idx = { 2, 1, 0, 1 }; // config
	private int _stoneMove = -1; //number of moving stone, -1 - is no moving
	private Vector2 _moveOffset; // Vector2 offset of stone from Cursor
	private Hashtable _saved; // Hashtable to save
	
	private class Stone {
		public int num; // number Stone
		public GameObject go; // object ChipControl
		public GameObject mark; // object Stone
		public Vector3 currPos; // temp position stone
		/// <summary>
		/// Index into _offsY. It starts at 1 until the stone is released or restored from config.
		/// </summary>
		public int idxPos; // index pos stone
		
		public static Stone Create(GameObject ingo, GameObject inmark, int num) {
			return new Stone {					
				num = num,
				go = ingo,
				mark = inmark,
				currPos =  inmark.transform.localPosition,
				idxPos = 1
			};
		}
		
		public void PosGOtoCurrent() {
			mark.transform.localPosition = currPos;
		}
	}
	
	#region Unit Methods
	private void OnEnable() {
		Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
		Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
		Msg.AddListener(gameObject, "SetFromConfig", SetFromConfig);
	}
	
	private void OnDisable() {		
		Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
		Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
		Msg.RemoveListener(gameObject, "SetFromConfig", SetFromConfig);
	}
	
	public void Awake() {
		_windowControl = gameObject.GetComponent<BaseWindowControl>();
		
		InitStones();
	}
	
	public void Update() {
		if (_stoneMove != -1) {
			Vector2 temp = Cur.worldPos;
			temp = gameObject.transform.InverseTransformPoint(temp);
			// Only y follows the cursor, shifted by the grab offset so the stone does not jump to
			// the pointer; x and z are kept.
			_stones[_stoneMove].currPos = new Vector3(_stones[_stoneMove].currPos.x, (temp + _moveOffset).y, _stones[_stoneMove].currPos.z);
			CheckAndMove(_stoneMove);
		}
	}
	#endregion
	
	#region Add Methods
	private void InitStones() {
		_stones = new Stone[_countControls];
		_controls = new BaseMasterInterfaceControl[_countControls];
		_marks = new BaseMasterInterfaceControl[_countControls];
		for (int i = 0; i < _countControls; i++) {
			_controls[i] = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("Plummet" + (i + 1).ToString() + "Ctrl");
			_marks[i] = (BaseMasterInterfaceControl)_windowControl.GetInterfaceControl("Plummet" + (i + 1).ToString());
			_stones[i] = Stone.Create(_controls[i].gameObject, _marks[i].gameObject, i);
		}
	}	
	
	private void CheckAndMove(int stNum) {
		// Keeps the dragged stone between the lowest and highest rope positions, 376 to 436.
		float temp = Mathf.Clamp(_stones[stNum].currPos.y, _offsY[0], _offsY[2]);
		_stones[stNum].currPos = new Vector3(_stones[stNum].currPos.x, temp, _stones[stNum].currPos.z);
		_stones[stNum].PosGOtoCurrent();
	}	
	
	private void SaveToConfig() {
		// The Saved table is created on the first save and reused after that.
		_saved = _windowControl.iConfig["Saved"] as Hashtable;
		if (_saved == null) {
			_saved = new Hashtable();
			_windowControl.iConfig.AddEx("Saved", _saved);
		}
		ArrayList temp = new ArrayList(_stones.Length);
		for (int i = 0; i < _stones.Length; i++) {
			temp.Add(_stones[i].idxPos);
		}
		_saved.AddEx("Places", temp);
		_windowControl.SaveConfig();
		
		// The solve is checked after every save, so each release made while all stones match idx
		// calls LocationSolved again.
		if (CheckSolve()) {
			_windowControl.CallAction("LocationSolved");
		}
	}
	
	private bool CheckSolve() {
		for (int i = 0; i < _countControls; i++) {
			if (_stones[i].idxPos != idx[i]) {
				return false;
			}
		}
		return true;
	}
	#endregion
	
	#region ChipMouse Methods
	private void ChipMouseDown(object paramHash) {
		Hashtable sHash = paramHash as Hashtable;
		if (sHash == null) {
			return;
		}
		BaseControl tempControl = (BaseControl)sHash["Sender"];
		if (tempControl == null) {
			return;
		}
		int stNum = StrToCtrlNum(tempControl.iName);
		StartMove(stNum);
	}
	
	private int StrToCtrlNum(string strNum) {
		// Strips the name down to its digits: Plummet3Ctrl gives 3, which becomes stone index 2.
		string temp = strNum.Replace("Plummet", string.Empty);
		temp = temp.Replace("Ctrl", string.Empty);
		return System.Convert.ToInt32(temp) - 1;
	}
	
	private void StartMove(int stNum) {
		_stoneMove = stNum;
		// The grab offset is taken in this object's local space, so Update keeps the stone where
		// the cursor picked it up.
		_moveOffset = _stones[_stoneMove].currPos - gameObject.transform.InverseTransformPoint(Cur.worldPos);
	}
	
	private void ChipMouseUp(object paramHash) {
		Hashtable sHash = paramHash as Hashtable;
		if (sHash == null) {
			return;
		}
		BaseControl tempControl = (BaseControl)sHash["Sender"];
		if (tempControl == null) {
			return;
		}
		int stNum = StrToCtrlNum(tempControl.iName);
		StopMove(stNum);
	}
	
	private void StopMove(int stNum) {
		// A release from a stone other than the one being dragged neither snaps it nor ends the
		// drag, but the state is still saved.
		if (stNum == _stoneMove) {
			CheckAndPut(_stoneMove);
			_stoneMove = -1;
		}
		SaveToConfig();
	}
	
	private void CheckAndPut(int stNum) {
		// The largest height is used as a starting distance, which is larger than the 60 units a
		// clamped stone can be from any height. For example, y 395 is 19, 11 and 41 away from the
		// three heights, giving index 1 (406). On a tie, the strict < keeps the lower index.
		float dist = _offsY[_offsY.Length - 1];
		int idxY = 0;
		for (int i = 0; i < _offsY.Length; i++) {
			float temp = System.Math.Abs(_stones[stNum].currPos.y - _offsY[i]);
			if (temp < dist) {
				dist = temp;
				idxY = i;
			}
		}
		_stones[stNum].idxPos = idxY;
		_stones[stNum].currPos = new Vector3(_stones[stNum].currPos.x, _offsY[idxY], _stones[stNum].currPos.z);
		_stones[stNum].PosGOtoCurrent();
	}
	#endregion
	
	#region SetFromConfig Methods	
	private void SetFromConfig(object paramHash) {		
		if (_windowControl.iConfig.Contains("Saved")) {
			Hashtable temp = _windowControl.iConfig["Saved"] as Hashtable;
			if (temp.Contains("Places")) {
				ArrayList places = temp["Places"] as ArrayList;
				// Loops over the saved count, so a shorter list leaves the remaining stones as
				// they are. Each saved index sets both the stored index and the matching height.
				for (int i = 0; i < places.Count; i++) {
					_stones[i].idxPos = (int)places[i];
					_stones[i].currPos = new Vector3(_stones[i].currPos.x, _offsY[(int)places[i]], _stones[i].currPos.z);
					_stones[i].PosGOtoCurrent();
				}
			}
		}
	}
	#endregion
}
