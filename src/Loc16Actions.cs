/*
 * Runs a rotary puzzle of six slots on two rings: an upper ring of runes and a lower drum of
 * skulls. Button messages turn a whole ring by one slot or swap the items in slots 0 and 1. Each
 * move updates two mirrored maps (slot to item in _places, item to slot in
 * _placeSkull/_placeRune), saves them to the config hashtable, and re-checks the solution after
 * the animation delay. A check passes when five adjacency rules hold, and matching skull eyes
 * light up as rules are met. A separate drag-check handler unlocks the puzzle once the skull and
 * all five stickers are in place.
 */
using System;
using System.Collections;
using ObteRia;
using UnityEngine;

public class Loc16Actions : MGActions 
{
    /// <summary>
    /// One record per slot, giving the rune number and the skull number that occupy it; new
    /// Place(n) puts rune n and skull n in slot n.
    /// </summary>
    [Serializable]
    private class Place
    {
        public int rune;
        public int skull;
        public Place(int n)
        {
            rune = n;
            skull = n;
        }
    }

    /// <summary>
    /// Indexed by slot number (0 to 5), while _placeSkull and _placeRune are indexed by item number
    /// and hold that item's slot; every move must update both sides so they stay inverse.
    /// </summary>
    [SerializeField] Place[] _places = new Place[6];
    [SerializeField] int[] _placeSkull = new int[6];
    [SerializeField] int[] _placeRune = new int[6];
	/// <summary>
	/// Lists handed to and read from the saved-state hashtable under "Skulls" and "Runes".
	/// </summary>
	private ArrayList skulls = new ArrayList(), runes = new ArrayList();
	
	private GameObject _circle, _gear, _skelet;
	private GameObject _upAnchor, _downAnchor;
	
	private GameObject[] _skull = new GameObject[6];
	private GameObject[] _eye = new GameObject[6];
	private GameObject[] _rune = new GameObject[6];
	
	private BaseMasterInterfaceControl _checkSkull, _checkStickers, _skullMask;
	private BaseMasterInterfaceControl[] _stickers = new BaseMasterInterfaceControl[5];
	
	protected override void DoOnEnable()
    {
        Msg.AddListener(gameObject, "UpRotButPres", this.UpRotButPres);
        Msg.AddListener(gameObject, "DownRotButPres", this.DownRotButPres);
        Msg.AddListener(gameObject, "UpMoveButPres", this.UpMoveButPres);
        Msg.AddListener(gameObject, "DownMoveButPres", this.DownMoveButPres);
        Msg.AddListener(gameObject, "CheckObject", this.CheckObject);
    }

    protected override void DoOnDisable()
    {
        Msg.RemoveListener(gameObject, "UpRotButPres", this.UpRotButPres);
        Msg.RemoveListener(gameObject, "DownRotButPres", this.DownRotButPres);
        Msg.RemoveListener(gameObject, "UpMoveButPres", this.UpMoveButPres);
        Msg.RemoveListener(gameObject, "DownMoveButPres", this.DownMoveButPres);
        Msg.RemoveListener(gameObject, "CheckObject", this.CheckObject);
    }

	protected override void DoAwake()
	{
		timeBeforeLocationSolved = 5;
		
		// The ring is reparented under a new anchor created at its own position, so rotating the
		// anchor spins the ring about its centre; runes are attached to the same anchor below so
		// they turn with it.
		_circle = BaseControl.FindChildGO(gameObject, "krug", true);
        _upAnchor = new GameObject("upAnchor");
        _upAnchor.transform.position = _circle.transform.position;
        _upAnchor.transform.parent = gameObject.transform;
        _circle.transform.parent = _upAnchor.transform;
		
		_gear = BaseControl.FindChildGO(gameObject, "gear_x0020_small", true);
		
		_skelet = BaseControl.FindChildGO(gameObject, "baraban", true);
		_downAnchor = new GameObject("downAnchor");
        _downAnchor.transform.position = _skelet.transform.position;
        _downAnchor.transform.parent = gameObject.transform;
        _skelet.transform.parent = _downAnchor.transform;
		
		// Eyes are parented to their skull so they move with it, and all maps start as the
		// identity (item n in slot n).
		for (int i = 0; i < 6; ++i)
        {
			_skull[i] = BaseControl.FindChildGO(gameObject, "skull/sk" + (i + 1), true);        
			_skull[i].transform.parent = _downAnchor.transform;		
			_eye[i] = BaseControl.FindChildGO(gameObject, "skull/l" + (i + 1), true);        
			_eye[i].transform.parent = _skull[i].transform;			
			_rune[i] = BaseControl.FindChildGO(gameObject, "rune/rune" + (i + 1), true);
			_rune[i].transform.parent = _upAnchor.transform;
			
			_places[i] = new Place(i);
		    _placeSkull[i] = i;
			_placeRune[i] = i;
		}
		
		GameObject kn2 = BaseControl.FindChildGO(gameObject, "kn2", true);
		kn2.transform.parent = _downAnchor.transform;
		
		_checkSkull = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("CheckSkull");
		_checkStickers = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("CheckStickers");
		_skullMask = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("SkullMask");
		for (int i = 0; i < 5; i++)
			_stickers[i] = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("Sticker0" + (i + 1));
	}
	
