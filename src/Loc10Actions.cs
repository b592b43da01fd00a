/*
 * Runs a four-entry turn puzzle. Each TurnThis message raises one counter, and the counters must
 * reach 1, 3, 1, 2 in order while a needle shows progress. Turning an entry before all earlier
 * ones are complete, or past its target, zeroes the counters and calls the Reset10 action. The
 * overrides store the counters under "Turns", test them against the targets while moving the
 * needle, and send the needle to tick 7 on the final move.
 */
using UnityEngine;
using System.Collections;
using ObteRia;

public class Loc10Actions : MGActions
{
	[SerializeField]
	private ArrayList _turns = new ArrayList(4) { 0, 0, 0, 0 };
	[SerializeField]
	private readonly ArrayList _check = new ArrayList(4) { 1, 3, 1, 2 };

	// solve: [1, 3, 1, 2];

	private GameObject _strelka;
	private GameObject _strelkaAnchor;

	[SerializeField]
	private int _strelkaTick = 0;

	protected override void DoOnEnable()
	{
		Msg.AddListener(gameObject, "TurnThis", TurnThis);
	}

	protected override void DoOnDisable()
	{
		Msg.RemoveListener(gameObject, "TurnThis", TurnThis);
	}

	/// <summary>
	/// The anchor is placed at the needle, given local y 692 and made the needle's parent, so
	/// rotating the anchor swings the needle about that point; 135 degrees is tick 0.
	/// </summary>
	protected override void DoAwake()
	{
		base.timeBeforeLocationSolved = 0.5f;
		_strelka = BaseControl.FindChildGO(gameObject, "strelka", true);
		_strelkaAnchor = new GameObject("strelkaAnchor");
		_strelkaAnchor.transform.position = _strelka.transform.position;
		_strelkaAnchor.transform.parent = gameObject.transform;
		_strelkaAnchor.transform.localPosition = new Vector3(_strelkaAnchor.transform.localPosition.x, 692f, _strelkaAnchor.transform.localPosition.z);
		_strelka.transform.parent = _strelkaAnchor.transform;
		iTween.RotateTo(_strelkaAnchor, iTween.Hash("z", 135f, "time", 0f));
	}

	private IEnumerator Reset()
	{
		Msg.Call("StopInputAllow");

		for (int i = 0; i < 4; i++)
		{
			_turns[i] = 0;
		}

		StrelkaTo(0);

		SaveToConfig();

		yield return new WaitForSeconds(0.5f);

		windowControl.CallAction("Reset10");

	}

	/// <summary>
	/// Each tick is 31.3 degrees, and higher ticks give a more negative z. Jumps of more than one
	/// tick take 0.4 s per tick; for example, 0 to 3 takes 1.2 s. Fast mode sets the absolute angle
	/// 135 - tick*31.3 instead.
	/// </summary>
	private void StrelkaTo(int tick, bool fast = false)
	{
		float angle;

		// move
		float move = 0.5f;

		int diff = System.Math.Abs(tick - _strelkaTick);
		if (diff > 1)
		{
			move = move * diff * 0.8f;
		}

		if (!fast)
		{
			angle = (_strelkaTick - tick) * 31.3f;
			iTween.RotateAdd(_strelkaAnchor, iTween.Hash("z", angle, "EaseType", iTween.EaseType.easeInElastic, "time", move));
		}
		else
		{
			angle = 135f - tick * 31.3f;
			iTween.RotateTo(_strelkaAnchor, iTween.Hash("z", angle, "time", 0f));
		}

		_strelkaTick = tick;
	}

	protected override void DoSetFromConfig(Hashtable miniGameSaved)
	{
		if (miniGameSaved.Contains("Turns"))
		{
			_turns = miniGameSaved["Turns"] as ArrayList;
			// A missing or wrong-sized list is replaced by four zeros.
			if (_turns == null || _turns.Count != 4)
			{
				_turns = new ArrayList(4);
				for (int i = 0; i < 4; i++)
				{
					_turns.Add(0);
				}
			}
		}
	}

	protected override void DoSaveToConfig(Hashtable miniGameSaved)
	{
		if (miniGameSaved.Contains("Turns"))
		{
			miniGameSaved["Turns"] = _turns;
		}
		else
		{
			miniGameSaved.Add("Turns", _turns);
		}
	}

	/// <summary>
	/// The needle points at the sum of the matched counts plus the first unmatched count; for
	/// example, turns 1,2,0,0 give tick 3, and a full match gives tick 6.
	/// </summary>
	protected override bool DoCheckSolve()
	{
		int lastturn = 0;

		for (int i = 0; i < 4; i++)
		{
			if ((int)_turns[i] != (int)_check[i])
			{
				StrelkaTo(lastturn + (int)_turns[i]);
				return false;
			}
			lastturn += (int)_turns[i];
		}

		StrelkaTo(lastturn-1);
		return true;
	}

	protected override void DoFinalMove()
	{
		StrelkaTo(7, true);
	}

	// ReSharper disable once InconsistentNaming
	private void TurnThis(object paramHash)
	{
		// ind is one-based; zero or negative values are ignored.
		int ind = BaseActionsParser.ParseIntFromHash(paramHash as Hashtable);
		
		if (ind > 0)
		{
			// check ret
			for (int i = 0; i < ind - 1; i++)
			{
				if ((int)_turns[i] != (int)_check[i])
				{
					StartCoroutine(Reset());
					return;
				}
			}

			_turns[ind - 1] = (int)_turns[ind - 1] + 1;

			if ((int)_turns[ind - 1] > (int)_check[ind - 1])
			{
				StartCoroutine(Reset());
				return;
			}

			SaveToConfig();
			CheckSolve();
		}
	}
}
