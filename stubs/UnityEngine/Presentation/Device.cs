// Stand-in for the Unity engine: immediate-mode GUI (draws nothing; keeps the pass's texts for the screen), device and platform services (values stored, calls recorded).
namespace UnityEngine
{
	public static class GUI
	{
		// The texts drawn in this frame's OnGUI pass (the screen shows them), and the button text the host
		// pressed for it: that button returns true once.
		internal static readonly System.Collections.Generic.List<string> drawn = new System.Collections.Generic.List<string>();
		internal static string press;

		public static int depth { get; set; }
		public static bool Button(Rect position, string text)
		{
			drawn.Add(text);
			if (text != press) return false;
			press = null;
			return true;
		}
		public static bool Button(Rect position, string text, GUIStyle style) => Button(position, text);
		public static void Label(Rect position, string text) => drawn.Add(text);
		public static void Label(Rect position, string text, GUIStyle style) => drawn.Add(text);
		public static void Box(Rect position, string text) => drawn.Add(text);
		public static void DrawTexture(Rect position, Texture image) { }
		public static string TextField(Rect position, string text) => text;
		public static string TextField(Rect position, string text, int maxLength) => text;
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength) => password;
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
		public static void EndScrollView() { }
	}

	public class GUIStyle
	{
		public int fontSize { get; set; }
	}

	public class GUISkin : Object
	{
		public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
	}

	public static class Handheld
	{
		internal static int vibrations;
		public static void Vibrate() => vibrations++;
	}

	public static class QualitySettings
	{
		static int level;
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index) => level = index;
	}

	public static class Caching
	{
		public static bool enabled => true;
		public static bool ready => true;
		public static int expirationDelay { get; set; } = 12960000;
		public static long maximumAvailableDiskSpace => 4L << 30;
		/// <summary>
		/// A fixed value: nothing is ever stored here, whereas Unity reports the disk space its
		/// cache really uses.
		/// </summary>
		public static long spaceOccupied => 0;
		public static long spaceFree => maximumAvailableDiskSpace - spaceOccupied;
	}

	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => Blank<T>();
		public T GetStatic<T>(string fieldName) => Blank<T>();
		/// <summary>
		/// Calls reach no Java code: unlike Unity, which calls into the Java VM, each call gives
		/// the type's default value, or a new blank object when an AndroidJavaObject is asked for.
		/// </summary>
		static T Blank<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(null) : default(T);
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public enum TouchScreenKeyboardType { Default }

	// The host sets text and then done, as the player's typing would.
	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard last;

		public string text { get; set; }
		public bool done { get; set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) =>
			last = new TouchScreenKeyboard { text = text };
	}
}
