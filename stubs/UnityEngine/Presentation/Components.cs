// Stand-in for the Unity engine: colliders, audio, animation and text assets (values stored and read back).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		internal static Vector3 WorldScale(Transform t)
		{
			Vector3 s = Vector3.one;
			for (; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
			return s;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
		public override Bounds bounds
		{
			get
			{
				Vector3 s = WorldScale(transform);
				return new Bounds(transform.position + Vector3.Scale(center, s), Vector3.Scale(size, s));
			}
		}
	}

	public class TextAsset : Object
	{
		public TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
		public override string ToString() => text;
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		/// <summary>
		/// Plays nothing; Unity would start the clip.
		/// </summary>
		public void Play() { }
	}

	public class Animator : Behaviour
	{
		internal Dictionary<string, object> parameters = new Dictionary<string, object>();
		internal string state;

		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
		public void SetInteger(string name, int value) => parameters[name] = value;
		/// <summary>
		/// Only records the state name; no animation runs or advances.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => state = stateName;
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => state = stateNameHash.ToString();
	}

	public class AnimationState
	{
		public string name { get; internal set; }
		public float length { get; internal set; }
	}

	public class Animation : Behaviour
	{
		internal Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		internal string playing;

		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState { name = name };
				return s;
			}
		}
		public bool Play(string animation) { playing = animation; return true; }
	}
}
