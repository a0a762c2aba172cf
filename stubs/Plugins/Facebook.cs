// Stand-in for the Facebook SDK (Facebook.Unity): signs in the local user (GAME_USER_ID / GAME_USER_NAME, none: sign-in fails) and answers the Graph calls from friends.json; callbacks run at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult { }
	public interface ILoginResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IAppLinkResult : IResult { string TargetUrl { get; } }

	public class FacebookResult : IGraphResult, ILoginResult, IAppRequestResult, IAppLinkResult
	{
		public FacebookResult(object answer, string error = null)
		{
			Error = error;
			if (answer != null) {
				RawResult = Json.Serialize(answer);
				ResultDictionary = Json.Deserialize(RawResult) as Dictionary<string, object>;
			}
		}

		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get { return false; } }
		public string TargetUrl { get { return string.Empty; } }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
		public string TokenString { get; internal set; }
	}

	public static class FacebookSettings
	{
		public static List<string> AppIds = new List<string> { "local-app-release", "local-app-beta" };
	}

	public static class FB
	{
		static int posts;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(string appId, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false,
			bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US",
			HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string id = PluginRunner.UserId;
			if (id == null) {
				if (callback != null) callback(new FacebookResult(null, "no local user (GAME_USER_ID)"));
				return;
			}
			AccessToken.CurrentAccessToken = new AccessToken { UserId = id, TokenString = "local-token-" + id };
			if (callback != null) callback(new FacebookResult(new Dictionary<string, object> { { "user_id", id }, { "access_token", AccessToken.CurrentAccessToken.TokenString } }));
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogInWithReadPermissions(permissions, callback);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			string ids = to == null ? string.Empty : string.Join(",", to.ToArray());
			if (callback != null) callback(new FacebookResult(new Dictionary<string, object> { { "request", "local-request" }, { "to", ids } }));
		}

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			if (callback != null) callback(new FacebookResult(new Dictionary<string, object>()));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			string error = null;
			object answer = Answer(query, method, ref error);
			if (callback != null) callback(new FacebookResult(answer, error));
		}

		static object Answer(string query, HttpMethod method, ref string error)
		{
			int q = query.IndexOf('?');
			string path = (q < 0 ? query : query.Substring(0, q)).Trim('/');
			string args = q < 0 ? string.Empty : query.Substring(q + 1);
			string[] parts = path.Split('/');
			bool me = parts[0] == "me" || parts[0] == PluginRunner.UserId;
			if (me && !IsLoggedIn) {
				error = "not logged in";
				return null;
			}
			string id = me ? PluginRunner.UserId : parts[0];
			List<Dictionary<string, object>> friends = Friends();
			if (parts.Length == 1) {
				var who = friends.FirstOrDefault(f => (string)f["id"] == id);
				if (!me && who == null) {
					error = "unknown id " + id;
					return null;
				}
				string name = me ? PluginRunner.UserName : (string)who["name"];
				int space = name.IndexOf(' ');
				return new Dictionary<string, object> {
					{ "id", id }, { "name", name },
					{ "first_name", space < 0 ? name : name.Substring(0, space) }, { "middle_name", string.Empty },
					{ "last_name", space < 0 ? string.Empty : name.Substring(space + 1) }, { "gender", "none" }
				};
			}
			switch (parts[1]) {
			case "picture":
				return new Dictionary<string, object> { { "data", Picture(id) } };
			case "feed":
				if (method == HttpMethod.POST)
					return new Dictionary<string, object> { { "id", id + "_" + (++posts) } };
				break;
			case "friends":
			case "invitable_friends":
				bool played = parts[1] == "friends";
				string ex = args.Split('&').FirstOrDefault(a => a.StartsWith("excluded_ids="));
				var excluded = ex == null ? new string[0] : ex.Substring(13).Trim('[', ']').Split(',').Select(e => e.Trim('\'', '"')).ToArray();
				var data = new List<object>();
				foreach (var f in friends) {
					if (played != (f["played"] is bool && (bool)f["played"]) || excluded.Contains((string)f["id"]))
						continue;
					var row = new Dictionary<string, object> { { "id", f["id"] }, { "name", f["name"] } };
					if (!played) row["picture"] = new Dictionary<string, object> { { "data", Picture((string)f["id"]) } };
					data.Add(row);
				}
				return new Dictionary<string, object> { { "data", data } };
			}
			error = "unsupported " + method + " " + query;
			return null;
		}

		static Dictionary<string, object> Picture(string id)
		{
			return new Dictionary<string, object> {
				{ "url", "https://graph.example/" + id + "/picture/?type=normal&width=100&height=100" }, { "is_silhouette", false }
			};
		}

		// The friends list: GAME_FRIENDS_FILE, else friends.json in the program's folder; a JSON array of {id, name, played}.
		static List<Dictionary<string, object>> Friends()
		{
			string file = Environment.GetEnvironmentVariable("GAME_FRIENDS_FILE");
			if (string.IsNullOrEmpty(file))
				file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "friends.json");
			var list = File.Exists(file) ? Json.Deserialize(File.ReadAllText(file)) as List<object> : null;
			return list == null ? new List<Dictionary<string, object>>() : list.OfType<Dictionary<string, object>>().ToList();
		}
	}
}
