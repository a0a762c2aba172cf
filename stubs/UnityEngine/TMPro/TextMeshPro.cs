// Stand-in for the TextMesh Pro package: 3D text (text and style stored, size estimated from the text).
using UnityEngine;

namespace TMPro
{
	public enum AnchorPositions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public class TextMeshProFont : Object
	{
		Material _material;

		public Material material { get => _material ?? (_material = new Material()); set => _material = value; }
	}

	public class TextMeshPro : MonoBehaviour
	{
		string _text = "";

		public string text { get => _text; set => _text = value ?? ""; }
		public Color color { get; set; } = Color.white;
		// The size the game's own text boxes use when none is given.
		public float fontSize { get; set; } = 2.35f;
		public AnchorPositions anchor { get; set; } = AnchorPositions.TopLeft;
		public TextMeshProFont font { get; set; }

		// About half an em per character and one em per line; an em is a tenth of the font size.
		public Bounds bounds
		{
			get
			{
				int cols = UnityEngine.UI.Text.Columns(_text, out int lines);
				return new Bounds(Vector3.zero, new Vector3(cols * fontSize * 0.05f, _text.Length == 0 ? 0f : lines * fontSize * 0.1f, 0f));
			}
		}

		// The text is drawn by a mesh renderer on the same object, which Unity adds with the component.
		void Awake()
		{
			if (GetComponent<Renderer>() == null) gameObject.AddComponent<MeshRenderer>();
		}

		public void ForceMeshUpdate()
		{
			var r = GetComponent<Renderer>();
			if (r != null) r.size = bounds.size;
		}

		internal override string HostText => text;
	}
}
