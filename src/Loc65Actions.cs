/*
 * Runs a 5x5 box puzzle driven by 16 handles, each of which turns the 2x2 block of places under it
 * one quarter clockwise. Two maps are kept in step: _places[p].chip names the box at place p, and
 * _placeBox[b] names the place of box b. Saving and loading read those maps. A handle click comes
 * in through ChipMouseUp and starts RotateCtrl, which animates the turn, updates both maps, saves,
 * and checks the solve once the animation ends. DoSetFromConfig puts saved positions back without
 * animation, and DoFinalMove plays the closing sequence.
 */
using System.Collections;
using UnityEngine;
using ObteRia;

public class Loc65Actions : MGActions {
	[SerializeField]
	private ArrayList boxes = new ArrayList();
	[SerializeField]
	private ArrayList ctrls = new ArrayList();
	
	/// <summary>
	/// Indexed by place. pos is recorded once in DoAwake from box i's start position, so place i is
	/// box i's home, and the puzzle is solved when each place holds its own box.
	/// </summary>
	[SerializeField]
	private Place[] _places = new Place[25];
	private GameObject[] _box = new GameObject[25];
	[SerializeField]
	private int[] _placeBox = new int[25];
	
	private GameObject[] _control = new GameObject[16];
	[SerializeField]
	private int[,] _links = new int[16,4];
	[SerializeField]
	private int[] _ctrlPos = new int[16];
	
	[System.Serializable]
	private class Place {
		public int chip;
		public Vector2 pos;
		public Place (int num, Vector2 position) {
			chip = num;
			pos = position;
		}
	}
	
	protected override void DoOnEnable() {
		Msg.AddListener(gameObject, "ChipMouseUp", ChipMouseUp);
	}
	
	protected override void DoOnDisable() {
		Msg.RemoveListener(gameObject, "ChipMouseUp", ChipMouseUp);
	}
	
	protected override void DoAwake() {
		timeBeforeLocationSolved = 1.1f;
		for (int i = 0; i < 25; i++) {
			_box[i] = BaseControl.FindChildGO(gameObject, "box/box" +  (i + 1), true);
			_places[i] = new Place(i, _box[i].transform.localPosition);
			_placeBox[i] = i;
		}
		for (int i = 0; i < 16; i++) {
			_control[i] = BaseControl.FindChildGO(gameObject, "Handles/han" +  (i + 1), true);
		}
		SetLinks();
		SetCtrls();
	}
	
	/// <summary>
	/// Moves box num onto place to without animation and records it in both maps.
	/// </summary>
	private void SetPosBox(int num, int to) {
		if (_placeBox[num] != to) {
			Vector3 pos = Sprt.ReplaceZ(_places[to].pos, _box[num].transform.localPosition);	
			_box[num].transform.localPosition = pos;
			_placeBox[num] = to;
			_places[to].chip = num;
		}
	}
	
	private void SetPosCtrl(int num, int to) {
		if (_ctrlPos[num] != to) {
			// Counts quarter turns forward only and wraps past 3. From 3 to 1 this gives 4 - 3 + 1
			// = 2 steps, so -180 degrees.
			float angle = _ctrlPos[num] < to ? to - _ctrlPos[num] : 4 - _ctrlPos[num] + to;
			angle *= -90;
			_control[num].transform.Rotate(Vector3.forward, angle);
			_ctrlPos[num] = to;
		}
	}
	
