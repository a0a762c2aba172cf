/// <summary>
/// Draws immediate-mode GUI in a fixed design resolution and scales it to the real screen with one
/// uniform factor, centring the result. SetupGUIEx must run first to record the design size and the
/// skin's custom styles. UpdateGUIEx, called before drawing, recomputes scale, offsets and font
/// sizes whenever the screen size changes. The drawing wrappers multiply a design-unit Rect by the
/// scale but add no offset, so their output lands in the centred area only between InBound and
/// OutBound, whose group moves the origin there.
/// </summary>
public class GUIEx
{
    public class GUIStyleEx
    {
        public UnityEngine.GUIStyle _Style;
        public float _FontSize;
    }

    /// <summary>
    /// Each custom style paired with its font size at setup, so UpdateFont always scales from the
    /// original size instead of compounding.
    /// </summary>
    static System.Collections.Generic.List<GUIStyleEx> _GUIStyleEx = new System.Collections.Generic.List<GUIStyleEx>();
    static float SCALE_X = 1.0f;
    static float SCALE_Y = 1.0f;
    static float START_X = 0.0f;
    static float START_Y = 0.0f;
    /// <summary>
    /// Last screen size seen; starting at 0 makes the first UpdateGUIEx compute.
    /// </summary>
    static float BACKUP_SCREEN_WIDTH = 0.0f;
    static float BACKUP_SCREEN_HEIGHT = 0.0f;
    static float ACTUAL_WIDTH = 0.0f;
    static float ACTUAL_HEIGHT = 0.0f;

    static float GAME_WIDTH = 0.0f;
    static float GAME_HEIGHT = 0.0f;

    static void SetupScreen(float game_width, float game_height)
    {
        GAME_WIDTH = game_width;
        GAME_HEIGHT = game_height;
    }

    /// <summary>
    /// A landscape screen fits the design height and centres horizontally; a portrait screen fits
    /// the width and centres vertically. Example: design 1280x720 on 2560x1080 gives scale 1.5,
    /// ACTUAL_WIDTH 1920 and START_X 320. The choice follows screen orientation only, not a
    /// comparison with the design aspect ratio.
    /// </summary>
    static void UpdateScreen()
    {
        START_X = 0.0f;
        START_Y = 0.0f;

        ACTUAL_WIDTH = UnityEngine.Screen.width;
        ACTUAL_HEIGHT = UnityEngine.Screen.height;

        if (UnityEngine.Screen.width > UnityEngine.Screen.height)
        {
            SCALE_Y = UnityEngine.Screen.height / GAME_HEIGHT;
            SCALE_X = SCALE_Y;
            ACTUAL_WIDTH = GAME_WIDTH * SCALE_Y;
            START_X = (UnityEngine.Screen.width - ACTUAL_WIDTH) / 2.0f;
        }
        else
        {
            SCALE_X = UnityEngine.Screen.width / GAME_WIDTH;
            SCALE_Y = SCALE_X;
            ACTUAL_HEIGHT = GAME_HEIGHT * SCALE_X;
            START_Y = (UnityEngine.Screen.height - ACTUAL_HEIGHT) / 2.0f;
        }
    }
    /// <summary>
    /// Appends on every call, so calling SetupGUIEx twice registers each style twice.
    /// </summary>
    static void SetupFont(UnityEngine.GUISkin skin)
    {
        for(int i = 0 ; i < skin.customStyles.Length ; i ++)
        {
            _GUIStyleEx.Add(new GUIStyleEx() { _Style = skin.customStyles[i] , _FontSize = skin.customStyles[i].fontSize });
        }
    }

    static void UpdateFont()
    {
        for(int i = 0 ; i < _GUIStyleEx.Count ; i ++)
        {
            GUIStyleEx style = _GUIStyleEx[i];
            // Uses SCALE_X, which equals SCALE_Y after UpdateScreen; the cast truncates toward
            // zero.
            style._Style.fontSize = (int)(style._FontSize * SCALE_X);
        }
    }

    public static float scaleX
    {
        get
        {
            return SCALE_X;
        }
    }

    public static float scaleY
    {
        get
        {
            return SCALE_Y;
        }
    }

    public static int depth
    {
        set
        {
            UnityEngine.GUI.depth = value;
        }
    }

    public static void SetupGUIEx( UnityEngine.GUISkin skin , float game_width ,float game_height )
    {
        SetupScreen(game_width, game_height);
        SetupFont(skin);
    }

    public static void UpdateGUIEx()
    {
        if( BACKUP_SCREEN_WIDTH != UnityEngine.Screen.width || BACKUP_SCREEN_HEIGHT != UnityEngine.Screen.height )
        {
            BACKUP_SCREEN_WIDTH = UnityEngine.Screen.width;
            BACKUP_SCREEN_HEIGHT = UnityEngine.Screen.height;
            UpdateScreen();
            UpdateFont();
        }
    }

