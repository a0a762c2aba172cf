/// <summary>
/// Lets the user step through a list of strings with left and right buttons drawn through GUIEx,
/// showing the current string between them. The cursor indexes the list; with loop on, stepping
/// past either end wraps around, otherwise it stops at the ends.
/// </summary>
public class SelectBox
{
    int _Cursor;
    System.Collections.Generic.List<string> _Texts;

    bool _Enable = true;

    bool _Loop = true;

    public bool enable
    {
        get
        {
            return _Enable;
        }

        set
        {
            _Enable = value;
        }
    }

    /// <summary>
    /// Clamps into 0..Count-1; with an empty list this gives -1, which GetText reports as an empty
    /// string.
    /// </summary>
    public int cursor
    {
        get
        {
            return _Cursor;
        }
        set
        {
            int c = value;
            if (c < 0) { c = 0; }
            if (c >= _Texts.Count) { c = _Texts.Count - 1; }
            _Cursor = c;
        }
    }

    public bool loop
    {
        get
        {
            return _Loop;
        }
        set
        {
            _Loop = value;
        }
    }

    public string GetText()
    {
        if( _Cursor < 0 )
        {
            return string.Empty;
        }

        if (_Texts == null) { return string.Empty; }
        if (_Cursor >= _Texts.Count) { return string.Empty; }
        return _Texts[_Cursor];
    }

    /// <summary>
    /// Keeps the given list itself, so later changes to it show here; the cursor is not reset.
    /// </summary>
    public void SetTexts( System.Collections.Generic.List<string> texts )
    {
        _Texts = texts;
    }

    public void AddText( string name )
    {
        if (_Texts == null)
        {
            _Texts = new System.Collections.Generic.List<string>();
        }

        _Texts.Add(name);
    }

    /// <summary>
    /// r is in design units. Inside the group the two square buttons are r.height wide, placed 30
    /// units from the left and 10 from the right, and the label spans from r.height to r.width -
    /// r.height.
    /// </summary>
    public void OnGUI(UnityEngine.Rect r, UnityEngine.GUIStyle left, UnityEngine.GUIStyle right)
    {
        if( !enable )
        {
            return;
        }

        GUIEx.BeginGroup(r);

        GUIEx.Label(new UnityEngine.Rect(r.height, 0, r.width - 2 * r.height, r.height), GetText());

        if (GUIEx.Button(new UnityEngine.Rect(30, 0, r.height, r.height), string.Empty, left))
        {
            int count = _Texts == null ? 0 : _Texts.Count;
            if (count > 0)
            {
                if (loop || _Cursor > 0)
                {
                    // Adding count before the modulo keeps the result non-negative: cursor 0 with 3
                    // items gives 2.
                    _Cursor = ((_Cursor + count - 1) % count);
                }
            }
        }

        if (GUIEx.Button(new UnityEngine.Rect(r.width - (r.height + 10), 0, r.height, r.height), string.Empty, right))
        {
            int count = _Texts == null ? 0 : _Texts.Count;
            if (count > 0)
            {
                if (loop || _Cursor < count - 1)
                {
                    // The modulo wraps the last index back to 0; without loop, the check above
                    // stops at the last index instead.
                    _Cursor = ((_Cursor + 1) % count);
                }
            }
        }

        GUIEx.EndGroup();
    }
}
