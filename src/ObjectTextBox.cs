/*
 * Builds a chat balloon: a GameObject named "TextBox" with a ClipMesh background and a TextMeshPro
 * child, sized to the text. Every constructor goes through Create, where a width of -1 means no
 * fitting, a zero force_area means size from the text, and a font size of zero or less means 2.35.
 * The box starts inactive; callers set colours and position, then Show activates it and can
 * schedule its destruction.
 */
using UnityEngine;

public class ObjectTextBox
{
    /// <summary>
    /// Created on the first Create and shared by every box; the four corner textures load in the
    /// same step.
    /// </summary>
    private static Texture2D _BG = null;
    private static Texture _BG_UPLEFT = null;
    private static Texture _BG_UPRIGHT = null;
    private static Texture _BG_DOWNLEFT = null;
    private static Texture _BG_DOWNRIGHT = null;

    private GameObject _Object  = null;
    private GameObject _TextObject = null;
    private ClipMesh  _ClipMesh = null;
    private TMPro.TextMeshPro  _TextMesh = null;
    private Vector3 _Size = Vector3.zero;
    /// <summary>
    /// World z that every box is forced to, both at creation and after each SetPosition.
    /// </summary>
    private float DEPTH = -1200.0f;

    public ObjectTextBox(string text)
    {
        Create(text, -1.0f, false, Vector3.zero, 0.0f);
    }

    public ObjectTextBox(string text, Vector3 force_area)
    {
        Create(text, -1.0f, false, force_area, 0.0f);
    }

    public ObjectTextBox(string text, float text_width)
    {
        Create(text, text_width, false, Vector3.zero, 0.0f);
    }

    public ObjectTextBox(string text, float text_width, float text_size)
    {
        Create(text, text_width, false, Vector3.zero, text_size);
    }

    public ObjectTextBox(string text, bool is_short, Vector3 force_area)
    {
        Create(text, -1.0f, is_short, force_area, 0.0f);
    }

    public ObjectTextBox(string text, float text_width, bool is_short)
    {
        Create(text, text_width, is_short, Vector3.zero, 0.0f);
    }
    
    /// <summary>
    /// The text or forced area plus 0.2 of padding on x and y.
    /// </summary>
    public Vector3 objectSize
    {
        get
        {
            return _Size;
        }
    }

    public GameObject objectChat
    {
        get
        {
            return _Object;
        }
    }

