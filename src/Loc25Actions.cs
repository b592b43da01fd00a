/*
 * Runs a 3x3 card-swapping puzzle: clicking one card marks it gray, clicking another swaps the two
 * cards' places, and clicking the marked card again clears the mark. _places maps each of the nine
 * places to a card index. _suits gives each card four values that must match between neighbours
 * for DoCheckSolve to pass. Each click saves the layout and the marked card, and saving runs the
 * solve check. DoFinalMove swaps cards into the inPlaces layout, turns the gear, opens the lock
 * and enables the handle.
 */
using System;
using System.Collections;
using ObteRia;
using UnityEngine;

public class Loc25Actions : MGActions {
	/// <summary>
	/// Control whose work object selects which magic box CheckCardName enables.
	/// </summary>
	BaseMasterInterfaceControl  _checkCard;

	GameObject[] 				_cards = new GameObject[9];
	[SerializeField]
	Place[]						_places = new Place[9];

	[Serializable]
	class Place {
		public Vector3 pos;
		public int card;
		
		public Place(Vector3 position, int num) {
			pos = position;
			card = num;
		}
	}

	/// <summary>
	/// Four values per card, with places numbered row by row. DoCheckSolve compares a card's value
	/// 1 with its right neighbour's value 3, and its value 2 with the value 0 of the card below.
	/// </summary>
	[SerializeField]
	readonly int[][]			_suits = new int[][] {
		new int[4] {2, 2, 1, 1}, //0
		new int[4] {4, 1, 4, 3}, //1
		new int[4] {2, 1, 1, 3}, //2
		new int[4] {4, 3, 3, 4}, //3
		new int[4] {1, 4, 4, 2}, //4
		new int[4] {1, 1, 3, 2}, //5
		new int[4] {3, 3, 2, 1}, //6
		new int[4] {2, 3, 1, 1}, //7
		new int[4] {1, 1, 4, 4}  //8
	};
	[SerializeField]
	int lastCard = -1;
	[SerializeField]
	float tmFade = 0.2f;

	GameObject _gear;
	GameObject _zamok;

	[SerializeField]
	ArrayList places;
	[SerializeField]
	ArrayList inPlaces = new ArrayList(){2, 0, 5, 4, 8, 6, 3, 1, 7};

	protected override void DoOnEnable() {
		Msg.AddListener(gameObject, "CardMouseDown", new MsgDelegate1(CardMouseDown));
		Msg.AddListener(gameObject, "CheckCardName", new MsgDelegate1(CheckCardName));
	}
	protected override void DoOnDisable(){
		Msg.RemoveListener(gameObject, "CardMouseDown", new MsgDelegate1(CardMouseDown));
		Msg.RemoveListener(gameObject, "CheckCardName", new MsgDelegate1(CheckCardName));
	}
	
	protected override void DoAwake() {
		timeBeforeLocationSolved = 3.5f;
		_checkCard = (BaseMasterInterfaceControl)windowControl.GetInterfaceControl("CheckCards");
		for (int i = 0; i < 9; i++) {
			_cards[i] = BaseControl.FindChildGO(gameObject, "cards/_x003" + (i + 1) + "_");
			_places[i] = new Place(_cards[i].transform.localPosition, i);
		}
		_gear = BaseControl.FindChildGO(gameObject, "gear");
		_zamok = BaseControl.FindChildGO(gameObject, "zamok");
	}
	
	/// <summary>
	/// Puts a card at a place; anim makes the card fully opaque again after SafeCopy has hidden it.
	/// </summary>
	void SetPosCard(int pos, int card, bool anim = false) {
		_places[pos].card = card;
		_cards[card].transform.localPosition = _places[pos].pos;
		if (anim) {
			Sprt.Alpha(_cards[card], 1);
		}
	}


	/// <summary>
	/// Swaps two cards by card index. SafeCopy runs up to its first yield before SetPosCard, so the
	/// gray copy appears at the old spot and the original is hidden. The original is then moved and
	/// shown at its new place.
	/// </summary>
	void MoveCard(int first, int second, bool check = true) {
		int fPos = -1, sPos = -1;
		for (int i = 0; i < 9; i++) {
			if (_places[i].card == first){
				fPos = i;
			}
			if (_places[i].card == second){
				sPos = i;
			}
		}
		SoundMgr.PlaySound(null, "Loc_25/Turn1");
		StartCoroutine(SafeCopy(_cards[first]));
		StartCoroutine(SafeCopy(_cards[second]));
		SetPosCard(fPos, second, true);
		SetPosCard(sPos, first, true);
	}

	/// <summary>
	/// Leaves a gray duplicate, shifted by Vector3.back, at the card's current position. It fades
	/// the duplicate over tmFade and destroys it 0.1 s after the fade.
	/// </summary>
	IEnumerator SafeCopy(GameObject go) {
		//продублируем карточку
		GameObject copy = Sprt.SafeCopy(go, true);
		copy.GetComponent<MeshFilter>().mesh = go.GetComponent<MeshFilter>().mesh;
		copy.transform.localPosition += Vector3.back;
		Sprt.SetColor(copy, Color.gray);
		Sprt.SetColor(go, Color.white);
		//скроем оригинал
		Sprt.Alpha(go, 0);
		//а копию покажим и зафейдим
		Sprt.FadeShow(copy, false, 1f, tmFade);
		//после фейда удалим копию
		yield return new WaitForSeconds(tmFade + 0.1f);
		Destroy(copy);
	}

