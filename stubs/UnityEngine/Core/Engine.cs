// Stand-in for the Unity engine: the player loop (messages, coroutines, deferred destroys, scene loads).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static bool building;
		static readonly List<MonoBehaviour> toWake = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();
		internal static readonly List<Coroutine> running = new List<Coroutine>();
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static int sceneIndex = -1, frame;
		internal static AsyncOperation pendingLoad;
		static int pendingScene = -1;
		internal static bool quitting, focusSent;
		static readonly object Next = new object();

		// ---- hierarchy ----
		internal static IEnumerable<GameObject> Subtree(GameObject g)
		{
			yield return g;
			foreach (var k in g.tf.kids.ToList()) foreach (var d in Subtree(k.go)) yield return d;
		}
		internal static IEnumerable<GameObject> AllObjects() => roots.ToList().SelectMany(Subtree);

		internal static Transform MakeBlank(string name, Transform parent)
		{
			var g = new GameObject(name, true);
			g.transform.SetParent(parent, false);
			return g.transform;
		}

		internal static GameObject Find(string path, bool inactive)
		{
			var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			foreach (var r in roots.ToList())
				if (r.name == parts[0] && (inactive || r.activeSelf) && Walk(r, parts, inactive) is GameObject g) return g;
			if (path.StartsWith("/")) return null;
			foreach (var o in AllObjects())
				if (o.name == parts[0] && (inactive || o.activeInHierarchy) && Walk(o, parts, inactive) is GameObject g) return g;
			return null;
		}
		static GameObject Walk(GameObject g, string[] parts, bool inactive)
		{
			var t = g.transform;
			for (int i = 1; i < parts.Length && t != null; i++)
			{
				// If no child has the exact name, a segment such as "name#n" falls back to the
				// n-th active sibling of that name. Unity reads '#' as an ordinary character of
				// the name.
				var next = t.kids.FirstOrDefault(k => k.go.name == parts[i] && (inactive || k.go.active)) ?? Nth(t, parts[i], inactive);
				// When a blank object has no child of that name at all, this stub creates an empty
				// one and carries on down the path. Unity's GameObject.Find never creates objects
				// and gives null for a missing child.
				if (next == null && t.go.blank && !t.kids.Any(k => k.go.name == parts[i])) next = MakeBlank(parts[i], t);
				t = next;
			}
			return t?.go;
		}
		// "name#n": the n-th (from 1) child of that name, among siblings that share it (e.g. cards).
		static Transform Nth(Transform t, string part, bool inactive)
		{
			int hash = part.LastIndexOf('#');
			return hash > 0 && int.TryParse(part.Substring(hash + 1), out int n)
				? t.kids.Where(k => k.go.name == part.Substring(0, hash) && (inactive || k.go.active)).ElementAtOrDefault(n - 1) : null;
		}

		// ---- messages ----
		internal static MethodInfo[] Methods(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			if (methods.TryGetValue(key, out var found)) return found;
			found = new MethodInfo[0];
			for (var t = type; t != null && t != typeof(MonoBehaviour) && found.Length == 0; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name).ToArray();
			return methods[key] = found;
		}
		internal static MethodInfo Method(Type type, string name, object arg = null)
		{
			var all = Methods(type, name);
			int want = arg == null ? 0 : 1;
			return all.FirstOrDefault(m => m.GetParameters().Length == want) ?? all.FirstOrDefault(m => m.GetParameters().Count(p => !p.IsOptional) <= 1);
		}
		internal static object Invoke(object target, MethodInfo m, object arg)
		{
			var ps = m.GetParameters();
			var args = ps.Select((p, i) => i == 0 ? arg : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}
		internal static object Message(MonoBehaviour m, string name, object arg = null)
		{
			var mi = Method(m.GetType(), name, arg);
			if (mi == null || m.dead) return null;
			var r = Invoke(m, mi, arg);
			if (r is IEnumerator e) m.StartCoroutine(e);
			return r;
		}

		// ---- life cycle ----
		internal static void Added(MonoBehaviour m)
		{
			if (building) toWake.Add(m);
			else if (m.go.activeInHierarchy) Wake(m);
		}
		static void Wake(MonoBehaviour m)
		{
			if (m.awoken || m.dead) return;
			m.awoken = true;
			Message(m, "Awake");
			if (m.enabled && !m.dead && m.go.activeInHierarchy) Message(m, "OnEnable");
		}
		internal static void ActiveChanged(GameObject g, bool nowActive)
		{
			if (building) return;
			foreach (var o in ActiveSubtree(g))
				foreach (var m in o.comps.OfType<MonoBehaviour>().ToList())
				{
					if (!nowActive) { StopCoroutines(m); if (m.awoken && m.enabled) Message(m, "OnDisable"); }
					else if (!m.awoken) Wake(m);
					else if (m.enabled) Message(m, "OnEnable");
				}
		}
		static IEnumerable<GameObject> ActiveSubtree(GameObject g)
		{
			yield return g;
			foreach (var k in g.tf.kids.ToList()) if (k.go.active) foreach (var d in ActiveSubtree(k.go)) yield return d;
		}
		static List<MonoBehaviour> Live() =>
			AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToList();
		static void Each(string message, object arg = null)
		{
			foreach (var m in Live()) if (!m.dead && m.started && m.isActiveAndEnabled) Message(m, message, arg);
		}

		static void StartNew()
		{
			foreach (var m in Live())
				if (!m.dead && m.awoken && !m.started && m.isActiveAndEnabled) { m.started = true; Message(m, "Start"); }
		}

		internal static void Frame(float dt)
		{
			Time.Advance(dt);
			frame++;
			StartNew();
			// OnApplicationFocus(true) goes out once, on the first frame, and false is never sent.
			// Unity sends this message each time the application gains or loses focus.
			if (!focusSent) { focusSent = true; Each("OnApplicationFocus", true); }
			// FixedUpdate runs exactly once per frame here, whatever dt is. Unity runs it zero or
			// more times per frame to keep a fixed timestep.
			Each("FixedUpdate");
			Each("Update");
			// Scripts enabled during Update start right after it, before the coroutines and the end of the frame, as in Unity.
			StartNew();
			StepAll(false);
			// Destroyed after the update loop, before the GUI and the end-of-frame coroutines, as in Unity.
			var due = doomed.Where(d => d.Value <= Time.time).ToList();
			foreach (var d in due) { doomed.Remove(d); DestroyNow(d.Key); }
			GUI.drawn.Clear();
			Each("OnGUI");
			StepAll(true);
			Input.down = KeyCode.None;
			GUI.press = null;
			if (pendingScene >= 0 && (pendingLoad == null || pendingLoad.allowSceneActivation)) LoadNow(pendingScene);
			if (quitting) { quitting = false; foreach (var m in Live()) Message(m, "OnApplicationQuit"); }
		}

		// ---- coroutines ----
		internal static void Step(Coroutine c)
		{
			c.frame = frame;
			c.wait = null;
			while (c.stack.Count > 0)
			{
				var e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { Debug.LogException(x); break; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); continue; }
				var cur = e.Current;
				if (cur is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.wait = cur ?? Next;
				if (cur is WaitForSeconds w) c.until = Time.time + w.seconds;
				return;
			}
			Stop(c);
		}
		static void Stop(Coroutine c)
		{
			c.done = true;
			c.stack.Clear();
			running.Remove(c);
		}
		static void StopCoroutines(MonoBehaviour m) { foreach (var c in running.Where(c => c.owner == m).ToList()) Stop(c); }
		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || c.frame == frame) return false;
			switch (c.wait)
			{
				case WaitForSeconds _: return Time.time >= c.until;
				case WWW w: return w.isDone;
				case Coroutine k: return k.done;
				case AsyncOperation a: return a.isDone;
				default: return true;
			}
		}
		static void StepAll(bool endOfFrame)
		{
			foreach (var c in running.ToList())
				if (c.owner.dead || !c.owner.go.activeInHierarchy) Stop(c);
				else if (!c.done && Ready(c, endOfFrame)) Step(c);
		}

		// ---- destroy ----
		internal static void DestroyLater(Object o, float delay) => doomed.Add(new KeyValuePair<Object, float>(o, Time.time + delay));
		internal static void DestroyNow(Object o)
		{
			if (o.dead) return;
			if (o is Transform) { Debug.LogError("Can't destroy Transform component of '" + o.name + "'."); return; }
			if (o is GameObject g)
			{
				var t = g.tf;
				if (t._parent != null) t._parent.kids.Remove(t); else roots.Remove(g);
				foreach (var x in Subtree(g).ToList())
				{
					foreach (var c in x.comps.ToList()) Kill(c, true);
					x.dead = true;
				}
			}
			else if (o is Component c) { c.go.comps.Remove(c); Kill(c, true); }
			else o.dead = true;
		}
		static void Kill(Component c, bool messages)
		{
			if (c is MonoBehaviour m)
			{
				StopCoroutines(m);
				if (messages && m.awoken)
				{
					if (m.enabled && m.go.activeInHierarchy) Message(m, "OnDisable");
					Message(m, "OnDestroy");
				}
			}
			c.dead = true;
		}

		// ---- scenes ----
		internal static int SceneIndex(string name) => scenes.FindIndex(s => s.Key == name);
		internal static AsyncOperation RequestLoad(int index)
		{
			if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene " + index + " couldn't be loaded: not in the scene table."); return null; }
			pendingScene = index;
			return pendingLoad = new AsyncOperation();
		}
		internal static void LoadNow(int index, bool first = false)
		{
			var op = pendingLoad;
			pendingScene = -1;
			pendingLoad = null;
			foreach (var r in roots.Where(r => !r.keep).ToList()) DestroyNow(r);
			sceneIndex = index;
			Time.levelStart = Time.time;
			building = true;
			try { scenes[index].Value(); }
			finally { building = false; }
			var wake = toWake.ToList();
			toWake.Clear();
			foreach (var m in wake) if (!m.dead && m.go.activeInHierarchy) Wake(m);
			if (!first) foreach (var m in Live()) if (m.awoken && m.isActiveAndEnabled) Message(m, "OnLevelWasLoaded", index);
			if (op != null) op.loaded = true;
		}

		internal static void Reset()
		{
			foreach (var g in AllObjects().ToList()) { foreach (var c in g.comps) Kill(c, false); g.dead = true; }
			roots.Clear(); toWake.Clear(); doomed.Clear(); running.Clear();
			pendingScene = sceneIndex = -1; pendingLoad = null; frame = 0;
			quitting = focusSent = building = false;
			Resources.cache.Clear();
			Time.Reset();
		}

		// ---- Instantiate ----
		internal static Object Clone(Object o)
		{
			if (o is null || o.dead) throw new ArgumentException("The Object you want to instantiate is null.");
			var g = o as GameObject ?? (o as Component)?.go;
			if (g == null) { var copy = (Object)Activator.CreateInstance(o.GetType(), true); Serializer.CopyFields(o, copy, null); copy.name = o.name + "(Clone)"; return copy; }
			var map = new Dictionary<Object, Object>();
			var made = new List<MonoBehaviour>();
			var root = CloneTree(g, null, map);
			foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) { Serializer.CopyFields(c, kv.Value, map); if (kv.Value is MonoBehaviour m) made.Add(m); }
			root.name = g.name + "(Clone)";
			root.transform.localPosition = g.transform.position;
			foreach (var m in made) Added(m);
			return map[o];
		}
		static GameObject CloneTree(GameObject g, Transform parent, Dictionary<Object, Object> map)
		{
			var n = new GameObject(g.name, g.blank) { tag = g.tag, active = g.active };
			if (parent != null) n.transform.SetParent(parent, false);
			if (g.tf is RectTransform r) { n.tf.ReplaceWith(new RectTransform()); ((RectTransform)n.tf).sizeDelta = r.sizeDelta; }
			n.tf.localPosition = g.tf.localPosition; n.tf.localRotation = g.tf.localRotation; n.tf.localScale = g.tf.localScale;
			map[g] = n; map[g.tf] = n.tf;
			foreach (var c in g.comps)
				if (!(c is Transform) && !c.dead)
				{
					var k = (Component)Activator.CreateInstance(c.GetType(), true);
					k.go = n;
					n.comps.Add(k);
					map[c] = k;
				}
			foreach (var k in g.tf.kids) CloneTree(k.go, n.tf, map);
			return n;
		}

		internal static Type FindType(string name) =>
			AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
				.FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && (t.Name == name || t.FullName == name));
	}
}