	/// <summary>
	/// Turns go about its parent's pivot by the slot distance: a temporary anchor is placed at the
	/// parent's position under the grandparent, go is moved into it, the anchor is rotated, then go
	/// is returned to its parent, keeping the new world pose.
	/// </summary>
	private static void SetPos(GameObject go, int from, int to)
	{
		GameObject anch = new GameObject("anch" + go.name);
		anch.transform.position = go.transform.parent.position;
		anch.transform.parent = go.transform.parent.gameObject.transform.parent;
		
		Transform save = go.transform.parent;
		go.transform.parent = anch.transform;
		
		// Steps are counted forward around six slots, 60 degrees each; from 4 to 1 gives 6-4+1 = 3
		// steps, i.e. -180 degrees, and from 1 to 0 gives 5 steps, -300. Equal from and to gives a
		// full -360 turn.
		float res = (from < to) ? (to - from) : (6 - from + to);
		res *= -60;
		anch.transform.Rotate(Vector3.forward, res);
		
		go.transform.parent = save;
		
		Destroy(anch);
	}
	
	/// <summary>
	/// Skips the turn and the map update when the skull is already in that slot.
	/// </summary>
	private void SetPosSkull(int num, int to)
	{
		if (_placeSkull[num] != to)
		{
			SetPos(_skull[num], _placeSkull[num], to);
			_placeSkull[num] = to;
			_places[to].skull = num;
		}
	}
	
	/// <summary>
	/// Unlike SetPosSkull, the maps are written even when the rune does not move.
	/// </summary>
	private void SetPosRune(int num, int to)
	{
		if (_placeRune[num] != to)
		{
			SetPos(_rune[num], _placeRune[num], to);
		}
		_placeRune[num] = to;
		_places[to].rune = num;
	}
	
