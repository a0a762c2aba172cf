// Stand-in for the Unity engine: UnityEngine.UI graphics (Graphic, Image, Text; values stored, text measured by a simple estimate).
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }

		public void SetNativeSize()
		{
			if (sprite != null && transform is RectTransform rt) rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class Text : Graphic
	{
		string _text = "";

		public string text { get => _text; set => _text = value ?? ""; }
		public int fontSize { get; set; } = 14;
		public float preferredWidth => Columns(text, out _) * fontSize * 0.5f;

		internal override string HostText => text;

		// Widest line in visible characters: rich-text tags and combining marks (Thai vowels and tones) take no room.
		internal static int Columns(string text, out int lines)
		{
			int widest = 0;
			string[] rows = Regex.Replace(text ?? "", "<[^>]*>", "").Split('\n');
			foreach (string row in rows)
			{
				int n = 0;
				foreach (char c in row)
					if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark) n++;
				if (n > widest) widest = n;
			}
			lines = rows.Length;
			return widest;
		}
	}
}
