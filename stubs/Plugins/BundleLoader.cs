// Stand-in for the maker's SDK bundle loaders (Pritaza.IBundleLoader, U5RemoteBundleLoader, NoticeBundleLoader): text assets come over WWW, a GameObject is the prefab table's (null if it holds none), other assets are blanks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using MiniJSON;
using UnityEngine;

namespace Pritaza
{
	public interface IBundleLoader
	{
		IEnumerator Setup(Action<float, int, int, string> progress, List<string> manualBundles);
		void SetupSkip(Action onSkip);
		bool IsReady();
		void Skip();
		void Unload(bool all);
		T Load<T>(string bundle, string asset) where T : UnityEngine.Object;
		IEnumerator Load(string bundle, string asset, Type type, Action<UnityEngine.Object> onLoaded);
	}

	// A TextAsset is GET <path><bundle>/<asset>.json (null when missing), fetched once and kept.
	public class U5RemoteBundleLoader : IBundleLoader
	{
		readonly string path;
		readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();
		bool ready, skip;
		Action onSkip;

		public U5RemoteBundleLoader(string path)
		{
			this.path = path;
		}

		// Reports the check phase, fetches the json bundle (GET <path>json/, its asset names; the skip is
		// offered once that has begun), then reports each bundle ("json" and the asked ones) to the end or
		// the skip. Ready when the json bundle was fetched.
		public IEnumerator Setup(Action<float, int, int, string> progress, List<string> manualBundles)
		{
			var bundles = new List<string> { "json" };
			if (manualBundles != null) bundles.AddRange(manualBundles);
			progress(0f, 0, 0, string.Empty);
			yield return null;
			var www = new WWW(path + "json/");
			if (onSkip != null) onSkip();
			yield return www;
			for (int i = 0; i < bundles.Count && !skip; i++) {
				progress((i + 1f) / bundles.Count, i + 1, bundles.Count, bundles[i]);
				yield return null;
			}
			ready = string.IsNullOrEmpty(www.error);
		}

		public void SetupSkip(Action onSkip)
		{
			this.onSkip = onSkip;
		}

		public bool IsReady()
		{
			return ready;
		}

		public void Skip()
		{
			skip = true;
		}

		public void Unload(bool all)
		{
			texts.Clear();
			ready = false;
		}

		public T Load<T>(string bundle, string asset) where T : UnityEngine.Object
		{
			return (T)Load(bundle, asset, typeof(T));
		}

		public IEnumerator Load(string bundle, string asset, Type type, Action<UnityEngine.Object> onLoaded)
		{
			yield return null;
			onLoaded(Load(bundle, asset, type));
		}

		UnityEngine.Object Load(string bundle, string asset, Type type)
		{
			if (type == typeof(GameObject))
				return Resources.Held(bundle + "/" + asset, type);
			if (type != typeof(TextAsset))
				return Resources.Load(bundle + "/" + asset, type);
			string key = bundle + "/" + asset;
			TextAsset text;
			if (!texts.TryGetValue(key, out text)) {
				var www = new WWW(path + key + ".json");
				while (!www.isDone) Thread.Sleep(1);
				texts[key] = text = string.IsNullOrEmpty(www.error) ? new TextAsset(www.text) : null;
			}
			return text;
		}
	}
}

// The lobby notice bundle: its asset names are the JSON array at <path>notice/index.json; each asset is a blank GameObject.
public class NoticeBundleLoader
{
	readonly string path;

	NoticeBundleLoader(string path)
	{
		this.path = path;
	}

	public static NoticeBundleLoader New(string path)
	{
		return new NoticeBundleLoader(path);
	}

	public void Setup(Action<string[]> onAssetNames)
	{
		if (path == null) {
			onAssetNames(new string[0]);
			return;
		}
		PluginRunner.Fetch(path + "notice/index.json", www => {
			var names = new List<string>();
			var list = string.IsNullOrEmpty(www.error) ? Json.Deserialize(www.text) as List<object> : null;
			if (list != null)
				foreach (object o in list) names.Add(Convert.ToString(o));
			onAssetNames(names.ToArray());
		});
	}

	public void LoadBundle(string asset, string bundle, Action<UnityEngine.Object> onLoaded)
	{
		onLoaded(Resources.Load(bundle + "/" + asset, typeof(GameObject)));
	}
}