	/// <summary>
	/// Showing enables the renderer and fades alpha 0 to 1 over 0.5 s; hiding starts a 1 to 0 fade
	/// only if the eye was visible, then disables the renderer.
	/// </summary>
	private void ScullEye(int num, bool flash)
	{
		if (flash)
		{
			_eye[num].renderer.enabled = true;
			Sprt.Alpha(_eye[num], 0, 1, 0.5f, false);
		}
		else
		{
			if (_eye[num].renderer.enabled == true)
				Sprt.Alpha(_eye[num], 1, 0, 0.5f, false);
			_eye[num].renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// A running iTween component on the object marks an animation in progress, so presses are
	/// ignored until it is gone.
	/// </summary>
	private bool IsRun(GameObject go)
	{
		iTween t = go.GetComponent<iTween>();
		if (t == null)
			return false;
		return true;
	}
	
    protected override void DoSetFromConfig(Hashtable miniGameSaved)
    {
		// Entry i of each list is the slot of item i; a list needs at least six boxed ints or the
		// indexing and unboxing throw.
		if(miniGameSaved.Contains("Skulls"))
		{
			skulls = miniGameSaved["Skulls"] as ArrayList;
			if (skulls != null)
			{
				for (int i = 0; i < 6; ++i)
				{
					SetPosSkull(i, (int)skulls[i]);
				}
			}
		}
		if(miniGameSaved.Contains("Runes"))
		{
			runes = miniGameSaved["Runes"] as ArrayList;
			if (runes != null)
			{
				for (int i = 0; i < 6; ++i)
				{
					SetPosRune(i, (int)runes[i]);
				}
			}
		}
    }

    protected override void DoSaveToConfig(Hashtable miniGameSaved)
    {
		// skulls and runes start empty and are replaced only in DoSetFromConfig. These lists are
		// reused, and the same instances are stored back into the hashtable.
		skulls.Clear();
		runes.Clear();
		for (int i = 0; i < 6; ++i)
		{
			skulls.Add(_placeSkull[i]);
			runes.Add(_placeRune[i]);
		}
		
        if (miniGameSaved.Contains("Skulls"))
        {
            miniGameSaved["Skulls"] = skulls;
        }
        else
        {
            miniGameSaved.Add("Skulls", skulls);
        }
		if (miniGameSaved.Contains("Runes"))
        {
            miniGameSaved["Runes"] = runes;
        }
        else
        {
            miniGameSaved.Add("Runes", runes);
        }
    }

	/// <summary>
	/// Counts satisfied rules across the circular slots; rules belong to skulls 0, 1, 3, 4 and rune
	/// 5, so with each item in one slot the count can reach five at most and solving needs all
	/// five.
	/// </summary>
	protected override bool DoCheckSolve()
	{
		int count = 0;
		for (int i = 0; i < 6; ++i)
		{
			// Neighbours wrap: slot 0's previous is 5 and slot 5's next is 0.
			int prev, next;
			if (i == 0)
				prev = 5;
			else
				prev = i - 1;
			
			if (i == 5)
				next = 0;
			else
				next = i + 1;
			
			switch (_places[i].skull)
			{
				// Example: skull 0 in slot 3 needs skull 2 and rune 0 in slot 2; this rule also
				// drives skull 2's eye.
				case 0:
					if (_places[prev].skull == 2 && _places[prev].rune == 0)
					{
						count++;
						ScullEye(0, true);
						ScullEye(2, true);
					}
					else
					{
						ScullEye(0, false);
						ScullEye(2, false);
					}
					break;
				case 1:
					if (_places[prev].skull == 4)
					{
						count++;
						ScullEye(1, true);
					}
					else
					{
						ScullEye(1, false);
					}
					break;
				case 3:
					if (_places[prev].skull == 5 && _places[prev].rune == 4)
					{
						count++;
						ScullEye(3, true);
						ScullEye(5, true);
					}
					else
					{
						ScullEye(3, false);
						ScullEye(5, false);
					}
					break;
				case 4:
					// This rule looks at the following slot and at the rune in skull 4's own slot.
					if (_places[next].skull == 1 && _places[i].rune == 2)
					{
						count++;
						ScullEye(4, true);
					}
					else
					{
						ScullEye(4, false);
					}
					break;
			}
			
			switch (_places[i].rune)
			{
				case 5:
					if (_places[next].rune == 0)
						count++;
					break;
			}
		}
		
		if (count == 5)
			return true;
		return false;
	}
	
	protected override void DoFinalMove()
    {
		// Both rings make one full turn and the gear three over the five seconds set in DoAwake.
		iTween.RotateAdd(_upAnchor, new Vector3 (0, 0, -360), timeBeforeLocationSolved);
		iTween.RotateAdd(_gear, new Vector3 (0, 0, 1080), timeBeforeLocationSolved);
		iTween.RotateAdd(_downAnchor, new Vector3 (0, 0, -360), timeBeforeLocationSolved);
		SoundMgr.PlaySound(null, "Loc_16/Rotate", false, false);
    }
	
	/// <summary>
	/// Input is blocked when each move coroutine starts and is given back only here, after the
	/// delay and the solve check.
	/// </summary>
	private IEnumerator WaitAndCheck(float tm)
	{
		yield return new WaitForSeconds(tm);
		CheckSolve();
		Msg.Call("StartInputAllow");
	}
			
	private void UpRotButPres(object paramHash)
	{
		// The gear turns with the upper ring, so either one still animating blocks a new turn.
		if (IsRun(_upAnchor) == true || IsRun(_gear) == true)
			return;
		StartCoroutine("UpRotButPresCor", paramHash);
    }
	
    private IEnumerator UpRotButPresCor(object paramHash)
    {
        Msg.Call("StopInputAllow");
		
		iTween.RotateAdd(_upAnchor, new Vector3 (0, 0, -60), 1);
		iTween.RotateAdd(_gear, new Vector3 (0, 0, 360), 1);
		// A -60 degree turn moves every rune one slot up: the rune in slot i goes to i+1 and slot
		// 5's rune wraps to slot 0, with _placeRune updated for each.
		int temp = _places[5].rune;
		for (int i = 5; i > 0; --i)
		{
			_places[i].rune = _places[i - 1].rune;
			_placeRune[_places[i].rune] = i;
		}
		_places[0].rune = temp;
		_placeRune[_places[0].rune] = 0;
		
		SoundMgr.PlaySound(null, "Loc_16/Turn2", false, false);
		
		SaveToConfig();
		yield return StartCoroutine("WaitAndCheck", 1f);
    }
	
	private void DownRotButPres(object paramHash)
	{
		if (IsRun(_downAnchor) == true)
			return;
		StartCoroutine("DownRotButPresCor", paramHash);
    }
	
    private IEnumerator DownRotButPresCor(object paramHash)
    {
        Msg.Call("StopInputAllow");
		
		iTween.RotateAdd(_downAnchor, new Vector3 (0, 0, 60), 1);
		// The +60 degree turn moves every skull one slot down: slot i takes slot i+1's skull and
		// slot 0's skull wraps to slot 5.
		int temp = _places[0].skull;
		for (int i = 0; i < 5; ++i)
		{
			_places[i].skull = _places[i + 1].skull;
			_placeSkull[_places[i].skull] = i;
		}
		_places[5].skull = temp;
		_placeSkull[_places[5].skull] = 5;
		
		SoundMgr.PlaySound(null, "Loc_16/Turn1", false, false);
			
		SaveToConfig();
		yield return StartCoroutine("WaitAndCheck", 1f);
    }
	
	private void UpMoveButPres(object paramHash)
	{
		StartCoroutine("UpMoveButPresCor", paramHash);
    }
	
    private IEnumerator UpMoveButPresCor(object paramHash)
    {
        Msg.Call("StopInputAllow");
		
		// Swaps the runes in slots 0 and 1: both fade out, jump instantly by SetPos (0 to 1 is
		// -60, 1 to 0 is -300 degrees), the maps are swapped, and both fade back in.
		Sprt.Alpha(_rune[_places[0].rune], 1, 0, 0.5f, false);
		Sprt.Alpha(_rune[_places[1].rune], 1, 0, 0.5f, false);
		SetPos(_rune[_places[0].rune], 0, 1);
		SetPos(_rune[_places[1].rune], 1, 0);
		int temp = _places[1].rune;
		_places[1].rune = _places[0].rune;
		_placeRune[_places[1].rune] = 1;
		_places[0].rune = temp;
		_placeRune[_places[0].rune] = 0;
		Sprt.Alpha(_rune[_places[0].rune], 0, 1, 0.5f, false);
		Sprt.Alpha(_rune[_places[1].rune], 0, 1, 0.5f, false);
		
		SaveToConfig();
		yield return StartCoroutine("WaitAndCheck", 0.5f);
    }
	
	private void DownMoveButPres(object paramHash)
	{
		StartCoroutine("DownMoveButPresCor", paramHash);
    }
	
    private IEnumerator DownMoveButPresCor(object paramHash)
    {
        Msg.Call("StopInputAllow");
		
		// Same swap as UpMoveButPresCor but for the two skulls in slots 0 and 1.
		Sprt.Alpha(_skull[_places[0].skull], 1, 0, 0.5f, true);
		Sprt.Alpha(_skull[_places[1].skull], 1, 0, 0.5f, true);
		SetPos(_skull[_places[0].skull], 0, 1);
		SetPos(_skull[_places[1].skull], 1, 0);
		int temp = _places[1].skull;
		_places[1].skull = _places[0].skull;
		_placeSkull[_places[1].skull] = 1;
		_places[0].skull = temp;
		_placeSkull[_places[0].skull] = 0;
		Sprt.Alpha(_skull[_places[0].skull], 0, 1, 0.5f, false);
		Sprt.Alpha(_skull[_places[1].skull], 0, 1, 0.5f, false);
		
		SaveToConfig();
        yield return StartCoroutine("WaitAndCheck", 0.5f);
    }
	
	private void CheckObject(object paramHash)
	{
		// Первый вид проверки: разбрасывания интсрументов управления по своим местам
		if (_checkSkull.GetWorkObject() == "Skull")
		{
			Msg.Call(gameObject, "DisableInterface", BaseActionsParser.ParseOneString("CheckSkull"));
			Msg.Call(gameObject, "EnableInterface", BaseActionsParser.ParseOneString("CheckStickers"));
			_skullMask.ChangeEnabled(false, false, false, true, true);
			SoundMgr.PlaySound(null, "Loc_16/Skull", false, false);
			windowControl.CallAction("SkullEnabled");
		}
		
		// Each qualifying call enables only the first sticker not yet enabled, so five such drops
		// are needed.
		if (_checkStickers.GetWorkObject() == "Stickers" || _checkSkull.GetWorkObject() == "Stickers")
		{
			// Второй вид проверки: разбрасывания в хоть какое-то место любого из наклеек
			for (int i = 0; i < 5; i++)
			{
				if (_stickers[i].interfaceEnabled == false)
				{
					_stickers[i].ChangeEnabled(true, false, false, true, true);
					SoundMgr.PlaySound(null, "Loc_16/Stickers", false, false);
					break;
				}
			}
		}
		
		// Третий вид проверки: разбрасывания всего этого безобразия
		bool proverkaNomer3 = !_skullMask.interfaceEnabled;
		for (int i = 0; i < 5; i++)
			proverkaNomer3 = proverkaNomer3 && _stickers[i].interfaceEnabled;
		if (proverkaNomer3)
			windowControl.CallAction("Loc_16_GameOn");
	}
}
