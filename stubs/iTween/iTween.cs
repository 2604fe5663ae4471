// Stand-in for iTween: MoveTo moves an object over time and sends its oncomplete message at each end.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear }
	public enum LoopType { none, loop, pingPong }

	// How far along the run is: 0 at the start, 1 at the end (a ping-pong run counts back to 0).
	public float percentage;
	[NonSerialized] Hashtable args;
	[NonSerialized] Vector3 start, end;
	[NonSerialized] float time = 1f, delay, runtime;
	[NonSerialized] LoopType loopType;
	[NonSerialized] bool started, reverse, isLocal;

	// Keys: position (Vector3, world space unless islocal), time, delay, easeType, loopType
	// ("none", "loop", "pingPong" or a LoopType), oncomplete, oncompleteparams, oncompletetarget.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween t = target.AddComponent<iTween>();
		t.args = args;
		if (args.Contains("time")) t.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) t.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("islocal")) t.isLocal = (bool)args["islocal"];
		if (args.Contains("loopType")) t.loopType = args["loopType"] is LoopType lt ? lt : (LoopType)Enum.Parse(typeof(LoopType), args["loopType"].ToString(), true);
		if (args.Contains("position")) t.end = (Vector3)args["position"];
	}

	Vector3 pos { get { return isLocal ? transform.localPosition : transform.position; } set { if (isLocal) transform.localPosition = value; else transform.position = value; } }

	void Update()
	{
		if (delay > 0f) { delay -= Time.deltaTime; return; }
		if (!started) { started = true; start = args.Contains("position") ? pos : end; if (!args.Contains("position")) end = start; }
		runtime += Time.deltaTime;
		float p = time > 0f ? Mathf.Clamp01(runtime / time) : 1f;
		percentage = reverse ? 1f - p : p;
		pos = Vector3.LerpUnclamped(start, end, percentage);
		if (p < 1f) return;
		// At an end: a ping-pong run turns round, a loop starts again, a single run is over.
		if (loopType == LoopType.pingPong) { reverse = !reverse; runtime = 0f; }
		else if (loopType == LoopType.loop) runtime = 0f;
		else Destroy(this);
		if (args.Contains("oncomplete"))
		{
			GameObject to = args["oncompletetarget"] as GameObject ?? gameObject;
			to.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}
}
