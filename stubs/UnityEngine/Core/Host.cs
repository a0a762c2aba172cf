// Stand-in for the Unity engine: the host's part (scene table, frames, pointer and text input, screen dump).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Host
	{
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool Quitted { get; internal set; }

		public static void AddScene(string name, Action build)
		{
			int i = Engine.SceneIndex(name);
			var entry = new KeyValuePair<string, Action>(name, build);
			if (i >= 0) Engine.scenes[i] = entry; else Engine.scenes.Add(entry);
		}

		// A call that a prefab wires to an event: the method of a scene or prefab object with that object argument.
		public static void Wire<T>(Events.UnityEventBase ev, Events.UnityAction<T> call, T argument) where T : Object =>
			ev.wired.Add(new KeyValuePair<MethodInfo, Object[]>(call.Method, new Object[] { (Object)call.Target, argument }));

		public static void Start(string firstScene)
		{
			int i = Engine.SceneIndex(firstScene);
			if (i < 0) throw new ArgumentException("Scene '" + firstScene + "' is not in the scene table.");
			Engine.LoadNow(i, true);
		}

		public static void Frame(float deltaTime) => Engine.Frame(deltaTime);

		public static void RunFor(float seconds) => RunUntil(() => false, seconds);

		public static bool RunUntil(Func<bool> done, float timeoutSeconds)
		{
			const double step = 1.0 / 30;
			var clock = Stopwatch.StartNew();
			double last = -step;
			while (true)
			{
				if (done()) return true;
				double now = clock.Elapsed.TotalSeconds;
				if (now >= timeoutSeconds) return false;
				Frame((float)(now - last));
				last = now;
				int wait = (int)((now + step - clock.Elapsed.TotalSeconds) * 1000);
				if (wait > 0) Thread.Sleep(wait);
			}
		}

		static GameObject Resolve(string path) => Engine.Find(path, false) ?? Engine.Find(path, true);

		// A pointer click: down, up and click handlers (each found upwards from the object, as the event
		// system does), the OnMouse messages, and Button/Toggle.
		public static bool Tap(string path)
		{
			var g = Resolve(path);
			if (g == null || !g.activeInHierarchy) { Console.WriteLine("tap: " + path + (g == null ? " not found" : " is inactive")); return false; }
			Input.mousePosition = ScreenPoint(g);
			var ev = new PointerEventData();
			bool any = Pointer<IPointerDownHandler>(g, h => h.OnPointerDown(ev));
			any |= g.Deliver("OnMouseDown", null);
			any |= Pointer<IPointerUpHandler>(g, h => h.OnPointerUp(ev));
			any |= g.Deliver("OnMouseUp", null);
			any |= g.Deliver("OnMouseUpAsButton", null);
			for (var t = g.transform; t != null; t = t._parent)
			{
				var hit = t.go.comps.Where(c => Live(c) && (c is IPointerClickHandler || Overrides(c, "HostTap"))).ToList();
				if (hit.Count == 0) continue;
				foreach (var c in hit) { if (c is IPointerClickHandler h) h.OnPointerClick(ev); else c.HostTap(); }
				return true;
			}
			return any;
		}
		// The pointer over that object, as the main camera sees it.
		static Vector3 ScreenPoint(GameObject g)
		{
			var cam = Camera.main;
			if (cam == null) return Input.mousePosition;
			float unit = Screen.height / (cam.orthographicSize * 2f);
			Vector3 p = g.transform.position, c = cam.transform.position;
			return new Vector3((p.x - c.x) * unit + Screen.width / 2f, (p.y - c.y) * unit + Screen.height / 2f, 0f);
		}

		// A press on one object, the pointer moved onto another in frames and released there: the pressed
		// object gets the down, drag and up handlers and OnMouse messages, as the event system sends them.
		public static bool Drag(string from, string to)
		{
			GameObject g = Resolve(from), target = Resolve(to);
			if (g == null || target == null || !g.activeInHierarchy) { Console.WriteLine("drag: " + (g == null || !g.activeInHierarchy ? from : to) + " not found or inactive"); return false; }
			Vector3 a = ScreenPoint(g), b = ScreenPoint(target);
			var ev = new PointerEventData();
			Input.mousePosition = a;
			Pointer<IPointerDownHandler>(g, h => h.OnPointerDown(ev));
			g.Deliver("OnMouseDown", null);
			Pointer<IBeginDragHandler>(g, h => h.OnBeginDrag(ev));
			const int steps = 10;
			for (int i = 1; i <= steps; i++)
			{
				Input.mousePosition = Vector3.Lerp(a, b, i / (float)steps);
				Pointer<IDragHandler>(g, h => h.OnDrag(ev));
				g.Deliver("OnMouseDrag", null);
				Frame(1f / 30f);
			}
			Pointer<IEndDragHandler>(g, h => h.OnEndDrag(ev));
			Pointer<IPointerUpHandler>(g, h => h.OnPointerUp(ev));
			g.Deliver("OnMouseUp", null);
			return true;
		}
		static bool Live(Component c) => !c.dead && (!(c is Behaviour b) || b.isActiveAndEnabled);
		static bool Overrides(Component c, string name) =>
			c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, name == "HostType" ? new[] { typeof(string) } : System.Type.EmptyTypes, null).DeclaringType != typeof(Component);
		static bool Pointer<T>(GameObject g, Action<T> send)
		{
			for (var t = g.transform; t != null; t = t._parent)
			{
				var hit = t.go.comps.Where(Live).OfType<T>().ToList();
				foreach (var h in hit) send(h);
				if (hit.Count > 0) return true;
			}
			return false;
		}

		// Calls Type.Method (an instance method, any visibility) on that object's component, converting the text arguments (a path for an object).
		public static object Call(string path, string typeDotMethod, params string[] args)
		{
			args = args ?? new string[0];
			var g = Resolve(path) ?? throw new ArgumentException("call: " + path + " not found");
			int dot = typeDotMethod.LastIndexOf('.');
			string typeName = typeDotMethod.Substring(0, Math.Max(dot, 0)), methodName = typeDotMethod.Substring(dot + 1);
			Component comp = g.comps.FirstOrDefault(c => !c.dead && Chain(c.GetType()).Any(t => t.Name == typeName || t.FullName == typeName));
			if (comp == null && Engine.FindType(typeName) is System.Type type && typeof(Component).IsAssignableFrom(type)) comp = g.GetComponent(type);
			if (comp == null) throw new ArgumentException("call: no " + typeName + " on " + path);
			foreach (var t in Chain(comp.GetType()))
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != methodName || !(Arguments(m.GetParameters(), args) is object[] values)) continue;
					object r;
					try { r = m.Invoke(comp, values); }
					catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
					if (r is IEnumerator co && comp is MonoBehaviour mb) mb.StartCoroutine(co);
					return r;
				}
			throw new ArgumentException("call: no " + methodName + " taking " + args.Length + " argument(s) on " + typeName);
		}
		static IEnumerable<System.Type> Chain(System.Type t) { for (; t != null; t = t.BaseType) yield return t; }
		static object[] Arguments(ParameterInfo[] ps, string[] args)
		{
			try
			{
				if (ps.Length == 1 && ps[0].ParameterType.IsArray && (args.Length != 1 || ps[0].ParameterType == typeof(object[]) || ps[0].IsDefined(typeof(ParamArrayAttribute))))
				{
					var e = ps[0].ParameterType.GetElementType();
					var a = Array.CreateInstance(e, args.Length);
					for (int i = 0; i < args.Length; i++) a.SetValue(Convert(args[i], e), i);
					return new object[] { a };
				}
				if (args.Length > ps.Length || args.Length < ps.Count(p => !p.IsOptional)) return null;
				return ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
			}
			catch (Exception) { return null; }
		}
		static object Convert(string s, System.Type t)
		{
			if (t == typeof(object)) return int.TryParse(s, out int i) ? i : (object)s;
			if (t == typeof(string)) return s;
			if (t == typeof(GameObject)) return Resolve(s) ?? throw new ArgumentException(s + " not found");
			if (typeof(Component).IsAssignableFrom(t)) return (Resolve(s) ?? throw new ArgumentException(s + " not found")).GetComponent(t);
			if (t.IsEnum) return Enum.Parse(t, s, true);
			return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}

		// Text into the input field there (the field fires its change and end-of-edit events); an input of the
		// game's own takes it through the on-screen keyboard that pressing it opens, typed and done.
		public static bool Type(string path, string text)
		{
			var g = Resolve(path);
			if (g == null) { Console.WriteLine("type: " + path + " not found"); return false; }
			foreach (var c in g.comps.Where(Live).ToList()) if (c.HostType(text)) return true;
			TouchScreenKeyboard.last = null;
			g.Deliver("OnMouseDown", null);
			var keyboard = TouchScreenKeyboard.last;
			if (keyboard == null) return false;
			keyboard.text = text;
			keyboard.done = true;
			return true;
		}

		// A key (a KeyCode name) down for the next frame.
		public static void Key(string name) => Input.down = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

		// The immediate-mode button with that text returns true once in the next OnGUI pass.
		public static void Gui(string text) => GUI.press = text;

		// The screen: each active object under path (or every root) with its text, one per line; for every
		// root also the texts of the last OnGUI pass.
		public static string Show(string path = null)
		{
			var sb = new StringBuilder();
			if (path == null) foreach (var r in Engine.roots.ToList()) Print(sb, r, 0);
			else if (Resolve(path) is GameObject g) Print(sb, g, 0);
			else sb.AppendLine(path + " not found");
			if (path == null && GUI.drawn.Count > 0) sb.AppendLine("OnGUI: " + string.Join(" | ", GUI.drawn));
			return sb.ToString();
		}
		static void Print(StringBuilder sb, GameObject g, int depth)
		{
			if (!g.active) return;
			var texts = g.comps.Where(c => !c.dead).Select(c => c.HostText).Where(s => !string.IsNullOrEmpty(s)).Select(s => s.Replace("\r", "").Replace("\n", "\\n"));
			sb.Append(' ', depth * 2).Append(g.name);
			string line = string.Join(" | ", texts);
			if (line.Length > 0) sb.Append(": ").Append(line);
			sb.AppendLine();
			foreach (var k in g.tf.kids.ToList()) Print(sb, k.go, depth + 1);
		}

		public static void Reset()
		{
			Engine.Reset();
			OpenedUrls.Clear();
			Quitted = false;
			Input.mousePosition = default(Vector3);
		}
	}
}
