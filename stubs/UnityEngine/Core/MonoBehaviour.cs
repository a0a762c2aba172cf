// Stand-in for the Unity engine: MonoBehaviour, coroutines and their yield instructions, Camera.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Runs a new coroutine to its first yield at once and adds it to the engine's running list; an
	/// inactive object logs Unity's error and gets null.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (go == null || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this };
			c.stack.Push(routine);
			Engine.running.Add(c);
			Engine.Step(c);
			return c;
		}
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var mi = Engine.Method(GetType(), methodName, value);
			if (mi == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return StartCoroutine((IEnumerator)Engine.Invoke(this, mi, value));
		}

		public static void print(object message) => Debug.Log(message);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame = -1;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool loaded;
		public bool isDone => loaded;
		public float progress => loaded ? 1f : 0.9f;
		public bool allowSceneActivation { get; set; } = true;
	}

	public class Camera : Behaviour
	{
		static readonly List<Camera> all = new List<Camera>();
		internal Camera() { all.Add(this); }

		public static Camera main
		{
			get
			{
				all.RemoveAll(c => c.dead);
				return all.Find(c => c.go != null && c.isActiveAndEnabled && c.go.tag == "MainCamera");
			}
		}
		public float orthographicSize { get; set; } = 5f;

		/// <summary>
		/// Treats every camera as orthographic and ignores its rotation, unlike Unity, where
		/// perspective or rotated cameras give other points.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = orthographicSize * 2f / Screen.height;
			var c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), new Vector3(0f, 0f, 1f));
	}
}