	/// <summary>
	/// For each place, swaps in the card that inPlaces expects there, waiting after each swap so
	/// the fade copies can finish. Then it runs the closing animation.
	/// </summary>
	IEnumerator SetInPlaces() {
		for (int i = 0; i < 9; i++) {
			int card = (int)inPlaces[i];
			//если посадили карточку не на своё место
			if (_places[i].card != card) {
				//найдём место, где лежит нужная карточка
				for (int j = 0; j < 9; j++) {
					if (_places[j].card == card) {
						MoveCard(_places[i].card, _places[j].card, false);
						yield return new WaitForSeconds(this.tmFade + 0.15f);
					}
				}
			}
		}
		//если всё верно расставлено, выполним финальные действия
		iTween.RotateAdd(_gear, new Vector3(0, 0, -180), 1);
		WallingMove(true);
		Msg.Call(gameObject, "EnableInteractive", BaseActionsParser.ParseOneString("Handle"));
	}

	/// <summary>
	/// Moves the lock to one of two fixed x positions; quick sets it at once, without the tween or
	/// sound.
	/// </summary>
	private void WallingMove(bool open, bool quick = false){
		Vector3 zp = _zamok.transform.localPosition;
		if (open) {
			zp.x = 303f;
		} else {
			zp.x = 189f;
		}
		if (quick) {
			_zamok.transform.localPosition = zp;
		} else {
			iTween.MoveTo(_zamok, iTween.Hash("position", zp, "time", 1f, "easetype", iTween.EaseType.easeOutSine, "isLocal", true));
			SoundMgr.PlaySound(null, "Loc_25/Unlock");
		}
	}

	/// <summary>
	/// Restores the layout and the marked card; cards are set fully opaque only when the puzzle is
	/// already solved.
	/// </summary>
	protected override void DoSetFromConfig(Hashtable miniGameSaved) {
		places = miniGameSaved["Places"] as ArrayList;
		for (int i = 0; i < 9; i++) {
			SetPosCard(i, (int)places[i], solved);
		} 
		lastCard = (int)miniGameSaved["LastCard"];
		if (lastCard != -1) {
			Sprt.SetColor(_cards[lastCard], Color.gray);
		}
	}
	
	/// <summary>
	/// Rebuilds the saved place list from _places. CheckSolve runs after every save, so a swap that
	/// completes the grid is detected when it is saved.
	/// </summary>
	protected override void DoSaveToConfig(Hashtable miniGameSaved) {
		places.Clear();
		for (int i = 0; i < 9; i++) {
			places.Add(_places[i].card);
		}
		if (miniGameSaved.Contains("Places")) {
			miniGameSaved["Places"] = places;
		} else {
			miniGameSaved.Add("Places", places);
		}
		if (miniGameSaved.Contains("LastCard")) {
			miniGameSaved["LastCard"] = lastCard;
		} else {
			miniGameSaved.Add("LastCard", lastCard);			
		}
		CheckSolve();
	}
	
	/// <summary>
	/// Example with the inPlaces layout: place 0 holds card 2 and place 1 holds card 0, and
	/// _suits[2][1] = 1 equals _suits[0][3] = 1.
	/// </summary>
	protected override bool DoCheckSolve() {
		if (_suits[_places[0].card][1] != _suits[_places[1].card][3]) {
			return false;
		}
		if (_suits[_places[1].card][1] != _suits[_places[2].card][3]) {
			return false;
		}
		if (_suits[_places[3].card][1] != _suits[_places[4].card][3]) {
			return false;
		}
		if (_suits[_places[4].card][1] != _suits[_places[5].card][3]) {
			return false;
		}
		if (_suits[_places[6].card][1] != _suits[_places[7].card][3]) {
			return false;
		}
		if (_suits[_places[7].card][1] != _suits[_places[8].card][3]) {
			return false;
		}
		if (_suits[_places[0].card][2] != _suits[_places[3].card][0]) {
			return false;
		}
		if (_suits[_places[3].card][2] != _suits[_places[6].card][0]) {
			return false;
		}
		if (_suits[_places[1].card][2] != _suits[_places[4].card][0]) {
			return false;
		}
		if (_suits[_places[4].card][2] != _suits[_places[7].card][0]) {
			return false;
		}
		if (_suits[_places[2].card][2] != _suits[_places[5].card][0]) {
			return false;
		}
		if (_suits[_places[5].card][2] != _suits[_places[8].card][0]) {
			return false;
		}
		return true;
	}
	
	protected override void DoFinalMove() {
		StartCoroutine(SetInPlaces());
	}

	/// <summary>
	/// The card index comes from the message table.
	/// </summary>
	void CardMouseDown(object paramHash) {
		int num = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable);
		if (lastCard == -1) {
			Sprt.SetColor(_cards[num], Color.gray);
			lastCard = num;
			SaveToConfig();
		} else {
			if (num != lastCard) {
				MoveCard(lastCard, num);
			} else {
				Sprt.SetColor(_cards[lastCard], Color.white);
			}
			lastCard = -1;
			SaveToConfig();
		}
	}

	/// <summary>
	/// Enables card 4 or card 6 for the named magic box; once both are enabled, the game-on action
	/// runs.
	/// </summary>
	void CheckCardName(object paramHash) {
		string magBox = _checkCard.GetWorkObject();
		switch (magBox) {
			case "MagicBox1":
				_cards[4].GetControl<BaseMasterInterfaceControl>().ChangeEnabled(true, false, false, true);
				windowControl.CallAction("MagicBox1Enable");
				break;
			case "MagicBox2":
				_cards[6].GetControl<BaseMasterInterfaceControl>().ChangeEnabled(true, false, false, true);
				windowControl.CallAction("MagicBox2Enable");
				break;
		}
		if (_cards[4].GetControl<BaseMasterInterfaceControl>().interfaceEnabled &&
		    _cards[6].GetControl<BaseMasterInterfaceControl>().interfaceEnabled) {
			windowControl.CallAction("Loc_25_GameOn");
		}
	}
}
