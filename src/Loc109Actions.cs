/*
 * Runs a sliding-gear puzzle in which six chips sit on eight places linked by neighbour lists, and
 * the player drags a chip onto an empty neighbouring place. Yellow chips must end on places 1–3
 * and red chips on places 4–6. Update picks a chip by raycast on mouse down and moves it with the
 * cursor. On release, StopMove asks CheckAndPut to snap the chip into a place or send it back.
 * Each accepted move turns a big gear down one notch through curStep, and a move made once the
 * counter is at zero triggers the solve check, which either runs the final animation or resets the
 * board. Place colours, chip places, curStep and _solved are the shared state, saved to and
 * restored from the window's "Saved" config.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class Loc109Actions : MonoBehaviour
{
	/// <summary>
	/// none marks an empty place, and is also the key colour of the two end places 0 and 7.
	/// </summary>
	private enum color
	{
		none,
		yellow,
		red
	}

	/// <summary>
	/// col is the colour of the chip now on the place and colKey the colour it must hold for the
	/// solve; intneighbors lists the place indices a chip here may move to.
	/// </summary>
	private class Place
	{
		public Vector3 pos;
		public color colKey;
		public color col;
		public int[] intneighbors;

		/// <summary>
		/// Only the key colour is set here; col starts as none and is filled later by
		/// SetFromConfig, ResetState or SetInPlaces.
		/// </summary>
		static public Place Create(GameObject _go, color _col, int[] _intneighbors)
		{
			Place plc = new Place();

			plc.pos = _go.transform.localPosition;
			plc.colKey = _col;
			plc.intneighbors = _intneighbors;

			return plc;
		}
	}

	/// <summary>
	/// num is the chip's current place index, numInit its starting place used by ResetState, and
	/// numKey its target place used by SetInPlaces; initPos is where a rejected drop sends it back.
	/// </summary>
	private class Chip
	{
		public GameObject go;
		public int num;
		public color color;
		public int numKey;
		public int numInit;
		public Vector3 initPos;
		public Vector3 currPos;

		static public Chip Create(GameObject _go, color _color, int _numPlace, int _numKey)
		{
			Chip chip = new Chip();

			chip.go = _go;
			chip.currPos = _go.transform.localPosition;
			chip.initPos = _go.transform.localPosition;
			chip.num = _numPlace;
			chip.numKey = _numKey;
			chip.numInit = _numPlace;
			chip.color = _color;

			return chip;
		}

		public void PosGOtoCurrent()
		{
			go.transform.localPosition = currPos;
		}

		/// <summary>
		/// Called after a chip lands on a place: currPos and initPos both become that place's
		/// position, so a later failed drop snaps back here.
		/// </summary>
		public void Update(Vector3 _pos, int _num)
		{
			currPos = _pos;
			initPos = Vector3.zero + currPos;
			num = _num;
		}
	}

	BaseWindowControl _windowControl;

	public Rect sqaureRect = new Rect(310f, 262f, 414f, 414f);

	private bool _solved;
	
	int nPl = 8;
	int nCh = 6;
	private Chip[] _chips;
	private Place[] _places;

	Hashtable _saved = null;

	/// <summary>
	/// Index of the chip being dragged, or -1 when no drag is in progress.
	/// </summary>
	int _chipMove = -1;
	/// <summary>
	/// Offset from the cursor to the chip taken at grab time, so the chip doesn't jump to sit under
	/// the cursor.
	/// </summary>
	Vector2 _moveOffset;

	float tmMove = 0.2f;
	float tmRotate = 0.5f;
	/// <summary>
	/// Gear notches left; each accepted move lowers it by one, and ResetState sets it back to 6.
	/// </summary>
	int curStep = 7;
	
	GameObject _gear;

	BaseMasterInterfaceControl _exit;
	/// <summary>
	/// Snap radius in local units: a drop counts only within this xy distance of an empty
	/// neighbouring place.
	/// </summary>
	int _rPlace = 30;
	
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

	public void Awake()
	{
		// Controls are looked up by name, "ChipN" and "PlaceN". Chips 0–2 are red, start on places
		// 1–3 and aim at 4–6; chips 3–5 are yellow, start on 4–6 and aim at 1–3.
		_windowControl = gameObject.GetComponent<BaseWindowControl>();

		// chips
		_chips = new Chip[nCh];

		// red = 2, yellow = 1
		_chips[0] = Chip.Create(_windowControl.iInterfaceControls["Chip0"].gameObject, color.red, 1, 4);
		_chips[1] = Chip.Create(_windowControl.iInterfaceControls["Chip1"].gameObject, color.red, 2, 5);
		_chips[2] = Chip.Create(_windowControl.iInterfaceControls["Chip2"].gameObject, color.red, 3, 6);
		_chips[3] = Chip.Create(_windowControl.iInterfaceControls["Chip3"].gameObject, color.yellow, 4, 1);
		_chips[4] = Chip.Create(_windowControl.iInterfaceControls["Chip4"].gameObject, color.yellow, 5, 2);
		_chips[5] = Chip.Create(_windowControl.iInterfaceControls["Chip5"].gameObject, color.yellow, 6, 3);

		// places
		_places = new Place[nPl];

		// The neighbour lists form the move graph; for example, a chip on place 2 may move to 1,
		// 3, 4, 5 or 6.
		_places[0] = Place.Create(_windowControl.iInterfaceControls["Place0"].gameObject, color.none, new int[] { 1, 4 });
		_places[1] = Place.Create(_windowControl.iInterfaceControls["Place1"].gameObject, color.yellow, new int[] {0, 2, 4, 5});
		_places[2] = Place.Create(_windowControl.iInterfaceControls["Place2"].gameObject, color.yellow, new int[] {1, 3, 4, 5, 6});
		_places[3] = Place.Create(_windowControl.iInterfaceControls["Place3"].gameObject, color.yellow, new int[] {2, 5, 6, 7});
		_places[4] = Place.Create(_windowControl.iInterfaceControls["Place4"].gameObject, color.red, new int[] {0, 1, 2, 5});
		_places[5] = Place.Create(_windowControl.iInterfaceControls["Place5"].gameObject, color.red, new int[] {1, 2, 3, 4, 6});
		_places[6] = Place.Create(_windowControl.iInterfaceControls["Place6"].gameObject, color.red, new int[] {2, 3, 5, 7});
		_places[7] = Place.Create(_windowControl.iInterfaceControls["Place7"].gameObject, color.none, new int[] { 3, 6 });

		_gear = BaseControl.FindChildGO(gameObject, "BigGear", true);
	}

	/// <summary>
	/// Only each chip's place index is stored, along with solved and curstep; positions are rebuilt
	/// from the places when loaded.
	/// </summary>
	private void SaveToConfig()
	{
		// miniGame config
		Hashtable miniGameConfig = _windowControl.iConfig["Saved"] as Hashtable;
		if (miniGameConfig == null)
		{
			// create if not exist
			miniGameConfig = new Hashtable();
			_windowControl.iConfig.AddEx("Saved", miniGameConfig);
		}
				
		// prepare fields
		// chips numbers (we`ll not save move offset and anything something like that, because this field do not change when user play window)
		ArrayList chips = new ArrayList(_chips.Length);
		for (int i = 0; i < _chips.Length; i++)
		{
			chips.Add(_chips[i].num);
		}

		// update miniGameConfig fields
		miniGameConfig.AddEx("solved", _solved);			// solved/not solved
		miniGameConfig.AddEx("curstep", curStep);
		miniGameConfig.AddEx("chips", chips);
		
		// save windowconfig
		_windowControl.SaveConfig();
	}

	/// <summary>
	/// Input stays blocked for the whole sequence. After 0.6 s all six chips spin a full turn over
	/// 1.5 s, with three gear sounds 0.5 s apart. About 3.2 s in, the location-solved call is
	/// scheduled and the solved state is saved.
	/// </summary>
	IEnumerator FinalMove()
	{
		Msg.Call("StopInputAllow");

		yield return new WaitForSeconds(0.6f);

		SoundMgr.PlaySound(null, "Loc_109/GearsRot", false, false, 999f);
		for (int i = 0; i < nCh; i++)
		{
			iTween.RotateAdd(_chips[i].go, iTween.Hash("name", "RotateGear", "isLocal", true, "z", -360, "easetype", iTween.EaseType.linear, "time", 1.5f));
		}

		yield return new WaitForSeconds(0.5f);
		SoundMgr.PlaySound(null, "Loc_109/GearsRot", false, false, 999f);

		yield return new WaitForSeconds(0.5f);
		SoundMgr.PlaySound(null, "Loc_109/GearsRot", false, false, 999f);

		yield return new WaitForSeconds(1.6f);
		StartCoroutine(CallLocationSolved());

		_solved = true;
		SaveToConfig();

		Msg.Call("StartInputAllow");
	}

	/// <summary>
	/// Solved means every place's current colour equals its key, so places 0 and 7 must be empty.
	/// _solved keeps the final sequence from starting twice, and the result is returned either way.
	/// </summary>
	private bool CheckSolve()
	{
		bool flag = true;

		for (var i = 0; i < nPl; i++)
		{
			if (_places[i].col != _places[i].colKey)
			{
				flag = false;
			}
		}

		if (flag && !_solved)
		{
			StartCoroutine(FinalMove());
		}
		return flag;
	}

	/// <summary>
	/// Waits tmMove (0.2 s) so the last chip tween can end before the window action fires.
	/// </summary>
	IEnumerator CallLocationSolved()
	{
		if (tmMove > 0f)
		{
			yield return new WaitForSeconds(tmMove);
		}
		_windowControl.CallAction("LocationSolved");
		yield break;
	}

	/// <summary>
	/// ShiftChips re-layers the chips first. The offset is the chip position minus the cursor in
	/// this object's local space, with z dropped by the Vector2 conversion.
	/// </summary>
	private void StartMove(int chipNum)
	{
		_chipMove = chipNum;
		ShiftChips(_chipMove);

		_moveOffset = _chips[_chipMove].currPos - gameObject.transform.InverseTransformPoint(Cur.worldPos);
	}

	/// <summary>
	/// Each step is 51.5 degrees. When going down or staying, the gear turns to the absolute angle
	/// toStep*51.5; for example, 7 to 6 lands on 309. When going up, it adds (toStep -
	/// fromStep)*51.5 over twice the time; for example, a reset from 2 to 6 adds 206 degrees in 1
	/// s. Quick mode uses zero time and plays no sound.
	/// </summary>
	private void RotateGear(int fromStep, int toStep, bool quick = false)
	{
		float angle;
		float tm;
		if (quick)
		{
			tm = 0f;
		}
		else
		{
			if (fromStep > toStep)
			{
				SoundMgr.PlaySound(null, "Loc_109/BigGearRot", false, false, 999f);
			}
			else
			{
				SoundMgr.PlaySound(null, "Loc_109/ButtonPressUnpress", false, false, 999f);
			}
			tm = tmRotate;
		}

		if (fromStep >= toStep)
		{
			angle = toStep * 51.5f;
			iTween.RotateTo(_gear, iTween.Hash("z", angle, "time", tm, "easetype", iTween.EaseType.easeInOutQuad, "isLocal", true));
		}
		else
		{
			angle = (toStep - fromStep) * 51.5f;
			iTween.RotateAdd(_gear, iTween.Hash("z", angle, "time", tm*2, "easetype", iTween.EaseType.linear, "isLocal", true));
		}
	}

	/// <summary>
	/// A successful put spends one gear notch while curStep is above zero. The put made at zero is
	/// the one that gets checked, and failing that check restarts the board. State is saved even
	/// when the drop was rejected.
	/// </summary>
	private void StopMove(int chipNum)
	{
		if (chipNum == _chipMove)
		{
			// перемещение закончено
			if (CheckAndPut(_chipMove))
			{
				if (curStep > 0)
				{
					RotateGear(curStep, (curStep - 1));
					curStep--;
				}
				else if (!CheckSolve())
				{
					StartCoroutine(ResetState());
				}
			}
			_chipMove = -1;
		}
		SaveToConfig();
	}

	/// <summary>
	/// Other chips with a smaller z than the grabbed chip are pushed back by 10, and the grabbed
	/// chip takes the smallest z found. For example, with z values 0, 10 and 20 and the chip at 20
	/// grabbed, the others go to 10 and 20 and the grabbed one to 0.
	/// </summary>
	private void ShiftChips(int chipNum)
	{
		float z = _chips[chipNum].go.transform.localPosition.z;
		float min = z;

		for (int i = 0; i < _chips.Length; i++)
		{
			if (i != chipNum)
			{
				Chip chip = _chips[i];

				float cz = chip.go.transform.localPosition.z;
				if (cz < min) min = cz;	// find min z

				if (cz < z)
				{
					// move forward
					chip.currPos = chip.go.transform.localPosition.ReplaceZ(cz + 10);
					chip.PosGOtoCurrent();
				}
			}
		}

		_chips[chipNum].currPos = _chips[chipNum].go.transform.localPosition.ReplaceZ(min);
		_chips[chipNum].PosGOtoCurrent();
	}

	private void CheckAndMove(int chipNum)
	{
		Chip chip = _chips[chipNum];

		chip.PosGOtoCurrent();
	}

	/// <summary>
	/// On a valid target the old place is cleared before chip.Update changes num, and then the new
	/// place takes the chip's colour; otherwise the chip is tweened back toward initPos.
	/// </summary>
	private bool CheckAndPut(int chipNum)
	{
		Chip chip = _chips[chipNum];

		SoundMgr.PlaySound(null, "Loc_109/PutGear", false, false, 999f);

		int numPlace = -1;

		if (InPlace(chip, ref numPlace))
		{
			// put
			// erase this from place
			_places[chip.num].col = color.none;

			// replace
			chip.Update(_places[numPlace].pos, numPlace);

			// put to place
			_places[chip.num].col = chip.color;
			ChipPut(chipNum);
			return true;
		}
		else
		{
			ChipReset(chip);
			return false;
		}
	}

	/// <summary>
	/// Only empty neighbours of the chip's current place are tested, in list order, by xy distance
	/// from currPos. The first one within _rPlace wins and is passed out through numPlace.
	/// </summary>
	private bool InPlace(Chip ch, ref int numPlace)
	{
		foreach (var v in _places[ch.num].intneighbors)
		{
			if (_places[v].col == color.none)
			{
				Vector2 v1 = new Vector2(_places[v].pos.x, _places[v].pos.y);
				Vector2 v2 = new Vector2(ch.currPos.x, ch.currPos.y);

				if (Vector2.Distance(v1, v2) < _rPlace)
				{
					numPlace = v;
					return true; 
				}
			}
		}
		
		return false;
	}

	private void ChipPut(int chipNum)
	{
		Chip chip = _chips[chipNum];
		ChipGo(chip);
	}

	private void ChipReset(Chip ch)
	{
		ch.currPos = ch.initPos.ReplaceZ(ch.currPos);
		ChipGo(ch);
	}

	/// <summary>
	/// The tween name includes numKey, so each chip's tween has its own name.
	/// </summary>
	private void ChipGo(Chip ch, float tm = 0.2f)
	{
		iTween.MoveTo(ch.go, iTween.Hash("name", "PutChip" + ch.numKey, "isLocal", true, "position", ch.currPos, "easetype", iTween.EaseType.easeOutQuad, "time", tm));
	}

	/// <summary>
	/// Input is off while every chip tweens back to its starting place over 0.5 s and the gear
	/// turns up to step 6; the save waits until the 0.6 s pause ends.
	/// </summary>
	private IEnumerator ResetState()
	{
		Msg.Call("StopInputAllow");

		for (int i = 0; i < nPl; i++)
		{
			_places[i].col = color.none;
		}

		for (int i = 0; i < nCh; i++)
		{
			_chips[i].Update(_places[_chips[i].numInit].pos, _chips[i].numInit);
			_places[_chips[i].numInit].col = _chips[i].color;
			ChipGo(_chips[i], 0.5f);
		}

		RotateGear(curStep, 6);
		curStep = 6;

		yield return new WaitForSeconds(0.6f);
		SaveToConfig();

		Msg.Call("StartInputAllow");
	}

	/// <summary>
	/// Puts each chip straight onto its key place with curStep at 0, so CheckSolve finds the board
	/// solved and starts FinalMove unless it is already solved.
	/// </summary>
	private IEnumerator SetInPlaces()
	{
		Msg.Call("StopInputAllow");

		for (int i = 0; i < nPl; i++)
		{
			_places[i].col = color.none;
		}

		curStep = 0;

		for (int i = 0; i < nCh; i++)
		{
			_chips[i].Update(_places[_chips[i].numKey].pos, _chips[i].numKey);
			_places[_chips[i].numKey].col = _chips[i].color;
			ChipGo(_chips[i]);
		}

		CheckSolve();
		SaveToConfig();

		yield return new WaitForSeconds(0.6f);
		Msg.Call("StartInputAllow");
	}

	private IEnumerator SoundAfterMove()
	{
		yield return new WaitForSeconds(0.2f);
		SoundMgr.PlaySound(null, "Loc_24/PartPut", false, false, 999f);
	}
	
	/// <summary>
	/// While dragging, the cursor is mapped into local space and the grab offset is added, keeping
	/// the chip's z so the layering from ShiftChips stays. Mouse-down is only looked at in frames
	/// without a mouse-up.
	/// </summary>
	public void Update()
	{
		if (_chipMove != -1)
		{
			// перемещение
			var v = (Vector2)Cur.worldPos;
			v = (Vector2)gameObject.transform.InverseTransformPoint(v);

			// move
			_chips[_chipMove].currPos = ((Vector3)(v + _moveOffset)).ReplaceZ(_chips[_chipMove].currPos.z);
			CheckAndMove(_chipMove);
		}

		if (Input.GetMouseButtonUp(0))
		{
			// отжатие
			if (_chipMove != -1)
			{
				// перемещение закончено
				StopMove(_chipMove);
			}
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				var ray = Scr.cam.ScreenPointToRay(Input.mousePosition);
				var hits = Physics.RaycastAll(ray);
				var hitList = new System.Collections.Generic.List<RaycastHit>(hits.Length);
				hitList.AddRange(hits);

				// Only a single hit is accepted, and the object name minus "gear" must be one
				// character; for example, "gear3" gives chip index 2.
				if (hitList.Count == 1)
				{
					var nameGO = hitList[0].transform.gameObject.name.Replace("gear", string.Empty);
					if (nameGO.Length == 1)
					{
						var chipNum = System.Convert.ToInt32(nameGO) - 1;
						StartMove(chipNum);
						_chipMove = chipNum;
					}
				}
			}
		}
	}

	private void SetFromConfig(object paramHash)
	{
		// Slots are cleared first; each chip marks its slot again below, also when nothing is
		// saved.
		for (var i = 0; i < nPl; i++)
		{
			_places[i].col = color.none;
		}

		// Restored chips are placed at once rather than tweened, and solved and curstep are read
		// from the same saved table.
		if (_windowControl.iConfig.Contains("Saved"))
		{
			Hashtable miniGameConfig = _windowControl.iConfig["Saved"] as Hashtable;

			if (miniGameConfig.Contains("chips"))
			{
				ArrayList chips = miniGameConfig["chips"] as ArrayList;

				for (var i = 0; i < nCh; i++)
				{
					_chips[i].Update(_places[(int)chips[i]].pos, (int)chips[i]);
					_places[(int)chips[i]].col = _chips[i].color;
					_chips[i].PosGOtoCurrent();
				}
			}

			_solved = (bool)miniGameConfig["solved"];
			curStep = (int)miniGameConfig["curstep"];
		}

		for (var i = 0; i < nCh; i++)
		{
			_places[_chips[i].num].col = _chips[i].color;
		}

		// If the loaded board already matches the keys but _solved is false, this starts
		// FinalMove.
		CheckSolve();

		// Equal from and to steps in quick mode turn the gear straight to curStep*51.5 degrees,
		// with no sound.
		RotateGear(curStep, curStep, true);
	}

	// ReSharper disable once InconsistentNaming
	private void ChipMouseDown(object paramHash)
	{
	}
	
	// ReSharper disable once InconsistentNaming
	private void ChipMouseUp(object paramHash)
	{
		// Only the control named "Reset" is handled; it plays the button sound and restarts the
		// board.
		var hash = paramHash as Hashtable;
		if (hash == null) return;
		
		BaseControl sender = (BaseControl)hash["Sender"];
		
		if (sender == null) return;

		if (sender.iName == "Reset")
		{
			// restart click
			SoundMgr.PlaySound(null, "Loc_109/ButtonPressUnpress", false, false, 999f);
			StartCoroutine(ResetState());
		}
	}

	private void QuickSolve()
	{
		// Quick solve applies only when this window is the current one.
		if (gameObject == WindowMgr.GetCurrentWindowControl().gameObject)
		{
			StartCoroutine("SetInPlaces");
		}
	}
}