	private void SetLinks() {
		_links[0,0] = 0;
		_links[0,1] = 1;
		_links[0,2] = 6;
		_links[0,3] = 5;
		
		_links[1,0] = 1;
		_links[1,1] = 2;
		_links[1,2] = 7;
		_links[1,3] = 6;
		
		_links[2,0] = 2;
		_links[2,1] = 3;
		_links[2,2] = 8;
		_links[2,3] = 7;
		
		_links[3,0] = 3;
		_links[3,1] = 4;
		_links[3,2] = 9;
		_links[3,3] = 8;
		
		_links[4,0] = 5;
		_links[4,1] = 6;
		_links[4,2] = 11;
		_links[4,3] = 10;
		
		_links[5,0] = 6;
		_links[5,1] = 7;
		_links[5,2] = 12;
		_links[5,3] = 11;
		
		_links[6,0] = 7;
		_links[6,1] = 8;
		_links[6,2] = 13;
		_links[6,3] = 12;
		
		_links[7,0] = 8;
		_links[7,1] = 9;
		_links[7,2] = 14;
		_links[7,3] = 13;
		
		_links[8,0] = 10;
		_links[8,1] = 11;
		_links[8,2] = 16;
		_links[8,3] = 15;
		
		_links[9,0] = 11;
		_links[9,1] = 12;
		_links[9,2] = 17;
		_links[9,3] = 16;
		
		_links[10,0] = 12;
		_links[10,1] = 13;
		_links[10,2] = 18;
		_links[10,3] = 17;
		
		_links[11,0] = 13;
		_links[11,1] = 14;
		_links[11,2] = 19;
		_links[11,3] = 18;
		
		_links[12,0] = 15;
		_links[12,1] = 16;
		_links[12,2] = 21;
		_links[12,3] = 20;
		
		_links[13,0] = 16;
		_links[13,1] = 17;
		_links[13,2] = 22;
		_links[13,3] = 21;
		
		_links[14,0] = 17;
		_links[14,1] = 18;
		_links[14,2] = 23;
		_links[14,3] = 22;
		
		_links[15,0] = 18;
		_links[15,1] = 19;
		_links[15,2] = 24;
		_links[15,3] = 23;
	}
	
	/// <summary>
	/// Starting orientations that SetPosCtrl counts from when a saved orientation is put back.
	/// </summary>
	private void SetCtrls() {
		_ctrlPos[0] = 2;
		_ctrlPos[1] = 2;
		_ctrlPos[2] = 0;
		_ctrlPos[3] = 3;
		
		_ctrlPos[4] = 2;
		_ctrlPos[5] = 0;
		_ctrlPos[6] = 3;
		_ctrlPos[7] = 2;
		
		_ctrlPos[8] = 1;
		_ctrlPos[9] = 1;
		_ctrlPos[10] = 0;
		_ctrlPos[11] = 3;
		
		_ctrlPos[12] = 2;
		_ctrlPos[13] = 0;
		_ctrlPos[14] = 2;
		_ctrlPos[15] = 0;
	}
	
	private IEnumerator RotateCtrl(int num) {
		// An iTween still on the handle means a turn is running, so the click is ignored.
		if (_control[num].GetComponent<iTween>() == null) {
			Msg.Call("StopInputAllow");
			SoundMgr.PlaySound(null, "Loc_65/MovingBlock", false, false);
			float tm = 1f;			
			iTween.RotateAdd(_control[num], new Vector3(0f, 0f, -90f), tm);
			
			// Each box moves to the next place in turning order, and the last goes back to the
			// first. The chip lookups here still read the state from before this turn.
			for (int i = 0; i < 4; i++) {
				int numFrom = _links[num,i];
				int numTo = i < 3 ? _links[num, i + 1] : _links[num, 0];
				int current = _places[numFrom].chip;
				Vector3 pos = Sprt.ReplaceZ(_places[numTo].pos, _box[current].transform.position);
				iTween.MoveTo(_box[current], pos, tm);
			}
			
			_ctrlPos[num]++;
			if (_ctrlPos[num] > 3) {
				_ctrlPos[num] = 0;
			}

			// Shifts chips one step along the cycle. The box at the last corner is held in temp
			// because the loop overwrites that place first; it then lands on corner 0.
			int temp = _places[_links[num,3]].chip;
			for (int i = 3; i > 0; i--) {
				int t = _links[num, i];
				_places[t].chip = _places[_links[num, i - 1]].chip;
				_placeBox[_places[t].chip] = t;
			}
			int n = _links[num, 0];
			_places[n].chip = temp;
			_placeBox[_places[n].chip] = n;
			SaveToConfig();
			
			// Input stays blocked until the move animation has had its full time, and only then is
			// the solve checked.
			yield return new WaitForSeconds(tm);
			CheckSolve();
			Msg.Call("StartInputAllow");
		}
	}
	
