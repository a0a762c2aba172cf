// Stand-in for the iTween plug-in: linear tweens of position, scale, punch, alpha, volume and camera fade run over frames, then the "oncomplete" message.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind { Move, Scale, Punch, Fade, Audio, CameraFade }

	static readonly List<iTween> running = new List<iTween>();
	static GameObject cameraFade;
	static float cameraFadeAmount;

	Kind kind;
	bool from, started;
	Hashtable args;
	float time, delay, elapsed;
	Vector3 start, end;

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }
	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }
	public static void ScaleFrom(GameObject target, Vector3 scale, float time) { Launch(target, Hash("scale", scale, "time", time), Kind.Scale, true); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.Punch, false); }
	public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade, false); }
	public static void FadeFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade, true); }
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Audio, false); }
	public static void CameraFadeTo(Hashtable args) { Launch(CameraFadeAdd(null, 0), args, Kind.CameraFade, false); }
	public static void CameraFadeFrom(Hashtable args) { Launch(CameraFadeAdd(null, 0), args, Kind.CameraFade, true); }

	public static GameObject CameraFadeAdd(Texture2D texture, int depth)
	{
		if (cameraFade == null) {
			cameraFade = new GameObject("iTween Camera Fade");
			cameraFadeAmount = 0f;
		}
		return cameraFade;
	}

	static void Launch(GameObject target, Hashtable args, Kind kind, bool from)
	{
		if (target == null) return;
		var tw = target.AddComponent<iTween>();
		tw.kind = kind;
		tw.from = from;
		tw.args = args;
		tw.time = Num(args, "time", 1f);
		tw.delay = Num(args, "delay", 0f);
		if (tw.delay <= 0f) tw.Begin();
	}

	static float Num(Hashtable args, string key, float fallback)
	{
		return args[key] != null ? Convert.ToSingle(args[key]) : fallback;
	}

	// Start values are taken when the delay ends; a newer tween of the same kind stops an older one.
	void Begin()
	{
		started = true;
		foreach (var other in running.ToArray())
			if (other == null || (other.gameObject == gameObject && other.kind == kind)) {
				running.Remove(other);
				if (other != null) Destroy(other);
			}
		running.Add(this);
		Vector3 cur = Get();
		Vector3 goal = Goal(cur);
		start = from ? goal : cur;
		end = from ? cur : goal;
		if (kind == Kind.Punch) end = goal;
		else Set(start);
	}

	Vector3 Goal(Vector3 cur)
	{
		switch (kind) {
		case Kind.Move: return Vec(args["position"], cur);
		case Kind.Scale: return Vec(args["scale"], cur);
		case Kind.Punch: return Vec(args["amount"], Vector3.zero);
		case Kind.Fade: return new Vector3(Num(args, "alpha", Num(args, "amount", 0f)), 0f, 0f);
		case Kind.Audio: return new Vector3(Num(args, "volume", cur.x), 0f, 0f);
		default: return new Vector3(Num(args, "amount", 0f), 0f, 0f);
		}
	}

	Vector3 Vec(object given, Vector3 cur)
	{
		if (given is Vector3) return (Vector3)given;
		return new Vector3(Num(args, "x", cur.x), Num(args, "y", cur.y), Num(args, "z", cur.z));
	}

	Vector3 Get()
	{
		switch (kind) {
		case Kind.Move: return transform.position;
		case Kind.Scale:
		case Kind.Punch: return transform.localScale;
		case Kind.Fade: return new Vector3(Color().a, 0f, 0f);
		case Kind.Audio: var a = GetComponent<AudioSource>(); return new Vector3(a != null ? a.volume : 0f, 0f, 0f);
		default: return new Vector3(cameraFadeAmount, 0f, 0f);
		}
	}

	void Set(Vector3 v)
	{
		switch (kind) {
		case Kind.Move: transform.position = v; break;
		case Kind.Scale:
		case Kind.Punch: transform.localScale = v; break;
		case Kind.Fade:
			Color c = Color();
			c.a = v.x;
			var sr = GetComponent<SpriteRenderer>();
			if (sr != null) sr.color = c;
			else if (GetComponent<Renderer>() != null) GetComponent<Renderer>().material.color = c;
			break;
		case Kind.Audio: var a = GetComponent<AudioSource>(); if (a != null) a.volume = v.x; break;
		default: cameraFadeAmount = v.x; break;
		}
	}

	Color Color()
	{
		var sr = GetComponent<SpriteRenderer>();
		if (sr != null) return sr.color;
		var r = GetComponent<Renderer>();
		return r != null ? r.material.color : UnityEngine.Color.white;
	}

	protected void Update()
	{
		elapsed += Time.deltaTime;
		if (!started) {
			if (elapsed < delay) return;
			Begin();
		}
		float t = time <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / time);
		if (kind == Kind.Punch) Set(start + end * ((float)Math.Sin(t * Math.PI * 3) * (1f - t)));
		else Set(Vector3.Lerp(start, end, t));
		if (t < 1f) return;
		running.Remove(this);
		Destroy(this);
		object name = args["oncomplete"];
		if (name == null) return;
		GameObject target = args["oncompletetarget"] as GameObject;
		if (ReferenceEquals(target, null)) target = gameObject;
		if (target != null) target.SendMessage(name.ToString(), args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}
}
