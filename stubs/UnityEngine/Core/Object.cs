// Stand-in for the Unity engine: Object (null semantics, Instantiate, Destroy), Component, Behaviour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Base for engine objects with ids from a static counter; a destroyed object equals null and
	/// converts to false, as in Unity, and Instantiate and Destroy go through the engine.
	/// </summary>
	public class Object
	{
		static int lastId;
		readonly int id = ++lastId;
		internal bool dead;
		string _name = "";

		public virtual string name { get => _name; set => _name = value ?? ""; }
		public int GetInstanceID() => id;
		public override int GetHashCode() => id;
		public override bool Equals(object o) => o is Object x ? this == x : o == null && dead;
		public override string ToString() => name + " (" + GetType().Name + ")";

		static bool Gone(Object o) => o is null || o.dead;
		public static bool operator ==(Object a, Object b) => Gone(a) || Gone(b) ? Gone(a) && Gone(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Gone(o);

		public static Object Instantiate(Object o) => Engine.Clone(o);
		public static Object Instantiate(Object o, Vector3 position, Quaternion rotation)
		{
			var c = Engine.Clone(o);
			var t = c is GameObject g ? g.transform : (c as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return c;
		}
		public static T Instantiate<T>(T o) where T : Object => (T)Instantiate((Object)o);
		public static T Instantiate<T>(T o, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)o, position, rotation);

		public static void Destroy(Object o) => Destroy(o, 0f);
		public static void Destroy(Object o, float delay) { if (!Gone(o)) Engine.DestroyLater(o, delay); }
		public static void DestroyImmediate(Object o) { if (!Gone(o)) Engine.DestroyNow(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			var g = o as GameObject ?? (o as Component)?.gameObject;
			// Marks the root of the object's hierarchy, where Unity applies DontDestroyOnLoad only
			// to root objects.
			if (g != null) g.transform.root.gameObject.keep = true;
		}
		public static T[] FindObjectsOfType<T>() where T : Object =>
			Engine.AllObjects().SelectMany(g => g.comps).Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToArray();
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go.name; set => go.name = value; }

		public T GetComponent<T>() => go.GetComponent<T>();
		// The first T on this object or up its parents (none is added).
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
				foreach (var c in t.go.comps) if (!c.dead && c is T found) return found;
			return default(T);
		}

		public void SendMessage(string method, object arg = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(method, arg, options);
		public void BroadcastMessage(string method, object arg = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(method, arg, options);
		public void BroadcastMessage(string method, SendMessageOptions options) => go.BroadcastMessage(method, null, options);
		public void SendMessageUpwards(string method, object arg = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(method, arg, options);

		// Hooks for the Host API, overridden by the presentation types.
		internal virtual string HostText => null;
		internal virtual bool HostTap() => false;
		internal virtual bool HostType(string text) => false;
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour m && go != null && go.activeInHierarchy && m.awoken)
					Engine.Message(m, value ? "OnEnable" : "OnDisable");
			}
		}
		public bool isActiveAndEnabled => _enabled && go != null && go.activeInHierarchy;
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