	private IEnumerator SetInPlaces() {
		SoundMgr.PlaySound(null, "Loc_65/MovingBlock", false, false);
		Vector3 pos;
		// Box b's home is place b, so each misplaced box slides back to its start position.
		for (int i = 0; i < 25; i++) {
			int b = _places[i].chip;
			if (b != i) {				
				pos = Sprt.ReplaceZ(_places[b].pos, _box[b].transform.position);				
				iTween.MoveTo(_box[b], pos, 0.5f);
			}
		}
		for (int i = 0; i < 25; i++) {
			_places[i].chip = i;
			_placeBox[_places[i].chip] = i;
		}
		
		yield return new WaitForSeconds(0.6f);
		
		for (int i = 0; i < 16; i++) {
			// Turns each handle forward to orientation 0. A handle already at 0 makes a full -360
			// degree turn.
			float angle = (4 - _ctrlPos[i]) * -90;
			iTween.RotateAdd(_control[i], new Vector3(0f, 0f, angle), 1f);
			_ctrlPos[i] = 0;
		}
		
		ctrls.Clear();
		for (int i = 0; i < 16; i++) {
			ctrls.Add(_ctrlPos[i]);
		}
		
		yield return new WaitForSeconds(1f);
		SoundMgr.PlaySound(null, "Loc_65/Open", false, false);
		// Box 12 is snapped onto place 12 and then eased toward place 17's coordinates, with both
		// targets built by Sprt.ReplaceZ against box 24's position.
		pos = Sprt.ReplaceZ(_places[12].pos, _box[24].transform.position);		
		_box[12].transform.position = pos;
		pos = Sprt.ReplaceZ(_places[17].pos, _box[24].transform.position);
		iTween.MoveTo(_box[12], iTween.Hash("position", pos, "time", 1f, "easetype", iTween.EaseType.easeInQuad));
	}
	
	/// <summary>
	/// Boxes holds one place per box and Ctrls one orientation per handle, read by index, so they
	/// need 25 and 16 entries.
	/// </summary>
	protected override void DoSetFromConfig(Hashtable miniGameSaved) {
		if (miniGameSaved.Contains("Boxes")) {
			boxes = miniGameSaved["Boxes"] as ArrayList;
			for (int i = 0; i < 25; i++) {
				SetPosBox(i, (int)boxes[i]);
			}
		}		
		if (miniGameSaved.Contains("Ctrls")) {
			ctrls = miniGameSaved["Ctrls"] as ArrayList;
			for (int i = 0; i < 16; i++) {
				SetPosCtrl(i, (int)ctrls[i]);
			}
		}		
	}
	
	protected override void DoSaveToConfig(Hashtable miniGameSaved) {
		boxes.Clear();
		for (int i = 0; i < 25; i++) {			
			boxes.Add(_placeBox[i]);
		}
		miniGameSaved.AddEx("Boxes", boxes);
		
		ctrls.Clear();
		for (int i = 0; i < 16; i++) {
			ctrls.Add(_ctrlPos[i]);
		}
		miniGameSaved.AddEx("Ctrls", ctrls);
	}
	
	/// <summary>
	/// Only box positions are checked; handle orientations play no part in the solve.
	/// </summary>
	protected override bool DoCheckSolve() {
		for (int i = 0; i < 25; i++) {
			if (_places[i].chip != i) {
				return false;
			}
		}
		return true;
	}
	
	protected override void DoFinalMove() {
		StartCoroutine("SetInPlaces");
	}
	
	private void ChipMouseUp(object paramHash) {
		// The parsed number is the handle index, which selects a row of _links.
		int num = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable);
		StartCoroutine("RotateCtrl", num);
	}	
}
