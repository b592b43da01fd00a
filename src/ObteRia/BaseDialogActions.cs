using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObteRia;

/// <summary>
/// Face overlay parts of a speaking character; index 0 of each list stands for "no overlay".
/// </summary>
public class PersAnim
{
	public List<GameObject> brows = new List<GameObject>();
	public List<GameObject> eyes = new List<GameObject>();
	public List<GameObject> mouth = new List<GameObject>();
	public int talkMouth;	// mouth part shown in turn with none while talking
}

/// <summary>
/// Base of the actions of a dialogue window: the Console sends it StopTalk and TalkMessage
/// {DialogTime} for every line; the character then moves its mouth for that time.
/// </summary>
public class BaseDialogActions : MonoBehaviour
{
	public float talkStep = 0.15f;

	protected PersAnim persAnim;

	protected void OnEnable()
	{
		Msg.AddListener(gameObject, "StopTalk", StopAll);
		Msg.AddListener(gameObject, "TalkMessage", TalkMessage);
	}

	protected void OnDisable()
	{
		Msg.RemoveListener(gameObject, "StopTalk", StopAll);
		Msg.RemoveListener(gameObject, "TalkMessage", TalkMessage);
	}

	/// <summary>
	/// Called from the subclass's Awake.
	/// </summary>
	protected void Init()
	{
		persAnim = new PersAnim();
		CollectAnimationPart();
	}

	protected static GameObject FindChildGO(GameObject parent, string path, bool logIfMissing = true)
	{
		return BaseControl.FindChildGO(parent, path, logIfMissing);
	}

	protected virtual void CollectAnimationPart()
	{
	}

	void TalkMessage(object paramHash)
	{
		Hashtable hash = paramHash as Hashtable;
		if (hash != null)
		{
			StartCoroutine("MessageCor", (float)hash["DialogTime"]);
		}
	}

	protected virtual IEnumerator MessageCor(float tm)
	{
		yield return StartCoroutine("TalkCor", tm);
	}

	/// <summary>
	/// The mouth opens and closes for tm seconds.
	/// </summary>
	protected IEnumerator TalkCor(float tm)
	{
		int step = 0;
		for (float end = Time.time + tm; Time.time < end; step++)
		{
			SetAnimPart(persAnim.mouth, step % 2 == 0 ? persAnim.talkMouth : 0);
			yield return new WaitForSeconds(talkStep);
		}
		SetAnimPart(persAnim.mouth, 0);
	}

	protected virtual void StopAll(object paramHash)
	{
		StopCoroutine("MessageCor");
		StopCoroutine("TalkCor");
	}

	/// <summary>
	/// Shows the given brows, eyes and mouth parts; talkMouth is the mouth part used while talking.
	/// </summary>
	protected void SetPersAnim(PersAnim anim, int brows, int eyes, int mouth, int talkMouth)
	{
		SetAnimPart(anim.brows, brows);
		SetAnimPart(anim.eyes, eyes);
		SetAnimPart(anim.mouth, mouth);
		anim.talkMouth = talkMouth;
	}

	/// <summary>
	/// Shows part [index] and hides the others.
	/// </summary>
	protected void SetAnimPart(List<GameObject> part, int index)
	{
		for (int i = 0; i < part.Count; i++)
		{
			if (part[i] != null && part[i].renderer != null)
			{
				part[i].renderer.enabled = i == index;
			}
		}
	}
}
