// Stand-in for the iTween tween library: a small working replacement of the calls src makes.
// A tween is an iTween component on its target; it runs on game time, lands exactly on its end
// value and removes itself when done or stopped.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, spring, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInQuart, easeInSine, easeOutSine, easeInOutSine, easeInElastic, easeOutElastic }
	public enum LoopType { none, pingPong }

	enum Kind { Move, Rotate, Scale, Value }

	Kind kind;
	Hashtable args;
	string tweenName;
	bool isLocal, stopped;
	float time, startTime;
	EaseType ease;
	LoopType loop;
	// Interpolation runs from -> to; at the end the value is set to end exactly.
	Vector3 from, to, end;
	// Move along a path: the points (current position first) and their running lengths.
	Vector3[] path;
	float[] pathLen;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween tw = Launch(target, args, Kind.Move);
		Vector3 cur = tw.isLocal ? target.transform.localPosition : target.transform.position;
		if (tw.args["path"] is Vector3[] p)
			tw.SetPath(cur, p);
		else
			tw.Set(cur, Axes(tw.args, tw.args["position"] is Vector3 v ? v : cur));
		tw.Begin();
	}

	// src uses MoveFrom only with a path: it runs the path backwards.
	public static void MoveFrom(GameObject target, Hashtable args)
	{
		Hashtable a = (Hashtable)args.Clone();
		if (a["path"] is Vector3[] p)
		{
			Vector3[] r = (Vector3[])p.Clone();
			Array.Reverse(r);
			a["path"] = r;
		}
		MoveTo(target, a);
	}

	// Adds amount (or x/y/z) to the local position; the objects src moves this way are unrotated.
	public static void MoveAdd(GameObject target, Hashtable args)
	{
		iTween tw = Launch(target, args, Kind.Move);
		tw.isLocal = true;
		Vector3 cur = target.transform.localPosition;
		tw.Set(cur, cur + Axes(tw.args, tw.args["amount"] is Vector3 v ? v : Vector3.zero));
		tw.Begin();
	}

	// Goes to absolute Euler angles (only the axes given) the short way round.
	public static void RotateTo(GameObject target, Hashtable args)
	{
		iTween tw = Launch(target, args, Kind.Rotate);
		Vector3 cur = tw.GetEuler();
		Vector3 dst = Axes(tw.args, cur);
		tw.Set(cur, dst);
		tw.to = cur + new Vector3(Wrap(dst.x - cur.x), Wrap(dst.y - cur.y), Wrap(dst.z - cur.z));
		tw.Begin();
	}

	public static void RotateAdd(GameObject target, Vector3 amount, float time)
	{
		RotateAdd(target, Hash("amount", amount, "time", time));
	}

	// Adds the full amount in degrees (not the shortest way).
	public static void RotateAdd(GameObject target, Hashtable args)
	{
		Rotate(target, args, 1f);
	}

	// Like RotateAdd, in revolutions.
	public static void RotateBy(GameObject target, Hashtable args)
	{
		Rotate(target, args, 360f);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		iTween tw = Launch(target, args, Kind.Scale);
		Vector3 cur = target.transform.localScale;
		tw.Set(cur, Axes(tw.args, tw.args["scale"] is Vector3 v ? v : cur));
		tw.Begin();
	}

	// Runs from -> to (numbers) and sends onupdate with the current value each frame.
	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tw = Launch(target, args, Kind.Value);
		tw.Set(new Vector3(F(tw.args["from"]), 0f, 0f), new Vector3(F(tw.args["to"]), 0f, 0f));
		tw.Begin();
	}

	// Stops every tween on target, leaving its values where they are.
	public static void Stop(GameObject target)
	{
		foreach (iTween tw in target.GetComponents<iTween>())
			tw.Kill();
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tw in target.GetComponents<iTween>())
			if (tw.tweenName == name)
				tw.Kill();
	}

	static void Rotate(GameObject target, Hashtable args, float unit)
	{
		iTween tw = Launch(target, args, Kind.Rotate);
		Vector3 cur = tw.GetEuler();
		tw.Set(cur, cur + Axes(tw.args, tw.args["amount"] is Vector3 v ? v : Vector3.zero) * unit);
		tw.Begin();
	}

	// Adds the component; the newest tween of a kind replaces older ones of that kind on target.
	static iTween Launch(GameObject target, Hashtable args, Kind kind)
	{
		Hashtable a = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.kind == kind)
				old.Kill();
		iTween tw = target.AddComponent<iTween>();
		tw.kind = kind;
		tw.args = a;
		tw.tweenName = a["name"] as string;
		tw.isLocal = a["islocal"] is bool b && b;
		tw.time = a.ContainsKey("time") ? F(a["time"]) : 1f;
		object e = a["easetype"];
		tw.ease = e is string s ? (EaseType)Enum.Parse(typeof(EaseType), s, true) : e is EaseType et ? et : EaseType.linear;
		tw.loop = a["looptype"] is LoopType l ? l : LoopType.none;
		tw.startTime = Time.time;
		return tw;
	}

	static float F(object o)
	{
		return Convert.ToSingle(o);
	}

	static Vector3 Axes(Hashtable a, Vector3 v)
	{
		if (a.ContainsKey("x")) v.x = F(a["x"]);
		if (a.ContainsKey("y")) v.y = F(a["y"]);
		if (a.ContainsKey("z")) v.z = F(a["z"]);
		return v;
	}

	static float Wrap(float d)
	{
		d %= 360f;
		return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
	}

	void Set(Vector3 start, Vector3 target)
	{
		from = start;
		to = end = target;
	}

	void SetPath(Vector3 start, Vector3[] nodes)
	{
		path = new Vector3[nodes.Length + 1];
		path[0] = start;
		nodes.CopyTo(path, 1);
		pathLen = new float[path.Length];
		for (int i = 1; i < path.Length; i++)
			pathLen[i] = pathLen[i - 1] + (path[i] - path[i - 1]).magnitude;
		Set(start, path[path.Length - 1]);
	}

	// A time of 0 lands on the end value at once.
	void Begin()
	{
		if (time <= 0f)
			Step();
	}

	void Kill()
	{
		stopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (!stopped)
			Step();
	}

	void Step()
	{
		// A small margin so a tween of t seconds is done by the frame a WaitForSeconds(t) started with it resumes.
		bool done = time <= 0f || Time.time >= startTime + time - 0.0001f;
		Apply(done ? 1f : Ease(ease, (Time.time - startTime) / time));
		if (!done)
			return;
		if (loop == LoopType.pingPong)
		{
			Vector3 s = from;
			from = end;
			to = end = s;
			if (path != null)
			{
				Array.Reverse(path);
				for (int i = 1; i < path.Length; i++)
					pathLen[i] = pathLen[i - 1] + (path[i] - path[i - 1]).magnitude;
			}
			startTime += time;
			return;
		}
		stopped = true;
		Destroy(this);
		Send("oncomplete", args["oncompleteparams"]);
	}

	void Apply(float f)
	{
		Vector3 v = f >= 1f ? end : path != null ? OnPath(f) : from + (to - from) * f;
		Transform t = transform;
		switch (kind)
		{
			case Kind.Move:
				if (isLocal) t.localPosition = v; else t.position = v;
				break;
			case Kind.Rotate:
				if (isLocal) t.localEulerAngles = v; else t.eulerAngles = v;
				break;
			case Kind.Scale:
				t.localScale = v;
				break;
		}
		// ValueTo hands over the current value (SendMessage converts it to the receiver's parameter type).
		if (kind == Kind.Value)
			Send("onupdate", v.x);
	}

	Vector3 OnPath(float f)
	{
		float d = f * pathLen[path.Length - 1];
		int i = 1;
		while (i < path.Length - 1 && pathLen[i] < d)
			i++;
		float seg = pathLen[i] - pathLen[i - 1];
		return seg <= 0f ? path[i] : path[i - 1] + (path[i] - path[i - 1]) * ((d - pathLen[i - 1]) / seg);
	}

	Vector3 GetEuler()
	{
		return isLocal ? transform.localEulerAngles : transform.eulerAngles;
	}

	// Calls the named callback through SendMessage on its target (default: the tweened object).
	void Send(string key, object param)
	{
		string method = args[key] as string;
		if (method == null)
			return;
		GameObject target = args[key + "target"] as GameObject ?? gameObject;
		if (target == null)
			return;
		if (param == null)
			target.SendMessage(method);
		else
			target.SendMessage(method, param);
	}

	static float Ease(EaseType e, float t)
	{
		const float PI = (float)Math.PI;
		switch (e)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeInQuart: return t * t * t * t;
			case EaseType.easeInSine: return 1f - (float)Math.Cos(t * PI / 2f);
			case EaseType.easeOutSine: return (float)Math.Sin(t * PI / 2f);
			case EaseType.easeInOutSine: return (1f - (float)Math.Cos(t * PI)) / 2f;
			// Damped waves that overshoot and settle exactly on 1 at t = 1.
			case EaseType.easeOutElastic: return 1f - (float)(Math.Pow(2, -10 * t) * Math.Cos(t * 6.5 * PI));
			case EaseType.easeInElastic: return (float)(Math.Pow(2, -10 * (1 - t)) * Math.Cos((1 - t) * 6.5 * PI));
			case EaseType.spring: return 1f - (float)(Math.Exp(-6 * t) * Math.Cos(t * 4.5 * PI));
			default: return t;
		}
	}
}
