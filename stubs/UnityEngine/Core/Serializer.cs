// Stand-in for the Unity engine: what the serializer gives a component (blank placeholders, Instantiate copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Game-type fields count when public or marked [SerializeField], not readonly, const or
	/// [NonSerialized], and of a type Serializes accepts; engine types copy every declared field.
	/// </summary>
	internal static class Serializer
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly;
		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		static bool Plain(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
			&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
		/// <summary>
		/// Any value type passes, while Unity serializes a custom struct only when it is marked
		/// [Serializable].
		/// </summary>
		static bool Serializes(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType
			|| (t.IsArray && t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializes(t.GetElementType()))
			|| (IsList(t) && Serializes(t.GetGenericArguments()[0])) || Plain(t);

		static IEnumerable<FieldInfo> Fields(Type type, bool engine)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(All))
					if (engine || (!f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializes(f.FieldType)))
						yield return f;
		}

		// A component added on a blank object: empty strings, arrays and lists, new [Serializable] objects,
		// and a blank child (or its component) for each field of an object type.
		internal static void Fill(Component c, GameObject go)
		{
			if (!IsEngineType(c.GetType())) FillObject(c, go, 0);
		}
		static void FillObject(object obj, GameObject go, int depth)
		{
			foreach (var f in Fields(obj.GetType(), false))
			{
				if (f.GetValue(obj) != null || f.FieldType.IsValueType) continue;
				var t = f.FieldType;
				object v = null;
				if (t == typeof(string)) v = "";
				else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (IsList(t)) v = Activator.CreateInstance(t);
				else if (typeof(Object).IsAssignableFrom(t)) v = Blank(t, f.Name, go);
				else if (depth < 4) { v = Activator.CreateInstance(t); FillObject(v, go, depth + 1); }
				f.SetValue(obj, v);
			}
		}
		static Object Blank(Type t, string name, GameObject go)
		{
			if (t == typeof(Object) || t.IsInterface) return null;
			if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject)) return Resources.Blank(t, name);
			if (typeof(Component).IsAssignableFrom(t) && !typeof(Transform).IsAssignableFrom(t))
			{
				for (var p = go.tf; p != null; p = p._parent)
					foreach (var c in p.go.comps) if (t.IsInstanceOfType(c)) return c;
				if (t.IsAbstract) return null;
			}
			var child = go.tf.kids.FirstOrDefault(k => k.go.name == name) ?? Engine.MakeBlank(name, go.tf);
			return t == typeof(GameObject) ? (Object)child.go : child.go.GetComponent(t);
		}

		// Instantiate: engine types keep every plain value and remap object references; game types copy
		// their serialized fields deeply. References to objects inside the copied hierarchy are remapped.
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			bool engine = IsEngineType(src.GetType());
			foreach (var f in Fields(src.GetType(), engine))
			{
				var v = Copy(f.GetValue(src), map, engine, 0);
				if (v != Skip) f.SetValue(dst, v);
			}
			if (src is Behaviour b) ((Behaviour)dst).enabled = b.enabled;
		}
		static readonly object Skip = new object();
		static object Copy(object v, Dictionary<Object, Object> map, bool engine, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map != null && map.TryGetValue(o, out var n) ? n : o;
				case string _: return v;
				case Events.UnityEventBase ev: return ev.Copy(o => (Object)Copy(o, map, engine, depth + 1));
				case Array a:
					var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) { var e = Copy(a.GetValue(i), map, engine, depth + 1); copy.SetValue(e == Skip ? a.GetValue(i) : e, i); }
					return copy;
			}
			var t = v.GetType();
			if (t.IsValueType) return v;
			// Nesting is cut off past depth 8 here and at depth 4 in FillObject, where Unity's
			// serializer stops at ten levels.
			if (engine || depth > 8) return Skip;
			if (v is IList list && IsList(t))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (var x in list) l.Add(Copy(x, map, false, depth + 1));
				return l;
			}
			if (!Plain(t)) return v;
			var p = Activator.CreateInstance(t);
			foreach (var f in Fields(t, false)) f.SetValue(p, Copy(f.GetValue(v), map, false, depth + 1));
			return p;
		}
	}
}
