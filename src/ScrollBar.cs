/*
 * Scroll bar thumb that turns its local y position into a first-row index and reports it through a
 * callback. SetUp stores the visible row count (_MaxRow) and the callback. SetMaxRow sets the
 * total row count, moves the thumb back to y 0 and recomputes. UpdateIndex shrinks the thumb's y
 * scale by 0.1 per step of _MovePoint rows beyond what is visible, down to 0.1, and converts the
 * position into a row. The wheel and dragging move the thumb through TranslateScroll, which clamps
 * it to the track. Dragging also fades the thumb to half alpha until release.
 */
using UnityEngine;

public class ScrollBar : MonoBehaviour
{
    public delegate void CallBack();

    private CallBack _CallBack;

    private float _MaxRow;
    private float _CurMaxRow;

    private float _CurScrollSize = 1f;
    private float _CurSelectRow;
    public float _ScrollHeight;
    public bool _InverseScroll;

    private float _MovePoint = 1;

    private Color _OldColor;

    public float getIndex
    {
        get
        {
            return _CurSelectRow;
        }
    }

    private void Start()
    {
        _OldColor = GetComponent<Renderer>().material.color;
    }

    public void SetUp(float max_row, CallBack func)
    {
        SetUp(max_row, func, false);
    }

    public void SetUp(float max_row, CallBack func, bool is_inverse)
    {
        _MaxRow = max_row;
        _CallBack = func;
        _InverseScroll = is_inverse;
    }

    /// <summary>
    /// Returns false and leaves the thumb alone when the total is unchanged.
    /// </summary>
    public bool SetMaxRow(float set)
    {
        if (_CurMaxRow == set)
            return false;

        _CurMaxRow = set;

        transform.localPosition = new Vector3(transform.localPosition.x,0f, transform.localPosition.z) ;
        UpdateIndex();

        return true;
    }

    public void SetMovePoint(int set)
    {
        _MovePoint = set;
    }
    
    private int LineByPx(float px)
    {
        float back = (_ScrollHeight - (_ScrollHeight * _CurScrollSize));
        return (int)Mathf.Ceil(px * (_CurMaxRow - _MaxRow) / (back / 100));
    }

    private void UpdateIndex()
    {
        if (_CurMaxRow > _MaxRow)
        {
            // Example: 25 total, 10 visible, _MovePoint 5 gives 3 steps and scale 0.7. With
            // _ScrollHeight 200 the travel is (200-140)/100 = 0.6, and y 0.3 gives ceil(3*0.5)*5 =
            // row 10.
            float steps = Mathf.Ceil((_CurMaxRow - _MaxRow) / _MovePoint);

            _CurScrollSize = 1 - (steps * 0.1f);
            if (_CurScrollSize < 0.1f)
                _CurScrollSize = 0.1f;

            float y = transform.localPosition.y;

            // An inverse bar travels into negative y, so the sign is flipped before the ratio.
            if (_InverseScroll)
                y *= -1;

            float max = (_ScrollHeight - (_ScrollHeight * _CurScrollSize));
            max /= 100;

            if (max > 0)
            {
                _CurSelectRow = Mathf.Ceil(steps * (y / max)) * _MovePoint;
                // Called without a null check whenever rows overflow and there is travel.
                _CallBack();
            }
        }
        else
        {
            // When all rows fit, the index is 0 and the thumb is full size; the callback is not
            // called.
            _CurSelectRow = 0;
            _CurScrollSize = 1;
        }

        transform.localScale = new Vector3(transform.localScale.x, _CurScrollSize, transform.localScale.z);
    }

    protected void Update()
    {
        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (wheel != 0 && _CurMaxRow > _MaxRow)
        {
            TranslateScroll(wheel);
        }
    }

    public void TranslateScroll(float delta)
    {
        float max = (_ScrollHeight - (_ScrollHeight * _CurScrollSize));
        max /= 100;

        if (max > 0)
        {
            float y = transform.localPosition.y + delta;

            // An inverse bar is clamped to [-max, 0], a normal one to [0, max].
            if (_InverseScroll)
            {
                if (y < -max)
                    y = -max;
                if (y > 0)
                    y = 0;
            }
            else
            {
                if (y < 0)
                    y = 0;
                if (y > max)
                    y = max;
            }

            transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);

            UpdateIndex();
        }
    }

    private Vector2 _StartMousePosition = Vector2.zero;
    /// <summary>
    /// Stays true unless the press began on this thumb, so drags that start elsewhere are ignored.
    /// </summary>
    private bool _OutControl = true;

    protected void OnMouseDrag()
    {
        if (_OutControl == true)
            return;

        if (_StartMousePosition.y != Input.mousePosition.y)
        {
            // Pixels divided by 100, the same scale as the travel. The start point is reset each
            // step, so each move is incremental.
            float dis = Input.mousePosition.y / 100 - _StartMousePosition.y / 100;
            TranslateScroll(dis);

            _StartMousePosition = Input.mousePosition;
        }

        // Alpha drops by the frame time on each drag frame, with a floor of 0.5.
        GetComponent<Renderer>().material.color = new Color(
           GetComponent<Renderer>().material.color.r,
           GetComponent<Renderer>().material.color.g,
           GetComponent<Renderer>().material.color.b,
           GetComponent<Renderer>().material.color.a - Time.deltaTime);

        if (GetComponent<Renderer>().material.color.a <= 0.5f)
            GetComponent<Renderer>().material.color = new Color(
            GetComponent<Renderer>().material.color.r,
            GetComponent<Renderer>().material.color.g,
            GetComponent<Renderer>().material.color.b,
            0.5f);
    }

    protected void OnMouseDown()
    {
        _StartMousePosition = Input.mousePosition;
        _OutControl = false;
    }

    protected void OnMouseUp()
    {
        _OutControl = true;

        // Restores the color captured in Start.
        GetComponent<Renderer>().material.color = _OldColor;
    }
}
