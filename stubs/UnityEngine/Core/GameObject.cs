// Stand-in for the Unity engine: GameObject (hierarchy, components, messages, blank placeholders).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps its components in a list whose first entry is the Transform; unlike Unity,
	/// GetComponent on a blank object made without a script list adds a missing concrete component
	/// rather than giving null.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal Transform tf;
		internal bool blank, keep, asset, active = true, listed;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Engine.building) { }
		// A scene object made with its scripts listed holds just those: GetComponent adds nothing to it.
		public GameObject(string name, params Type[] components) : this(name, Engine.building)
		{
			listed = true;
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool blank)
		{
			this.name = name;
			this.blank = blank;
			tf = new Transform { go = this };
			comps.Add(tf);
			Engine.roots.Add(this);
		}

		public Transform transform => tf;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is taken as a tag here, where Unity throws for a tag that is not defined.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (tf._parent == null ? !asset : tf._parent.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(tf is RectTransform)) tf.ReplaceWith(new RectTransform());
				return tf;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			if (blank) Serializer.Fill(c, this);
			if (c is MonoBehaviour m) Engine.Added(m);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		internal Component GetComponent(Type type)
		{
			foreach (var c in comps) if (!c.dead && type.IsInstanceOfType(c)) return c;
			if (blank && !listed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) return AddComponent(type);
			return null;
		}

		public static GameObject Find(string path) => Engine.Find(path, false);

		public void SendMessage(string method, object arg = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Deliver(method, arg) && options == SendMessageOptions.RequireReceiver) NoReceiver(method);
		}
		public void BroadcastMessage(string method, object arg = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool got = false;
			foreach (var g in Engine.Subtree(this).ToList()) got |= g.Deliver(method, arg);
			if (!got && options == SendMessageOptions.RequireReceiver) NoReceiver(method);
		}
		public void BroadcastMessage(string method, SendMessageOptions options) => BroadcastMessage(method, null, options);
		public void SendMessageUpwards(string method, object arg = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool got = false;
			for (var t = tf; t != null; t = t._parent) got |= t.go.Deliver(method, arg);
			if (!got && options == SendMessageOptions.RequireReceiver) NoReceiver(method);
		}
		void NoReceiver(string method) => Debug.LogError("SendMessage " + method + " has no receiver! (" + name + ")");

		internal bool Deliver(string method, object arg)
		{
			if (dead || !activeInHierarchy) return false;
			bool got = false;
			foreach (var m in comps.OfType<MonoBehaviour>().ToList())
			{
				var mi = Engine.Method(m.GetType(), method, arg);
				if (mi == null || m.dead) continue;
				got = true;
				var r = Engine.Invoke(m, mi, arg);
				if (r is System.Collections.IEnumerator e) m.StartCoroutine(e);
			}
			return got;
		}
	}

	public class Transform : Component, System.Collections.IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> kids = new List<Transform>();
		Vector3 _scale = new Vector3(1, 1, 1);
		Quaternion _rot = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get => _scale; set => _scale = value; }
		public Quaternion localRotation { get => _rot; set => _rot = value; }
		public Vector3 position
		{
			// Only parent positions are added, where Unity also applies parent rotation and scale.
			get => _parent == null ? localPosition : _parent.position + localPosition;
			set => localPosition = _parent == null ? value : value - _parent.position;
		}
		/// <summary>
		/// Same as localRotation here, where Unity's value includes the parents' rotations.
		/// </summary>
		public Quaternion rotation { get => _rot; set => _rot = value; }
		public Vector3 eulerAngles { get => _rot.eulerAngles; set => _rot = Quaternion.Euler(value); }
		/// <summary>
		/// Adds Euler angles, where Unity rotates about local axes by quaternion product.
		/// </summary>
		public void Rotate(Vector3 euler) => _rot = Quaternion.Euler(_rot.eulerAngles + euler);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

		public Transform parent { get => _parent; set => SetParent(value); }
		internal Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount => kids.Count;
		public Transform GetChild(int index) => kids[index];
		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place here, where Unity reorders the scene's roots.
			if (_parent == null) return;
			_parent.kids.Remove(this);
			_parent.kids.Insert(Math.Max(0, Math.Min(index, _parent.kids.Count)), this);
		}

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, _parent)) return;
			for (var t = p; t != null; t = t._parent) if (t == this) return;
			var world = position;
			bool was = go.activeInHierarchy, keep = root.go.keep;
			if (_parent != null) _parent.kids.Remove(this); else Engine.roots.Remove(go);
			_parent = p;
			if (p != null) p.kids.Add(this); else { Engine.roots.Add(go); go.keep = keep; }
			if (worldPositionStays) position = world;
			if (was != go.activeInHierarchy) Engine.ActiveChanged(go, !was);
		}

		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				var next = t.kids.FirstOrDefault(k => k.go.name == part);
				// A blank object makes the missing child here, where Unity's Find gives null.
				if (next == null && t.go.blank) next = Engine.MakeBlank(part, t);
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			for (int i = 0; i < kids.Count; i++) yield return kids[i];
		}

		internal void ReplaceWith(Transform n)
		{
			n.go = go; n._parent = _parent; n.kids = kids; n.localPosition = localPosition; n._scale = _scale; n._rot = _rot;
			foreach (var k in kids) k._parent = n;
			if (_parent != null) _parent.kids[_parent.kids.IndexOf(this)] = n;
			go.comps[go.comps.IndexOf(this)] = n;
			go.tf = n;
			dead = true;
		}
	}

	public class RectTransform : Transform
	{
		internal RectTransform() { }
		public Vector2 sizeDelta { get; set; }
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
	}
}
