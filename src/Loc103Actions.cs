/*
 * Runs a drag-and-drop puzzle of 25 chips, driven by Msg events on this window. Awake wraps the
 * controls Chip0..Chip24 in Chip records. ChipMouseDown starts a drag, and Update makes the chip
 * follow the cursor inside areaRect. ChipMouseUp snaps the chip to its key position when it is
 * close enough, or sends it back to its last rest spot when it is dropped inside the puzzle rect.
 * Each release saves to the window config. When all chips are placed, CheckSolve plays the
 * FinalMove slide once and reports LocationSolved, while SetFromConfig restores the saved
 * positions and the solved flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObteRia;

public class Loc103Actions : MonoBehaviour
{
	bool _solved=false;
	BaseWindowControl _windowControl;
	Chip[] _chips;
	/// <summary>
	/// Must equal the number of ChipN controls, since Awake looks them up by index.
	/// </summary>
	int _count = 25;
	GameObject _light;
	GameObject _web2;
	GameObject _mask;
	GameObject _pieces;
	GameObject _podlogka;
	/// <summary>
	/// Index of the chip being dragged, or -1 when nothing is dragged, which is what Update checks.
	/// </summary>
	int _chipMove = -1;
	
	public Vector2 startPos = new Vector2(512, 384);
	public Rect areaRect = new Rect(0, 50, 1024, 718);      //зона, в которой должно находится пятно
	public Rect sqaureRect = new Rect(128, 128, 760, 590);  //рект пазла
	Hashtable _saved;
	Vector2 _moveOffset;
	/// <summary>
	/// Snap radius in local units: a chip dropped 20 units from its key position snaps, and one
	/// dropped 35 units away does not.
	/// </summary>
	float sensPos = 30;

	/// <summary>
	/// Delay in seconds before LocationSolved is sent; zero or less sends it at once.
	/// </summary>
	float tmMove = 1f;
	BaseMasterInterfaceControl _exit;

	/// <summary>
	/// On solve, pieces and podlogka slide 700 along x, and mask and web2 move back 260 in z (mask
	/// from 870 to 610).
	/// </summary>
	Vector3 dirSlide = new Vector3(700, 0, 0);
	Vector3 dirSlide2 = new Vector3(0, 0, 260);

	class Chip
	{
		public GameObject go;
		/// <summary>
		/// Half of the mesh bounds, used to keep the whole chip inside areaRect while dragging.
		/// </summary>
		public Vector2 halfSize;

		/// <summary>
		/// Last resting position; a chip dropped inside the puzzle square without snapping returns
		/// here.
		/// </summary>
		public Vector3 initPos;
		public Vector3 currPos;
		/// <summary>
		/// The chip's placement in the scene at Awake is its solved position.
		/// </summary>
		public Vector3 keyPos;
		
		/// <summary>
		/// True at creation because the chip starts on its key position.
		/// </summary>
		public bool allRight;

		public static Chip Create(GameObject _go)
		{
			Chip t = new Chip();
			t.go = _go;
			
			MeshFilter _mf = _go.GetComponent("MeshFilter") as MeshFilter;
			t.halfSize = _mf.mesh.bounds.size/2;

			t.currPos = _go.transform.localPosition;
			t.initPos = _go.transform.localPosition;
			t.keyPos = _go.transform.localPosition;
			
			t.allRight = true;
			return t;
		}

		public void PosGOtoCurrent()
		{
			go.transform.localPosition = currPos;
		}
	}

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
		_windowControl = gameObject.GetComponent<BaseWindowControl>();

		_light = BaseControl.FindChildGO(gameObject, "light", true);

		// The light starts hidden and is only faded in during FinalMove.
		Sprt.FadeShow(_light, false, 1f, 0.1f, false, true);
		
		_mask = BaseControl.FindChildGO(gameObject, "mask", true);
		Vector3 pos = _mask.transform.localPosition;
		_mask.transform.localPosition = new Vector3(pos.x, pos.y, 870);
		
		_podlogka = BaseControl.FindChildGO(gameObject, "podlogka", true);
		
		_web2 = BaseControl.FindChildGO(gameObject, "web2", true);
		_web2.transform.localPosition = new Vector3(211.5f, 583f, 850);
		
		_pieces = BaseControl.FindChildGO(gameObject, "pieces", true);
		
		_chips = new Chip[_count];
		for (int i = 0; i < _count; i++)
		{
			_chips[i] = Chip.Create(_windowControl.GetInterfaceControl("Chip" + i).gameObject);
		}
	}

	void SaveToConfig()
	{
		Hashtable savedHash = _windowControl.iConfig["Saved"] as Hashtable;
		if (savedHash == null)
		{
			savedHash = new Hashtable();
			_windowControl.iConfig.AddEx("Saved", savedHash);
		}

		// Positions are stored as strings in chip-index order, and SetFromConfig reads them back
		// by the same index.
		ArrayList chips = new ArrayList(_chips.Length);
		for (int i = 0; i < _chips.Length; i++)
		{
			chips.Add(_chips[i].currPos.ToVector3String());
		}

		savedHash.AddEx("solved", _solved);
		savedHash.AddEx("chips", chips);

		_windowControl.SaveConfig();
	}
	
	private IEnumerator FinalMove()
	{
		// Input stays blocked for the whole sequence: two 1-second fades, then the 2-second slide,
		// each followed by a slightly longer wait.
		Msg.Call("StopInputAllow");
		
		_mask.transform.localPosition -= dirSlide2;
		_web2.transform.localPosition -= dirSlide2;
		Sprt.FadeShow(_light, true, 1f, 1f, false, true);	

		yield return new WaitForSeconds(1.1f);
		
		Sprt.FadeShow(_light, false, 1f, 1f, false, true);
		
		yield return new WaitForSeconds(1.1f);
		
		SoundMgr.PlaySound(null, "Loc_103/PictureSlides", false);
		
		iTween.MoveTo(_podlogka, iTween.Hash("name", "MoveMask", "isLocal", true, "position", _podlogka.transform.localPosition + dirSlide, "easetype", iTween.EaseType.easeInSine, "time", 2f));
		iTween.MoveTo(_pieces, iTween.Hash("name", "MovePieces", "isLocal", true, "position", _pieces.transform.localPosition + dirSlide, "easetype", iTween.EaseType.easeInSine, "time", 2f));

		yield return new WaitForSeconds(2.1f);
		
		// LocationSolved is sent on its own coroutine after tmMove, so saving and re-enabling
		// input do not wait for it.
		StartCoroutine(CallLocationSolved());
		
		_solved = true;
		SaveToConfig();

		Msg.Call("StartInputAllow");
	}
	
	void CheckSolve()
	{
		// A single chip that is not placed makes the puzzle unsolved.
		bool res = true;
		for (int i = 0; i < _count; i++)
		{
			if (_chips[i].allRight == false)
			{
				res = false;
			}
		}
		
		if (res == true)
		{
			if (!_solved) //если впервые
			{
				StartCoroutine(FinalMove());
			}
			else
			{
				// The puzzle was already solved, for example when restoring from config, so the
				// end layout is applied instantly without animation.
				_pieces.transform.localPosition += dirSlide;
				_podlogka.transform.localPosition += dirSlide;
				
				_mask.transform.localPosition -= dirSlide2;
				_web2.transform.localPosition -= dirSlide2;
			}
		}
	}
	
	IEnumerator CallLocationSolved()
	{
		if (tmMove > 0) yield return new WaitForSeconds(tmMove);

		_windowControl.CallAction("LocationSolved");
	}
	
	void StartMove(int chipNum)
	{
		_chipMove = chipNum;
		// A picked-up chip counts as unplaced until a release snaps it back.
		_chips[_chipMove].allRight = false;
		ShiftChips(_chipMove);
		// Keeps the grab point under the cursor: a chip at (300,200) grabbed at local (310,190)
		// gets an offset of (-10,10).
		_moveOffset = _chips[_chipMove].currPos - gameObject.transform.InverseTransformPoint(Cur.worldPos);	
	}

	void StopMove(int chipNum)
	{
		if (chipNum == _chipMove)
		{
			CheckAndPut(_chipMove);
			_chipMove = -1;
		}
		
		SaveToConfig();
		// Once solved, a release must not apply the solved layout's shifts again.
		if (!_solved)
			CheckSolve();
	}

	void ShiftChips(int chipNum)
	{
		// Brings the grabbed chip to the smallest z. Every chip with a lower z moves up by 10:
		// with z values 500, 490 and 480, grabbing the 500 chip gives the others 500 and 490, and
		// the grabbed chip takes 480.
		float curChipZ = _chips[chipNum].go.transform.localPosition.z;
		float minZ = curChipZ, tChipZ;
		Chip tempChip;

		for (int i = 0; i < _chips.Length; i++)
		{
			if (i != chipNum)
			{
				tempChip = _chips[i];
				tChipZ = tempChip.go.transform.localPosition.z;
				if (tChipZ < minZ)
				{
					minZ = tChipZ;
				}

				if (tChipZ < curChipZ)
				{
					tempChip.currPos = Sprt.ReplaceZ(tempChip.go.transform.localPosition, tChipZ + 10);
					tempChip.PosGOtoCurrent();
				}
			}
		}

		_chips[chipNum].currPos = Sprt.ReplaceZ(_chips[chipNum].go.transform.localPosition, minZ);
		_chips[chipNum].PosGOtoCurrent();
	}

	void CheckAndMove(int chipNum)
	{
		//не уходит ли за границы
		Chip ch = _chips[chipNum];

		// Clamp bounds are the area rect shrunk by the chip's half size.
		Vector2 min = new Vector2(areaRect.xMin + ch.halfSize.x, areaRect.yMin + ch.halfSize.y);
		// With areaRect (0,50,1024,718) and a half size of (40,30), x is clamped to 40..984 and y
		// to 80..738.
		Vector2 max = new Vector2(areaRect.xMax - ch.halfSize.x, areaRect.yMax - ch.halfSize.y);
		
		if (ch.currPos.x < min.x)
			ch.currPos.x = min.x;
		if (ch.currPos.x > max.x)
			ch.currPos.x = max.x;
		if (ch.currPos.y < min.y)
			ch.currPos.y = min.y;
		if (ch.currPos.y > max.y)
			ch.currPos.y = max.y;
		
		ch.PosGOtoCurrent();
	}
	
	bool CheckAndPut(int chipNum)
	{
		//проверить ключевые позиции - если ближе чем sensPos - то ВСЁ !!! если нет ключевых то проверить на нахождения в основном квадрате 
		//если попал в квадрат пазла - то передвигаем его на другое место - чтобы он не очень портил игру :) (чтобы можно было взять многие и не в порядке)
		Chip ch = _chips[chipNum];
		Vector2 curPos = new Vector2(ch.currPos.x, ch.currPos.y);
		Vector2 keyPos = new Vector2(ch.keyPos.x, ch.keyPos.y);

		// The distance is measured in x and y only, so z does not count.
		if (Vector2.Distance(curPos, keyPos) < sensPos)
		{
			ChipPut(chipNum);
			return true;
		}
		
		// A chip left inside the puzzle square without snapping is moved out of the way, back to
		// its previous rest spot.
		if (InSquare(ch))
		{
			ChipReset(ch);
		}		
		
		// Records where the chip now rests, so a later drop into the square returns it here.
		ch.initPos = ch.currPos;

		return false;
	}

	bool InSquare(Chip ch)
	{
		// The bounds are inclusive: with the default rect, x runs 128..888 and y runs 128..718.
		if (ch.currPos.x <= sqaureRect.xMax && ch.currPos.y <= sqaureRect.yMax && ch.currPos.x >= sqaureRect.xMin && ch.currPos.y >= sqaureRect.yMin)
		{
			return true;
		}
		return false;
	}
	
	void ChipPut(int chipNum)
	{
		Chip ch = _chips[chipNum];
		
		ch.currPos = new Vector3(ch.keyPos.x, ch.keyPos.y, ch.keyPos.z);
		ch.allRight = true;
		
		ChipGo(ch);
	}

	void ChipReset(Chip ch)
	{
		ch.currPos = Sprt.ReplaceZ(ch.initPos, ch.currPos);
		ChipGo(ch);
	}
	
	void ChipGo(Chip ch)
	{
		//двигаем пятно на его место :) (воспроизведёт звук)
		SoundMgr.PlaySound(null, "Loc_103/PutGlass");
		// A short 0.2-second local tween; the grabbed chip's z set by ShiftChips is kept.
		iTween.MoveTo(ch.go, iTween.Hash("name", "PutChip", "isLocal", true, "position", ch.currPos, "easetype", iTween.EaseType.easeOutQuad, "time", 0.2f));
	}

	IEnumerator SoundAfterMove()
	{
		yield return new WaitForSeconds(0.2f);
	}
	
	IEnumerator SetInPlaces()
	{
		Msg.Call("StopInputAllow");
		
		for (int i= 0; i < _count; i++)
		{
			// The solve path writes the config once per chip, so the saved state follows each chip
			// being set.
			_chips[i].currPos = _chips[i].keyPos;
			_chips[i].allRight = true;
			iTween.MoveTo(_chips[i].go, iTween.Hash("name", "moveChip"+i, "position", _chips[i].currPos, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true, "time", 0.5f));
			
			SaveToConfig();
		}
		
		// If the puzzle was not solved before, this starts FinalMove, which re-enables input
		// itself.
		CheckSolve();

		yield return new WaitForSeconds(0.6f);
		
		// A FinalMove started by CheckSolve allows input again itself when the slide ends.
		if (_solved)
			Msg.Call("StartInputAllow");
	}

	public void Update()
	{
		if (_chipMove != -1)
		{
			Vector2 keyCurPos = Cur.worldPos;			
			keyCurPos = gameObject.transform.InverseTransformPoint(keyCurPos);
			// Only x and y follow the cursor, so the z from ShiftChips is kept.
			_chips[_chipMove].currPos = Sprt.ReplaceZ(keyCurPos + _moveOffset, _chips[_chipMove].currPos.z);
			CheckAndMove(_chipMove);
		}
	}


	void SetFromConfig(object paramHash)
	{
		if (_windowControl.iConfig.Contains("Saved"))
		{
			Hashtable savedHash = _windowControl.iConfig["Saved"] as Hashtable;
			if (savedHash.Contains("chips"))
			{
				ArrayList p = savedHash["chips"] as ArrayList;
				for (int i = 0; i < p.Count; i++)
				{
					// The saved position also becomes the rest position used by ChipReset.
					_chips[i].currPos = p[i].ToString().ParseVector3();
					_chips[i].initPos = _chips[i].currPos;
					
					_chips[i].PosGOtoCurrent();
					
					// A chip within 1 unit of its key position, in x and y, counts as placed.
					if (Vector2.Distance(_chips[i].currPos, _chips[i].keyPos) < 1)
					{
						_chips[i].allRight = true;
					}
					else
					{
						_chips[i].allRight = false;
					}
				}
			}
			
			_solved = (bool)savedHash["solved"];
		}
		
		// Runs even when nothing was saved; a restored solved state applies the end layout at
		// once.
		CheckSolve();
	}
	
	void ChipMouseDown(object paramHash)
	{
		Hashtable ht = paramHash as Hashtable;
		if (ht == null) return;
		BaseControl item = (BaseControl)ht["Sender"];
		if (item == null) return;
		
		// The chip index comes from the control name, so "Chip7" gives 7.
		int chipNum = Convert.ToInt32(item.iName.Replace("Chip", string.Empty));		
		StartMove(chipNum);
	}
	
	void ChipMouseUp(object paramHash)
	{
		Hashtable ht = paramHash as Hashtable;
		if (ht == null) return;
		BaseControl item = (BaseControl)ht["Sender"];
		if (item == null) return;
		
		int chipNum = Convert.ToInt32(item.iName.Replace("Chip", string.Empty));		
		StopMove(chipNum);
	}
	
	void QuickSolve()
	{
		// The broadcast QuickSolve only acts when this window is the current one.
		if (gameObject == WindowMgr.GetCurrentWindowControl().gameObject)
		{
			StartCoroutine("SetInPlaces");
		}
	}
}