    private void Create(string text, float text_width, bool is_short, Vector3 force_area, float font_size)
    {
        if (_BG == null) {
            _BG = new Texture2D(1, 1);
            _BG.SetPixel(0, 0, new Color(1, 1, 1, 1));
            _BG.Apply();
            _BG_UPLEFT = Resources.Load("Chat/Balloon/up_left") as Texture;
            _BG_UPRIGHT = Resources.Load("Chat/Balloon/up_right") as Texture;
            _BG_DOWNLEFT = Resources.Load("Chat/Balloon/down_left") as Texture;
            _BG_DOWNRIGHT = Resources.Load("Chat/Balloon/down_right") as Texture;
        }

        _Object = new GameObject("TextBox");
        _Object.transform.position = new Vector3(0, 0, DEPTH);

        _ClipMesh = _Object.AddComponent<ClipMesh>();
        _ClipMesh.texture = _BG;
        _ClipMesh._MeshType = ClipMesh.MeshType.LORVEZA_RECTANGLE;
        _ClipMesh._TextureUp = _BG;
        _ClipMesh._TextureDown = _BG;
        _ClipMesh._TextureLeft = _BG;
        _ClipMesh._TextureRight = _BG;
        _ClipMesh._TextureUpLeft = _BG_UPLEFT;
        _ClipMesh._TextureUpRight = _BG_UPRIGHT;
        _ClipMesh._TextureDownLeft = _BG_DOWNLEFT;
        _ClipMesh._TextureDownRight = _BG_DOWNRIGHT;

        _TextObject = new GameObject("TextObject");
        _TextObject.transform.parent = _Object.transform;
        _TextObject.transform.localScale = new Vector3(1f, 1f, 1f);

        _TextMesh = _TextObject.AddComponent<TMPro.TextMeshPro>();

        TMPro.TextMeshProFont font = Resources.Load("Font/LAYIJIMAHANIYOMV105 SDF CHAT") as TMPro.TextMeshProFont;

        _TextMesh.font = font;
        _TextMesh.fontSize = (font_size > 0) ? font_size : 2.35f;
        _TextMesh.anchor = TMPro.AnchorPositions.Center;
        _TextMesh.GetComponent<Renderer>().material = font.material;
        _TextMesh.text = text;

        if (text_width != -1)
        {
            if(is_short)
            {
                float check_width = 0;
                string new_text = string.Empty;
                for (int i = 0; i < text.Length; ++i)
                {
                    // Stops when the width reaches text_width less 0.3, leaving room for the dots:
                    // with width 2.0 characters are added until 1.7 is reached. Text that fits
                    // gets no dots.
                    if (check_width >= text_width - 0.3f) //...width plus
                    {
                        new_text += "...";
                        break;
                    }
                    // Each character is measured alone by rendering it, forcing a mesh update and
                    // reading the renderer's width.
                    _TextMesh.text = text[i].ToString();
                    new_text += _TextMesh.text;
                    _TextMesh.ForceMeshUpdate();
                    check_width += _TextMesh.GetComponent<Renderer>().bounds.size.x;
                }
                _TextMesh.text = new_text;
            }
            else
            {
                float check_width = 0;
                string new_text = string.Empty;
                for (int i = 0; i < text.Length; ++i)
                {
                    // The break comes before the next character, so a line can run past text_width
                    // by up to one character's width.
                    if (check_width >= text_width)
                    {
                        new_text += "\n";
                        check_width = 0;
                    }
                    _TextMesh.text = text[i].ToString();
                    new_text += _TextMesh.text;
                    _TextMesh.ForceMeshUpdate();
                    check_width += _TextMesh.GetComponent<Renderer>().bounds.size.x;
                }
                _TextMesh.text = new_text;
            }
            
        }

        // Forced again so the bounds match the final text rather than the last single character.
        _TextMesh.ForceMeshUpdate();
        Vector3 size = _TextMesh.GetComponent<Renderer>().bounds.size;

        // A non-zero force_area overrides the measured size, so the balloon keeps a fixed size
        // whatever the text.
        if(force_area != Vector3.zero)
        {
            size = force_area;
        }

        // ClipMesh takes sizes 100 times the world units, so text 1.5 wide gives _Width 150.
        _ClipMesh._Width = size.x * 100f;
        _ClipMesh._Height = size.y * 100f;
        _ClipMesh.UpdateMesh();

        _Size = size + new Vector3(0.2f, 0.2f, 0);

        // The text is anchored at its centre, so placing it at half the size centres it in the
        // background; -0.01 keeps it in front.
        _TextObject.transform.localPosition = new Vector3(size.x / 2, size.y / 2, -0.01f);
        // Hidden until Show, so colours and position can be set first.
        _Object.SetActive(false);
    }

    public void SetTextColor(Color color)
    {
        _TextMesh.color = color;
    }

    public void SetBGColor(Color color)
    {
        _ClipMesh.color = color;
    }

    public void SetPosition(Transform parent, Vector3 pos)
    {
        SetPosition(parent, pos, false);
    }

    public void SetPosition(Transform parent, Vector3 pos, bool check_screen)
    {
        _Object.transform.parent = parent;
        _Object.transform.localPosition = pos;
        _Object.transform.position = new Vector3(_Object.transform.position.x, _Object.transform.position.y, DEPTH); //갱신 문제로 인해 직접 셋팅
    }

    public void Show()
    {
        Show(-1);
    }

    //시간 지난 후 자동 사라짐
    public void Show(float time)
    {
        _Object.SetActive(true);
        // -1 keeps the box until something else destroys it.
        if (time != -1)
        {
            GameObject.Destroy(_Object, time);
        }
    }
}
