// Stand-in for the iTween plug-in: tweens run over frames by Time.deltaTime, each as an iTween
// component added to the tweened object that removes itself when done. Keys are read without
// regard to case. Callbacks (onstart, onupdate, oncomplete) are sent by method name to their
// "...target" object (the tweened object by default) with their "...params"; a ValueTo's onupdate
// gets the current value instead, an int when from/to are ints.
using UnityEngine;
using System;
using System.Collections;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeOutExpo,
	}

	public enum LoopType
	{
		none,
		loop,
	}

	enum Kind { Move, Rotate, Scale, ScaleFrom, Shake, Value }

	Kind kind;
	Hashtable args;
	float time, elapsed;
	bool isLocal, isInt;
	EaseType easeType;
	LoopType loopType;
	Vector3 start, end;
	Quaternion startRot, endRot;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	// 実機のような準備は要らないので何もしない
	public static void Init(GameObject target)
	{
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move); }

	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale); }

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, Hash("scale", scale, "time", time), Kind.Scale);
	}

	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleFrom); }

	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake); }

	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }

	// その物体のトゥイーンを、完了の呼び出しなしで終える
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) {
			tween.End();
		}
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
	}

	void Start()
	{
		// Only "time" sets the length here: a "delay" or "speed" key is ignored, so the tween
		// starts on its first frame, unlike iTween, which waits out the delay and works the time
		// out from the speed when one is given.
		time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		easeType = (EaseType)ReadEnum("easetype", typeof(EaseType), EaseType.easeOutExpo);
		loopType = (LoopType)ReadEnum("looptype", typeof(LoopType), LoopType.none);
		switch (kind) {
		case Kind.Move:
			start = Position;
			end = Target(start, "position");
			break;
		case Kind.Rotate:
			startRot = isLocal ? transform.localRotation : transform.rotation;
			endRot = Quaternion.Euler(Target(isLocal ? transform.localEulerAngles : transform.eulerAngles, "rotation"));
			break;
		case Kind.Scale:
			start = transform.localScale;
			end = Target(start, "scale");
			break;
		case Kind.ScaleFrom:
			end = transform.localScale;
			start = Target(end, "scale");
			transform.localScale = start;
			break;
		case Kind.Shake:
			start = Position;
			end = Target(Vector3.zero, "amount");
			break;
		case Kind.Value:
			isInt = args["from"] is int;
			start = new Vector3(Convert.ToSingle(args["from"]), 0, 0);
			end = new Vector3(Convert.ToSingle(args["to"]), 0, 0);
			break;
		}
		Fire("onstart", args["onstartparams"]);
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < time) {
			Apply(Ease(elapsed / time), false);
			return;
		}
		// 最後のフレームは目標値ちょうどにする
		Apply(1f, true);
		if (loopType == LoopType.loop) {
			elapsed = 0f;
			return;
		}
		Fire("oncomplete", args["oncompleteparams"]);
		End();
	}

	void Apply(float t, bool isLast)
	{
		Vector3 v = isLast ? end : Vector3.Lerp(start, end, t);
		switch (kind) {
		case Kind.Move:
			Position = v;
			break;
		case Kind.Rotate:
			Quaternion q = isLast ? endRot : Quaternion.Slerp(startRot, endRot, t);
			if (isLocal) {
				transform.localRotation = q;
			} else {
				transform.rotation = q;
			}
			break;
		case Kind.Scale:
		case Kind.ScaleFrom:
			transform.localScale = v;
			break;
		case Kind.Shake:
			// 揺れ幅は時間とともに小さくなり、最後に元の位置へ戻る
			float rest = isLast ? 0f : 1f - t;
			Position = start + new Vector3(end.x * UnityEngine.Random.Range(-1f, 1f), end.y * UnityEngine.Random.Range(-1f, 1f), end.z * UnityEngine.Random.Range(-1f, 1f)) * rest;
			break;
		}
		if (kind != Kind.Value) {
			Fire("onupdate", args["onupdateparams"]);
		} else if (isLast) {
			Fire("onupdate", args["to"]);
		} else {
			Fire("onupdate", isInt ? (object)Mathf.RoundToInt(v.x) : v.x);
		}
	}

	float Ease(float t)
	{
		if (easeType == EaseType.linear) {
			return t;
		}
		return 1f - Mathf.Pow(2f, -10f * t);
	}

	// "position"などのVector3を基に、"x" "y" "z"で与えられた成分を置き換える
	Vector3 Target(Vector3 current, string key)
	{
		// The value is cast straight to Vector3, so a Transform given under "position", "rotation"
		// or "scale" throws InvalidCastException here, unlike iTween, which takes the Transform's
		// own position, rotation or scale.
		Vector3 v = args.ContainsKey(key) ? (Vector3)args[key] : current;
		if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	object ReadEnum(string key, Type type, object defaultValue)
	{
		object value = args[key];
		if (value is string) {
			return Enum.Parse(type, (string)value, true);
		}
		return value ?? defaultValue;
	}

	Vector3 Position
	{
		get { return isLocal ? transform.localPosition : transform.position; }
		set {
			if (isLocal) {
				transform.localPosition = value;
			} else {
				transform.position = value;
			}
		}
	}

	void Fire(string key, object param)
	{
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method)) {
			return;
		}
		GameObject target = args[key + "target"] as GameObject;
		if (!args.ContainsKey(key + "target")) {
			target = gameObject;
		}
		if (target != null) {
			target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
		}
	}

	void End()
	{
		enabled = false;
		Destroy(this);
	}
}
