// Stand-in support shared by the plug-in stand-ins: the local user setting, a hidden coroutine host, fetches and name-dispatched reports.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

internal class PluginRunner : MonoBehaviour
{
	static PluginRunner runner;

	// Null when no user is named: the sign-ins then fail.
	internal static string UserId { get { return Env("GAME_USER_ID", null); } }
	internal static string UserName { get { return Env("GAME_USER_NAME", "Player"); } }

	static string Env(string name, string fallback)
	{
		string v = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(v) ? fallback : v;
	}

	internal static Coroutine Run(IEnumerator routine)
	{
		if (runner == null) {
			var go = new GameObject("PluginRunner");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<PluginRunner>();
		}
		return runner.StartCoroutine(routine);
	}

	// GET over the engine's WWW (which points every host at this machine); done gets the finished request.
	internal static void Fetch(string url, Action<WWW> done)
	{
		Run(FetchRoutine(url, done));
	}

	static IEnumerator FetchRoutine(string url, Action<WWW> done)
	{
		var www = new WWW(url);
		yield return www;
		done(www);
	}

	// Like SendMessage to every live behaviour, but with any number of arguments; a static method runs once.
	internal static void Report(string method, params object[] args)
	{
		var statics = new HashSet<MethodInfo>();
		foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>()) {
			MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null || m.GetParameters().Length != args.Length || (m.IsStatic && !statics.Add(m)))
				continue;
			m.Invoke(m.IsStatic ? null : mb, args);
		}
	}
}
