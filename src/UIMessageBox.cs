/// <summary>
/// Shows a modal message with up to two choice buttons, built once from the msg_box prefab in
/// Resources and kept across scene loads. Callers pass a callback, text and choices through
/// ShowSetParams. Showing the box freezes the ground through Game and hiding it unfreezes it. A
/// button click reports index 0 or 1 to the callback, which then has to hide the box with Clear;
/// with no callback, the box clears itself and asks Game to refresh.
/// </summary>
public class UIMessageBox
{
    public delegate void MessageBoxCallback(UIMessageBox box, int button);

    MessageBoxCallback _CallbackFunc = null;
    string _Message = null;
    string[] _Choice;
    bool _Visible = false;

    UnityEngine.GameObject _ObjectMessageBox = null;

    /// <summary>
    /// Creating the object on first access also fills _Bn1 and _Bn2, so this property must be read
    /// before the buttons are used.
    /// </summary>
    UnityEngine.GameObject objectMessageBox
    {
        get
        {
            if (_ObjectMessageBox == null)
            {
                _ObjectMessageBox = CreateObjectMsgBox();
            }

            return _ObjectMessageBox;
        }
    }

    UIObjectButton _Bn1;
    UIObjectButton _Bn2;

    public UIMessageBox()
    {
        _Choice = new string[2];
    }

    public bool GetVisible()
    {
        return _Visible;
    }

    void SetInvisible()
    {
        Game.EnabledFreezeGround(false);
        _Visible = false;
        objectMessageBox.SetActive(_Visible);
    }

    /// <summary>
    /// The property read on the next line creates the box if needed and so sets _Bn1 and _Bn2
    /// before they are touched. With two choices the buttons sit at x -1 and +1; a single choice is
    /// centred at 0.
    /// </summary>
    void SetVisible()
    {
        _Visible = true;
        objectMessageBox.SetActive(_Visible);

        _Bn1.gameObject.SetActive(false);
        _Bn2.gameObject.SetActive(false);

        if ( _Choice[0] != null && _Choice[1] != null)
        {
            UpdateTextChoice(_Bn1, _Choice[0], -1.0f);
            UpdateTextChoice(_Bn2, _Choice[1], +1.0f);
        }
        else if ( _Choice[0] != null )
        {
            UpdateTextChoice(_Bn1, _Choice[0], 0.0f);
        }
        else if ( _Choice[1] != null )
        {
            UpdateTextChoice(_Bn2, _Choice[1], 0.0f);
        }

        UnityEngine.GameObject text = objectMessageBox.transform.Find("text").gameObject;

        text.GetComponent<TMPro.TextMeshPro>().text = _Message;

            System.Collections.Generic.List<string> splits = Helper.WarpText(text.GetComponent<TMPro.TextMeshPro>(), 4.5f);

  for (int i = 0; i < splits.Count; i++)
        {
            text.GetComponent<TMPro.TextMeshPro>().text += (splits[i]);
           
        }
    }

    /// <summary>
    /// Writes the label into each of the button's four state children and moves the button
    /// horizontally, keeping y and z.
    /// </summary>
    void UpdateTextChoice(UIObjectButton button , string text , float x)
    {
        button.gameObject.SetActive(true);
        button.DoReset();
        button.gameObject.transform.Find("active/text").GetComponent<TMPro.TextMeshPro>().text = text;
        button.gameObject.transform.Find("hover/text").GetComponent<TMPro.TextMeshPro>().text = text;
        button.gameObject.transform.Find("normal/text").GetComponent<TMPro.TextMeshPro>().text = text;
        button.gameObject.transform.Find("lock/text").GetComponent<TMPro.TextMeshPro>().text = text;
        button.transform.localPosition = new UnityEngine.Vector3(x, button.transform.localPosition.y , button.transform.localPosition.z);
    }

    public UnityEngine.GameObject CreateObjectMsgBox()
    {
        UnityEngine.GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("msg_box"), new 
            UnityEngine.Vector3(0.0f, 0.0f , -1330.0f), 
            UnityEngine.Quaternion.identity) 
            as UnityEngine.GameObject;

        obj.name = "msg_box";

        _Bn1 = obj.transform.Find("button1").GetComponent<UIObjectButton>();
        _Bn1.SetCallBack(OnBn1, null);
        _Bn2 = obj.transform.Find("button2").GetComponent<UIObjectButton>();
        _Bn2.SetCallBack(OnBn2, null);
        UnityEngine.Object.DontDestroyOnLoad(obj);
        obj.SetActive(false);

        return obj;
    }

    void OnBn1(object[] args)
    {
        BeforeCallbackFunc(0);
    }

    void OnBn2(object[] args)
    {
        BeforeCallbackFunc(1);
    }

    public void Clear()
    {
        SetInvisible();

        _CallbackFunc = null;
        _Message = null;
        _Choice[0] = null;
        _Choice[1] = null;
    }

    /// <summary>
    /// Only non-null entries overwrite the stored choices, so a choice from an earlier call
    /// survives until Clear resets both; choice itself must not be null.
    /// </summary>
    public void SetParams(MessageBoxCallback func, string message, UnityEngine.Texture logo, string[] choice)
    {
        _CallbackFunc = func;
        _Message = message;

        int count = choice.Length;
        if( count >= 1 && choice[0] != null )
        {
            _Choice[0] = choice[0];
        }

        if (count >= 2 && choice[1] != null)
        {
            _Choice[1] = choice[1];
        }
    }

    void Show()
    {
        // Freezes only when going from hidden to shown, so showing twice does not freeze twice.
        if (!_Visible)
        {
            Game.EnabledFreezeGround(true);
        }

        SetVisible();
    }

    public void ShowSetParams(MessageBoxCallback func, string message, UnityEngine.Texture logo, string[] choice)
    {
        SetParams(func, message, logo, choice);
        Show();
    }

    void BeforeCallbackFunc(int button)
    {
        if (_CallbackFunc != null)
        {
            _CallbackFunc(this, button);
        }
        else
        {
            Clear();
            Game.GetInstance().RefreshWeb();
        }
    }
}
