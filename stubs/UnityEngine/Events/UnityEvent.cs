// Stand-in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent with listeners added by code and the calls a prefab wires).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// The calls a prefab wires (Host.Wire: a method of an object with a fixed object argument) run before those
	// that code adds; Instantiate copies them, target and argument remapped into the copy.
	public abstract class UnityEventBase
	{
		internal readonly List<KeyValuePair<MethodInfo, Object[]>> wired = new List<KeyValuePair<MethodInfo, Object[]>>();

		protected void InvokeWired()
		{
			foreach (var w in wired.ToArray()) w.Key.Invoke(w.Value[0], new object[] { w.Value[1] });
		}

		internal UnityEventBase Copy(Func<Object, Object> remap)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (var w in wired) copy.wired.Add(new KeyValuePair<MethodInfo, Object[]>(w.Key, new[] { remap(w.Value[0]), remap(w.Value[1]) }));
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) => calls.Add(call);
		public void Invoke() { InvokeWired(); foreach (var c in calls.ToArray()) c(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void Invoke(T0 arg0) { InvokeWired(); foreach (var c in calls.ToArray()) c(arg0); }
	}
}
