using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a coroutine whose steps may yield other IEnumerators: each one runs to its end first, and
/// keeps its last Current, so the caller can read the result it yielded last.
/// </summary>
public static class Cosub
{
	public static Coroutine StartCosub(MonoBehaviour host, IEnumerator routine)
	{
		return host.StartCoroutine(Run(routine));
	}

	static IEnumerator Run(IEnumerator routine)
	{
		Stack<IEnumerator> stack = new Stack<IEnumerator>();
		stack.Push(routine);
		while (stack.Count > 0) {
			IEnumerator top = stack.Peek();
			if (!top.MoveNext()) {
				stack.Pop();
				continue;
			}
			object current = top.Current;
			if (current is IEnumerator && !(current is YieldInstruction) && !(current is WWW)) {
				stack.Push((IEnumerator)current);
				continue;
			}
			// Engine instructions go to the engine; any other value (a result) waits one frame.
			yield return (current is YieldInstruction || current is WWW) ? current : null;
		}
	}
}
