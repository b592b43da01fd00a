/*
 * Runs a sliding puzzle in which five gears occupy six fixed places joined by links, so one place
 * is empty. Clicking a gear moves it to the first empty place linked to its own, tweens it there,
 * saves the layout and checks for a solution after the tween time. _places[].chip maps places to
 * gears and _chipPlace maps gears to places; every move, load and quick solve updates both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObteRia;
using UnityEngine;

// mechanitcheskaya golovolomka = 82
public class Loc82Actions : MGActions
{
	private class Place
	{
		/// <summary>
		/// links lists the places one move away; chip is the gear index there, or -1 when empty.
		/// </summary>
		public Vector2 pos;
		public int[] links;
		public int chip;
		
		public Place (Vector2 position, int[] neighbors) {
			pos = position;
			links = neighbors;
			chip = -1;
		}
	}

	private const float chipMoveTime = 0.3f;
	private List<int> _links;
	private Vector3 _path;
	
	private Place[] _places = new Place[6];
	private GameObject[] _chips = new GameObject[5];
	private int[] _chipPlace = new int[5];
	
	/// <summary>
	/// Indexed by place, the gear expected there; place 2 must stay empty.
	/// </summary>
	private readonly int[] _chipTruePlace = new int[] {0, 1, -1, 2, 4, 3};
	
	protected override void DoOnEnable () {
		Msg.AddListener(gameObject, "ChipMouseDown", ChipMouseDown);
	}

	protected override void DoOnDisable () {
		Msg.RemoveListener(gameObject, "ChipMouseDown", ChipMouseDown);
	}

	protected override void DoAwake () {
		timeBeforeLocationSolved = 0.4f;
		
		foreach (string chipName in windowControl.iInterfaceControls.Keys) {
			if (chipName.StartsWith("Gear")) {
				int idx = Convert.ToInt32(chipName.Replace("Gear", ""));
				_chips[idx] = windowControl.iInterfaceControls[chipName].gameObject;
			}
		}
		
		SetPlaces();
	}
	
	//k17
	private void SetPlaces () {
		// Links are symmetric: 0-3, 0-5, 1-2, 1-4, 2-3, 2-5 and 3-4.
		_places[0] = new Place(new Vector2(463, 564.5f), new int[] {3, 5});
		_places[1] = new Place(new Vector2(732.5f, 567), new int[] {2, 4});
		_places[2] = new Place(new Vector2(439, 429), new int[] {1, 3, 5});
		_places[3] = new Place(new Vector2(754, 429), new int[] {0, 2, 4});
		_places[4] = new Place(new Vector2(468, 295.5f), new int[] {1, 3});
		_places[5] = new Place(new Vector2(730, 294.5f), new int[] {0, 2});
	}

	private void SetPos (int chip, int place)
	{
		_chips[chip].transform.localPosition = Sprt.ReplaceZ(_places[place].pos, _chips[chip].transform.localPosition);
		_places[place].chip = chip;
		_chipPlace[chip] = place;
	}

	protected override void DoSaveToConfig (Hashtable miniGameSaved) {
		Hashtable chipsHash;
		if (miniGameSaved.Contains("Chips"))
			chipsHash = miniGameSaved["Chips"] as Hashtable;
		else {
			chipsHash = new Hashtable();
			miniGameSaved.Add("Chips", chipsHash);
		}
		
		if (chipsHash != null) {
			for (int chip = 0; chip < _chipPlace.Length; chip++) {
				// Stored as gear index string to place index; DoSetFromConfig casts each value
				// back to int.
				chipsHash.AddEx(chip.ToIntString(), _chipPlace[chip]);
			}
		}
	}
	
	protected override bool DoCheckSolve () {
		for (int i = 0; i < _chipTruePlace.Length; i++) {
			if (_places[i].chip != _chipTruePlace[i]) {
				return false;
			}
		}
		return true;
	}
	
	protected override void DoFinalMove()
	{ 
	}
	
	protected override void DoSetFromConfig (Hashtable miniGameSaved)
	{
		if (miniGameSaved.Contains("Chips")) {
			Hashtable chipsHash = miniGameSaved["Chips"] as Hashtable;
			if (chipsHash != null) {
				for (int i = 0; i < _chipPlace.Length; i++) {
					SetPos(i, (int)chipsHash[i.ToIntString()]);
				}
			}
		}
	}

	protected override void DoQuickSolve() {
		Msg.Call("StopInputAllow");
		// Every place gets its target gear at once and the gears tween there; place 2 gets -1 and
		// nothing moves to it.
		for (int i = 0; i < _chipTruePlace.Length; i++) {
			int chip = _chipTruePlace[i];
			_places[i].chip = chip;
			if (chip != -1) {
				Vector3 pos = Sprt.ReplaceZ(_places[i].pos, _chips[chip].transform.localPosition);
				_chipPlace[chip] = i;
				iTween.MoveTo(_chips[chip], iTween.Hash("time", chipMoveTime,
				                                        "islocal", true,
				                                        "position", pos,
				                                        "easetype", "easeInOutSine"));
			}
		}
		SaveToConfig();
		StartCoroutine("WaitAndCheck");
	}
	
	private void ChipMouseDown (object paramHash) {
		Hashtable paramS = paramHash as Hashtable;
		if (paramS == null)
			return;
		
		BaseControl sender = (BaseControl)paramS["Sender"];
		if (sender == null) 
			return; 
		
		int idx = Convert.ToInt32(sender.iName.Replace("Gear",""));
		
		// A gear moves only into an empty linked place; with no empty neighbour the click does
		// nothing.
		int place = GetLink(idx);
		if (place != -1) {
			int oldPlace = _chipPlace[idx];
			
			Vector3 tPos = Sprt.ReplaceZ(_places[place].pos, _chips[idx].transform.localPosition);
			
			// Both maps are updated and saved before the tween starts, so the saved layout is the
			// final one.
			_places[place].chip = _places[oldPlace].chip;
			_places[oldPlace].chip = -1;
			
			_chipPlace[idx] = place;
			
			SaveToConfig();
			
			SoundMgr.PlaySound(null, "Loc_82/Move", false, false,999);
			iTween.MoveTo(_chips[idx], iTween.Hash("time", chipMoveTime,
			                                       "islocal", true,
			                                       "position", tPos,
			                                       "easetype", "easeInOutSine"));
			
			StartCoroutine("WaitAndCheck");
		}
	}
	
	private IEnumerator WaitAndCheck() {
		yield return new WaitForSeconds(chipMoveTime);
		CheckSolve();
	}
	
	private int GetLink (int idx) {
		int index = _chipPlace[idx];
		// Returns the first empty link in list order, e.g. a gear on place 3 with place 2 empty
		// goes to 2.
		for (int i = 0; i < _places[index].links.Length; i++) {
			int link = _places[index].links[i];
			if (_places[link].chip == -1) {
				return link;
			}
		}
		return -1;
	}
}
