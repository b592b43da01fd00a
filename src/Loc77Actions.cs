/*
 * Runs a rotary puzzle of five chips turning about a shared lamp center. Awake parents each chip
 * to an anchor at that center and gives it dependences. While a chip is held between ChipMouseDown
 * and ChipMouseUp, Update calls CheckAndMove every frame, which turns the held anchor toward the
 * cursor in steps of at most 4 degrees and turns each dependent chip by a multiple of that step.
 * Each chip's initAngle tracks its anchor's z rotation and is what gets saved, restored and summed
 * by CheckSolve. A sum near zero fades the light in and reports the location solved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine;

public class Loc77Actions : MonoBehaviour {
	/// <summary>
	/// initAngle is the anchor's current z rotation in degrees, read back from eulerAngles after
	/// each move, so it stays within 0 to 360.
	/// </summary>
	private class Chip {
		public GameObject go;
		public Dependence[] depends;
		public float initAngle;
		public float radRot;
		public GameObject anchor;
		public Vector3 initPos;
		public Vector3 curPos;
		
		public static Chip Create (GameObject ingo, Dependence[] deps, GameObject ancgo, float rad) {
			Chip ch = new Chip ();
			ch.depends = deps;
			ch.go = ingo;
			ch.curPos = ingo.transform.localPosition;
			ch.initPos = ingo.transform.localPosition;
			ch.anchor = ancgo;
			ch.radRot = rad;
			ch.initAngle = 0;
			return ch;
		}
		
		public void PosGOtoCurrent () { //perehodnoe soprovogdenie
			go.transform.localPosition = curPos;
		}
	}

	/// <summary>
	/// When the owning chip turns by a step, chip chipNum turns by speed times that step; speed -2
	/// turns it twice as far the other way.
	/// </summary>
	private class Dependence {
		public int chipNum;
		public float speed;
		
		public static Dependence Create(int _chipNum, float _speed) {
			Dependence dependence = new Dependence();
			dependence.chipNum = _chipNum;
			dependence.speed = _speed;
			return dependence;
		}
		
	}
	private Chip[] _chips = new Chip[5];
	/// <summary>
	/// Index of the held chip, or -1 when none; Update only moves chips while it is set.
	/// </summary>
	private int _chipMove = -1;
	private float dAngle =10;
	
	//center lamp = 511 431.5 810
	private Vector3 centerPos = new Vector3 (511,431.5f,810);
	
	//timeToFinal animacii
	private const float tmFinalAnim=1f;
	private bool _solved;
	private bool _doAnimate;
	
	private BaseWindowControl _windowControl;
	private Vector3 _path;
	private BaseMasterInterfaceControl _exit;
	private Transform handle;
	private GameObject _light;
	private float _lastSoundAngle;
	private Vector3 curPos;
	
	private void OnEnable () {
		Msg.AddListener (gameObject, "ChipMouseDown", ChipMouseDown);
		Msg.AddListener (gameObject, "ChipMouseUp", ChipMouseUp);
		Msg.AddListener (gameObject, "SetFromConfig", SetFromConfig);
		Msg.AddListener ("QuickSolve", QuickSolve);
	}

	private void OnDisable () {
		Msg.RemoveListener (gameObject, "ChipMouseDown", ChipMouseDown);
		Msg.RemoveListener (gameObject, "ChipMouseUp", ChipMouseUp);
		Msg.RemoveListener (gameObject, "SetFromConfig", SetFromConfig);
		Msg.RemoveListener ("QuickSolve", QuickSolve);
	}

	// создает анкор, совмещает с центром вращения лампы
	GameObject CrAnchInCentr(GameObject go) {
		// Placing the anchor at the lamp center before reparenting keeps the chip where it is in
		// the world, so rotating the anchor then swings the chip around that center.
		GameObject anchor = new GameObject("anchor" + go.name);
		
		anchor.transform.parent = transform;
		anchor.transform.localPosition = new Vector3 (
			centerPos.x,
			centerPos.y,
			go.transform.localPosition.z);
		
		go.transform.parent = anchor.transform;
		anchor.transform.localPosition = new Vector3 (centerPos.x,centerPos.y,go.transform.localPosition.z);
		
		return anchor;
	}

	public void Awake () {
		_windowControl = gameObject.GetComponent<BaseWindowControl> ();
		_light = BaseControl.FindChildGO(gameObject, "light", true);
		Sprt.FadeShow(_light, false, 1.0f, 0.01f);
		
		// задавать в порядке обратном от первый бывший в свплывающих-ему зависимых
		Dependence[] deps;
		BaseInterfaceControl ch;
		
		// Dependences apply one level deep only: turning chip 4 by a step moves chip 3 by minus
		// twice that step, but chip 3's own dependence on chip 2 is not followed.
		deps = new Dependence[1];
		deps[0] = Dependence.Create (1,-1);
		
		ch = _windowControl.iInterfaceControls["Chip00"];
		_chips[0] = Chip.Create (ch.gameObject,deps, CrAnchInCentr (ch.gameObject),305);
		
		deps = new Dependence[1];
		deps[0] = Dependence.Create (0,2);
		
		ch = _windowControl.iInterfaceControls["Chip01"];
		_chips[1] = Chip.Create (ch.gameObject,deps, CrAnchInCentr (ch.gameObject),244);
		
		deps = new Dependence[2];
		deps[0] = Dependence.Create (1,1);
		deps[1] = Dependence.Create (3,-1);
		
		ch = _windowControl.iInterfaceControls["Chip02"];
		_chips[2] = Chip.Create (ch.gameObject,deps, CrAnchInCentr (ch.gameObject),183);
		
		deps = new Dependence[1];
		deps[0] = Dependence.Create (2,-1);
		
		ch = _windowControl.iInterfaceControls["Chip03"];
		_chips[3] = Chip.Create (ch.gameObject,deps, CrAnchInCentr (ch.gameObject),122);
		
		deps = new Dependence[1];
		deps[0] = Dependence.Create (3,-2);
		
		ch = _windowControl.iInterfaceControls["Chip04"];
		_chips[4] = Chip.Create (ch.gameObject,deps, CrAnchInCentr (ch.gameObject),61);
		
	}
	
	private void CheckAndMove (int chipNum) {
		Chip chip = _chips[chipNum];
		
		Vector2 _Cur = Cur.worldPos;
		_Cur = gameObject.transform.InverseTransformPoint (_Cur);
		// Slerp clamps its factor to 1, so once Time.time passes one second curPos simply jumps to
		// the cursor point.
		curPos = Vector3.Slerp(curPos, Sprt.ReplaceZ(_Cur, chip.curPos.z), Time.time);
		Vector3 v = curPos - chip.anchor.transform.localPosition;
		
		// вычисляем угол между вектором на мышку и осью y с учетом знака механом!!!!!
		
		float angle = Vector3.Angle(Vector3.Normalize(v), Vector3.up);
		if (v.x > 0) {
			angle = 360 - angle;
		}
			
		
		float rotat = angle - chip.initAngle;
		/*
		 *  определим если ли необходимость крутить вправо или влево
		 *  ушли за 180 градусов, есть необходимость инвертирования
		*/
		if (Mathf.Abs(rotat) > 180){
			// Across the 0/360 seam, initAngle 350 with angle 10 gives -340, which is taken as
			// 360-350 = 10. initAngle 10 with angle 350 gives 340, which is taken as -(360-350) =
			// -10. The clamp below then cuts both to 4 in size.
			if (_chips[_chipMove].initAngle > angle )
				rotat = 360 - chip.initAngle;
			else
				rotat = - (360 - angle);
		}
		
		// At most a whole 4 degrees per frame, so the chip follows the cursor gradually and
		// dependents turn by integer multiples.
		rotat = Mathf.Clamp(rotat, -4, 4);
		rotat = Mathf.RoundToInt(rotat);
		chip.anchor.transform.localEulerAngles = new Vector3(0, 0, chip.initAngle + rotat);
		
		for (int i = 0, l = chip.depends.Length; i < l; i++) {
			Dependence d = _chips[_chipMove].depends[i];
			_chips[d.chipNum].anchor.transform.localEulerAngles +=  new Vector3(0, 0, d.speed * rotat);
			_chips[d.chipNum].initAngle = _chips[d.chipNum].anchor.transform.localEulerAngles.z;
		}
		
		chip.initAngle = _chips[_chipMove].anchor.transform.localEulerAngles.z;
		
		// The rotate sound plays again only after more than dAngle degrees since the last one.
		if (Mathf.Abs(_chips[chipNum].initAngle - _lastSoundAngle) > dAngle) {
			SoundMgr.PlaySound (null, "Loc_77/Rotate", false, false,999);
			_lastSoundAngle = _chips[chipNum].initAngle;
		}
		
	
	}
	
	private void StartMove(int chipNum) {
		SoundMgr.PlaySound (gameObject, "Loc_77/Rotate", false, false,999);
		_chipMove = chipNum;
	}
	
	public void Update () {
		if (_chipMove != -1)
			CheckAndMove (_chipMove);	
	}
	
	
	IEnumerator CallLocationSolved () {
		SoundMgr.PlaySound (null, "Loc_77/Open", false, false,999);
		yield return new WaitForSeconds(0.3f);
		_windowControl.CallAction ("LocationSolved");
		_solved = true;
		SaveToConfig ();
		
	}
	
	IEnumerator FinalMove () {
		// Input stays blocked while the light fades in, until the solved state is saved and
		// CallLocationSolved is started.
		Msg.Call("StopInputAllow");
		//final animation
		Sprt.FadeShow(_light, true, tmFinalAnim,tmFinalAnim/2);
		yield return new WaitForSeconds(tmFinalAnim/2);
		yield return new WaitForSeconds(tmFinalAnim/2);
		_solved = true;
		SaveToConfig ();
		StartCoroutine("CallLocationSolved");
		Msg.Call("StartInputAllow");
	}
	
	private bool CheckSolve () { //s tochnostu +-5 
		bool isSolve =false;
		float fullAngle = 0;
		
		// Adds each chip's distance from 0 in either direction, so 358 counts as 2. Angles 2, 358,
		// 0, 0, 1 total 5 and fail, since the whole sum must stay below 5.
		for (int i = 0; i < _chips.Length; i++) {
			if(_chips[i].initAngle >180)
				fullAngle += 360 -_chips[i].initAngle;
			else
				fullAngle += _chips[i].initAngle;
        }
		
		if (fullAngle <5)
			isSolve= true;
		else
			isSolve= false;
		
		if (isSolve)
			StartCoroutine("FinalMove");
		return isSolve;
	}
	
	private void SaveToConfig () {
		Hashtable miniGameSaved = _windowControl.iConfig["Saved"] as Hashtable;
		
		if (miniGameSaved == null) {
			miniGameSaved = new Hashtable();
			_windowControl.iConfig.AddEx("Saved", miniGameSaved);
		}
		
		// Angles are stored as rounded ints because SetFromConfig unboxes each entry with an int
		// cast.
		ArrayList tmpArray = new ArrayList(_chips.Length);
		for (int i=0; i<_chips.Length;i++)
			tmpArray.Add (Mathf.RoundToInt(_chips[i].initAngle));
		miniGameSaved.AddEx("angles", tmpArray);
		miniGameSaved.AddEx("solved", _solved);
		miniGameSaved.AddEx("DoAnimate", _doAnimate);
		_windowControl.SaveConfig ();
	}
	
	//na pechati k17 -  nazad 0
	IEnumerator SetInPlaces () {
		Msg.Call("StopInputAllow");
		for (int i=0; i < _chips.Length; i++) {
			// initAngle is zeroed at once while the anchors tween to 0; the wait below adds 0.1 s
			// so the tweens end before the check.
			_chips[i].initAngle = 0;
			iTween.RotateTo(_chips[i].anchor, iTween.Hash("name", "rotateChip"+i, "z", 0, "easetype", iTween.EaseType.easeInOutQuad, "islocal", true, "time", tmFinalAnim/2));
		}
		
		yield return new WaitForSeconds(tmFinalAnim/2+0.1f);
		bool solve = CheckSolve ();
		SaveToConfig ();
		// A FinalMove started by CheckSolve allows input again when it ends.
		if (!solve)
			Msg.Call("StartInputAllow");
	}
	
	private void QuickSolve () {
		// Only the current window is skipped. DoAnimate is saved first: if the window is left
		// before the move ends, SetFromConfig runs SetInPlaces when it opens again.
		// даем сигнал, что очередное окно обработано данным превращением
		// будем обрабатывать во время отркрытия
		
		if (this.gameObject == WindowMgr.GetCurrentWindowControl().gameObject) {
			_doAnimate = true;
			SaveToConfig ();
			StartCoroutine("SetInPlaces");
		}
		
		
	}
	
	private void ChipMouseDown (object paramHash) {
		Hashtable paramS = paramHash as Hashtable;
		if (paramS == null)
			return;
		
		BaseControl sender = (BaseControl)paramS["Sender"];
		if (sender == null) 
			return; 
		// Chip03 becomes "03" and then 3, matching the _chips slots filled in Awake.
		int chipNum = Convert.ToInt32(sender.iName.Replace("Chip",""));
		StartMove (chipNum);
	}
	
	private void  StopMove (int chipNum) {
		// Releasing a chip other than the held one keeps the drag going, yet the state is still
		// saved and checked.
		if(chipNum == _chipMove)
			_chipMove = -1;	
		SaveToConfig ();
		CheckSolve ();		
	}
	
	private void ChipMouseUp (object paramHash) {
		Hashtable paramS = paramHash as Hashtable;
		if (paramS == null)
			return;
		
		BaseControl sender = (BaseControl)paramS["Sender"];
		if (sender == null) 
			return; 
		int chipNum = Convert.ToInt32(sender.iName.Replace("Chip",""));
		StopMove(chipNum);
	}

	private void SetFromConfig (object paramHash) {
		if (_windowControl.iConfig.Contains("Saved")) {
			
			Hashtable miniGameSaved = _windowControl.iConfig["Saved"] as Hashtable;
			
			if (miniGameSaved.Contains("angles")) {
				ArrayList tmpArray = miniGameSaved["angles"] as ArrayList;
				
				for (int i=0; i<tmpArray.Count; i++) {
					int tmp = ((int)tmpArray[i]);
					_chips[i].initAngle = tmp;
					_chips[i].anchor.transform.localEulerAngles = new Vector3(0,0,tmp);	
				}				
			}		
			
			// These casts need both keys, which SaveToConfig always writes together with the
			// angles.
			_solved = ((bool)miniGameSaved["solved"]); 
			_doAnimate = ((bool)miniGameSaved["DoAnimate"]);
			
		}
		
		// A quick solve left before it finished is replayed; otherwise the restored angles are
		// checked, which can start FinalMove.
		if (_doAnimate && !_solved) {
			StartCoroutine(SetInPlaces());
		} else {
			CheckSolve ();	
		}
		
		
	}
}