    /// <summary>
    /// Rect is a struct, so the caller's rect is unchanged; the scaled copy is returned for callers
    /// that need the on-screen size.
    /// </summary>
    public static UnityEngine.Rect BeginGroup( UnityEngine.Rect position )
    {
        position.x *= SCALE_X;
        position.y *= SCALE_Y;

        position.width *= SCALE_X;
        position.height *= SCALE_Y;

        UnityEngine.GUI.BeginGroup( position );

        return position;
    }

    public static void EndGroup()
    {
        UnityEngine.GUI.EndGroup();
    }

    public static void Box(UnityEngine.Rect position , string text)
    {
        position.x *= SCALE_X;
        position.y *= SCALE_Y;

        position.width *= SCALE_X;
        position.height *= SCALE_Y;

        UnityEngine.GUI.Box( position , text );
    }

    public static void DrawTexture( UnityEngine.Rect position, UnityEngine.Texture image)
    {
        position.x *= SCALE_X;
        position.y *= SCALE_Y;

        position.width *= SCALE_X;
        position.height *= SCALE_Y;

        UnityEngine.GUI.DrawTexture( position , image);
    }

    public static bool Button( UnityEngine.Rect position, string text)
    {
        position.x *= SCALE_X;
        position.y *= SCALE_Y;

        position.width *= SCALE_X;
        position.height *= SCALE_Y;

        return UnityEngine.GUI.Button( position , text );
    }

    public static bool Button(UnityEngine.Rect position, string text , UnityEngine.GUIStyle style)
    {
        position.x *= SCALE_X;
        position.y *= SCALE_Y;

        position.width *= SCALE_X;
        position.height *= SCALE_Y;

        return UnityEngine.GUI.Button(position, text , style );
    }

    public static void Label(UnityEngine.Rect position, string text)
    {
        position.x *= SCALE_X;
        position.y *= SCALE_Y;

        position.width *= SCALE_X;
        position.height *= SCALE_Y;

        UnityEngine.GUI.Label( position, text );
    }

    public static void Label(UnityEngine.Rect position, string text , UnityEngine.GUIStyle style)
    {
        position.x *= SCALE_X;
        position.y *= SCALE_Y;

        position.width *= SCALE_X;
        position.height *= SCALE_Y;

        UnityEngine.GUI.Label(position, text , style );
    }

    public static string TextField( UnityEngine.Rect position , string text , int maxLength )
    {
        position.x *= SCALE_X;
        position.y *= SCALE_Y;

        position.width *= SCALE_X;
        position.height *= SCALE_Y;

        return UnityEngine.GUI.TextField( position , text , maxLength );
    }

    public static string PasswordField( UnityEngine.Rect position, string text , char maskChar , int maxLength )
    {
        position.x *= SCALE_X;
        position.y *= SCALE_Y;

        position.width *= SCALE_X;
        position.height *= SCALE_Y;

        return UnityEngine.GUI.PasswordField( position , text , maskChar , maxLength );
    }

    /// <summary>
    /// Opens a group over the centred, scaled area so that later wrapper calls, which add no
    /// offset, land inside it; pair it with OutBound.
    /// </summary>
    public static UnityEngine.Rect InBound()
    {
        UnityEngine.Rect rect = new UnityEngine.Rect( START_X , START_Y , ACTUAL_WIDTH , ACTUAL_HEIGHT );
        UnityEngine.GUI.BeginGroup(rect);
        return rect;
    }

    public static void OutBound()
    {
        UnityEngine.GUI.EndGroup();
    }

    /// <summary>
    /// Scales a design-unit point without offset, matching coordinates inside InBound.
    /// </summary>
    public static UnityEngine.Vector2 LocalVector2(UnityEngine.Vector2 pos)
    {
        return new UnityEngine.Vector2( pos.x * SCALE_X , pos.y * SCALE_Y );
    }

    /// <summary>
    /// Adds the centring offset as well, giving full-screen coordinates.
    /// </summary>
    public static UnityEngine.Vector2 WorldVector2(UnityEngine.Vector2 pos)
    {
        UnityEngine.Vector2 p = LocalVector2(pos);
        return new UnityEngine.Vector2( p.x + START_X , p.y + START_Y );
    }

    public static UnityEngine.Rect LocalRect(UnityEngine.Rect rect)
    {
        return new UnityEngine.Rect( rect.x * SCALE_X , rect.y * SCALE_Y , rect.width * SCALE_X , rect.height * SCALE_Y );
    }

    /// <summary>
    /// Width and height are only scaled; the offset moves just the origin.
    /// </summary>
    public static UnityEngine.Rect WorldRect(UnityEngine.Rect rect)
    {
        UnityEngine.Rect r = LocalRect(rect);
        return new UnityEngine.Rect( r.x + START_X , r.y + START_Y , r.width , r.height );
    }
}
