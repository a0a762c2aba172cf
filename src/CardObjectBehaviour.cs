/*
 * Per-card component that handles the card's tint, hover and selection in the hand, and its
 * frame-by-frame travel. Setup records start, end, time and scale from a CardObjectState, and
 * CardManager then polls UpdateMoving until the card reaches its end point, setting complete and
 * moving itself. Clicks go through OnMouseDown to the ControlPlay on the main camera, which holds
 * the selection list. A reference count, raised for each queued move and lowered when that move
 * finishes, decides when the GameObject is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardObjectBehaviour : MonoBehaviour {
    /// <summary>
    /// Hand states: NORMAL at rest, UP raised by hover, SELECT raised by a click; Selected leaves
    /// NONE and INVALID unchanged.
    /// </summary>
    public enum HandType
    {
        NONE = 0,
        NORMAL = 1,
        UP = 2,
        SELECT = 3,
        INVALID = 4,
    }

    public enum MovingType
    {
        NONE = 0,
        START_TO_HAND,      //패 시작시 핸드로 돌아옴
        OTHER_TO_HAND,      //다른 사람이 낸 패를 핸드로 돌아옴
        HAND_TO_OTHER,      //핸드의 패를 다른사람에게 보냄
        HAND_TO_TABLE,      //핸드의 패를 테이블로 보냄
        SHOW_HAND_CARD,     //핸드 패를 보여줌
        KEEP_HAND_CARD,     //보류 했던 패를 핸드로 돌아옴
        TABLE_TO_OTHER,     //테이블 에서 사라짐
    }

    //선택되었을때 y 위치 가중치
    private const float SELECT_Y = 0.2f;
    //마우스 오버시 y 위치 가중치
    private const float MOUSE_Y = 0.1f; //mouse_over y 위치

    /// <summary>
    /// Stays -1 until Initialize assigns an id.
    /// </summary>
    private int _CardID = -1;
    /// <summary>
    /// False dims the card and makes OnMouseDown ignore clicks; it changes only through CardActive.
    /// </summary>
    private bool _IsActice = true;
    private HandType _State;
    /// <summary>
    /// Colour restored after blinking; CardActive updates it, so a dimmed card stays dimmed after a
    /// blink.
    /// </summary>
    private Color _CurColor = new Color(1f, 1f, 1f);

    private bool _IsMoving = false;
    private MovingType _MoveType;
    private Vector3 _MoveStart;
    private Vector3 _MoveEnd;
    /// <summary>
    /// Distance from start to end and units per second; since speed is distance over move_time,
    /// every move lasts move_time whatever its length.
    /// </summary>
    private float _MoveDistance = 0;
    private float _MoveStartTime = 0;
    private float _MoveSpeed = 0;

    private float _MoveStartScale = 0f;
    private float _MoveEndScale = 0f;

    /// <summary>
    /// Keeps the blink loop running; hovering the card clears it.
    /// </summary>
    private bool _IsNew = false;

    //카드 객체 레퍼런스 카운트
    private int _RefCount = 0;


    public int card_id
    {
        get { return _CardID; }
        set { _CardID = value; }
    }

    public HandType state
    {
        get
        {
            return _State;
        }
        set
        {
            _State = value;
        }
    }

    public bool moving
    {
        get { return _IsMoving; }
        set { _IsMoving = value; }
    }

    public MovingType move_type
    {
        get { return _MoveType; }
        set { _MoveType = value; }
    }

    public Vector3 move_end
    {
        get { return _MoveEnd; }
        set { _MoveEnd = value; }
    }
    public Vector3 move_start
    {
        get { return _MoveStart; }
        set { _MoveStart = value; }
    }

    public float move_start_time
    {
        get { return _MoveStartTime; }
        set { _MoveStartTime = value; }
    }
    public bool complete { get;set; }
    /// <summary>
    /// Travel vector of the last Setup; CardManager uses it to extend and scatter thrown cards.
    /// </summary>
    public Vector3 dir { get { return _MoveEnd - _MoveStart; } }

    public Vector3 moveStartPosition
    {
        get
        {
            return _MoveStart;
        }
    }
    public Vector3 moveEndPosition
    {
        get
        {
            return _MoveEnd;
        }
    }

    public float moveDistance
    {
        set
        {
            _MoveDistance = value;
        }
        get
        {
            return _MoveDistance;
        }
    }
    public float moveSpeed
    {
        set
        {
            _MoveSpeed = value;
        }
        get
        {
            return _MoveSpeed;
        }
    }

    public float card_start_scale
    {
        get { return _MoveStartScale; }
        set { _MoveStartScale = value; }
    }

    public float card_end_scale
    {
        get { return _MoveEndScale; }
        set { _MoveEndScale = value; }
    }

    void Awake()
    {
        // Adds a thin box collider matching the renderer's bounds only when none exists; the
        // collider enable and disable calls below rely on one being present.
        BoxCollider boxCollider = base.gameObject.GetComponent<BoxCollider>();
        if (boxCollider == null)
        {
            boxCollider = base.gameObject.AddComponent<BoxCollider>();
            boxCollider.size = new Vector3(
                base.GetComponent<Renderer>().bounds.size.x,
                base.GetComponent<Renderer>().bounds.size.y, 0.02f);
            boxCollider.center = Vector3.zero;
            boxCollider.enabled = true;
        }
    }

    public void Initialize(int card_id, int sortingOrder, float scale)
    {
        this._CardID = card_id;

        // All cards share one parent named hand_card, created at z -1 on first use.
        var root_card_group = GameObject.Find("hand_card");
        if (root_card_group == null)
        {
            root_card_group = new GameObject();
            root_card_group.transform.localPosition = new Vector3(0f, 0f, -1f);
            root_card_group.name = "hand_card";
        }

        transform.parent = root_card_group.transform;

        UpdateScale(scale);
        UpdateSortOrder(sortingOrder);
    }

    public void UpdateSortOrder(int sortingOrder)
    {
        // Sorting order is stored as the local z coordinate; UpdateMoving keeps the current z, so
        // the order survives moves.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, sortingOrder);
    }

    public void UpdateScale(float scale)
    {
        transform.localScale = new Vector3(scale, scale, 1f);
    }

    public void SetNewCard()
    {
        _IsNew = true;
        // Blink runs as a coroutine and stops on its own (see BlinkCard).
        StartCoroutine(BlinkCard());
    }

    public void CancelSelectAndHover()
    {
        ReleaseMouseOver();

        //select 상태면 select 상태로 푼다
        if (_State == HandType.SELECT)
        {
            ControlPlay play = Camera.main.GetComponent<ControlPlay>();
            if (play == null) return;
            play.OnCardSelect(this);
        }
    }

    public void CardActive(bool set)
    {
        //비활성화조건은 발리 카드일때
        if (_IsActice == set) return;
        
        // Grey 0.7 when inactive, white when active; foreach over a Transform visits only direct
        // children, so only they are tinted along with the card.
        Color c = new Color(1f, 1f, 1f);
        if (set == false)
        {
            c = new Color(0.7f, 0.7f, 0.7f);
        }

        this.GetComponent<Renderer>().material.color = c;
        foreach(Transform child in transform)
        {
            if (child.GetComponent<Renderer>() != null)
            {
                child.GetComponent<Renderer>().material.color = c;
            }
        }

        // Stored after tinting so that BlinkCard restores the current tint rather than plain
        // white.
        _CurColor = this.GetComponent<Renderer>().material.color;
        _IsActice = set;
    }

    IEnumerator BlinkCard()
    {
        int i = 1;
        bool state = false;
        Color new_c = new Color(1f, 1f, 0.5f, 1f);
        // Toggles every 0.5 s for at most 60 passes, about 30 s, or until OnMouseOver clears
        // _IsNew; the final line restores _CurColor either way.
        while (_IsNew && i <= 60)
        {
            if (state == false)
            {
                transform.GetComponent<Renderer>().material.color = new_c;
            }
            else
            {
                transform.GetComponent<Renderer>().material.color = _CurColor;
            }
            state = !state;

            yield return new WaitForSeconds(0.5f);
            ++i;
        }

        transform.GetComponent<Renderer>().material.color = _CurColor;
    }

    public void AddComponentCollider()
    {
        // Logs the card id when the collider is already enabled; the enable still runs.
        if (this.gameObject.GetComponent<Collider>().enabled == true)
        {
            print("AddComponentCollider: " + card_id);
        }
        this.gameObject.GetComponent<Collider>().enabled = true;
    }

    public void RemoveComponentCollider()
    {
        if (this.gameObject.GetComponent<Collider>().enabled == false)
        {
            print("RemoveComponentCollider: " + card_id);
        }
        this.gameObject.GetComponent<Collider>().enabled = false;
    }

    public bool UpdateMoving()
    {
        // Arrival is tested on x and y only, to within 0.001, because z holds the sort order.
        bool is_stop = Mathf.Abs(transform.localPosition.x - _MoveEnd.x) < 0.001f && 
            Mathf.Abs(transform.localPosition.y - _MoveEnd.y) < 0.001f;

        if (!is_stop)
        {
            // Progress is elapsed time times speed over distance, which equals elapsed time over
            // move_time, clamped to 0..1. Example: move_time 0.25 s and 0.1 s elapsed give 0.4,
            // and a scale going from 1 toward 0.6 is then 0.84.
            float distance_covered = (Time.time - _MoveStartTime) * _MoveSpeed;
            float fracJourney = distance_covered / _MoveDistance;
            if (fracJourney > 1f) {
                fracJourney = 1f;
            }else if (fracJourney < 0f) {
                fracJourney = 0f;
            }

            float scale = _MoveStartScale + ((_MoveEndScale - _MoveStartScale) * fracJourney);
            transform.localPosition = Vector3.Lerp(new Vector3(_MoveStart.x, _MoveStart.y, transform.localPosition.z),
                new Vector3(_MoveEnd.x, _MoveEnd.y, transform.localPosition.z), fracJourney);
            transform.localScale = new Vector3(scale, scale, 1f);
            // Also returns true on the frame the card reaches its end; the next call finds it
            // stopped and returns false.
            return true;
        }

        return false;
    }

    public bool Selected()
    {
        SoundManager.PlayAudioClip(SoundManager.SFXType.SELECT_CARD, Camera.main.transform.position, 1f);

        // From NORMAL the card rises 0.3, and from UP it rises SELECT_Y 0.2 on top of MOUSE_Y 0.1,
        // so both end at the same height. SELECT drops 0.3 back to NORMAL and returns false, as
        // NONE and INVALID do.
        if (_State != HandType.NONE)
        {
            if (_State == HandType.NORMAL)
            {
                _State = HandType.SELECT;
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + 0.3f, 
                    transform.localPosition.z);
                return true;
            }
            else if (_State == HandType.UP)
            {
                _State = HandType.SELECT;
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + SELECT_Y,
                    transform.localPosition.z);

                return true;
            }
            else if (_State == HandType.SELECT)
            {
                _State = HandType.NORMAL;
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - 0.3f,
                    transform.localPosition.z);
            }
        }
        return false;
    }

    bool EnterMouseOver()
    {
        if (_State == HandType.NORMAL)
        {
            _State = HandType.UP;
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + MOUSE_Y, 
                transform.localPosition.z);

            // Lengthens the collider by the raise and pulls its centre down by half, so its lower
            // part still covers where the card sat and the pointer stays over it.
            BoxCollider boxCollider = base.gameObject.GetComponent<BoxCollider>();
            float add = MOUSE_Y;
            boxCollider.size = new Vector3(
                base.GetComponent<Renderer>().bounds.size.x,
                base.GetComponent<Renderer>().bounds.size.y + add, 0.02f);
            boxCollider.center = new Vector3(0, -add/2, 0);

            return true;
        }

        return false;
    }

    void ReleaseMouseOver()
    {
        // Undoes EnterMouseOver's raise and collider stretch when the card is in UP.
        if (_State == HandType.UP)
        {
            _State = HandType.NORMAL;
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - MOUSE_Y, 
                transform.localPosition.z);

            BoxCollider boxCollider = base.gameObject.GetComponent<BoxCollider>();
            if (boxCollider != null)
            {
                boxCollider.size = new Vector3(
                    base.GetComponent<Renderer>().bounds.size.x,
                    base.GetComponent<Renderer>().bounds.size.y, 0.02f);
                boxCollider.center = Vector3.zero;
            }
        }
    }

    public void OnMouseDown()
    {
        // Dimmed cards ignore clicks.
        if (_IsActice == false) return;

        ControlPlay play = Camera.main.GetComponent<ControlPlay>();
        if (play == null)
        {
            return;
        }

        // Read before OnCardSelect changes the selection; the auto-suggestion below runs only when
        // nothing was selected before this click.
        bool is_selected = play.IsSelected();

        //이미 한장을 선택한 상태에서 다른 카드를 선택했을 경우(선택하지 않은 카드일경우)
        if (play.gameState == ControlPlay.GameStateType.PLAYING && play.exchangeCard == false)
        {
            // While playing and not exchanging, clicking a card outside the current selection
            // first clears every selected card; walking backwards keeps the loop valid if
            // deselecting removes entries from that list.
            bool is_contain = Card.CheckCardInGroup(play.card_select, this.card_id);
            if (is_contain == false)
            {
                List<CardObjectBehaviour> cards = play.card_select;
                for (int i = cards.Count - 1; i >= 0; --i)
                {
                    cards[i].CancelSelectAndHover();
                }
            }
        }
        
        play.OnCardSelect(this);

        //카드를 선택하지 않았을 때
        if (!is_selected)
        {
            // When ControlPlay reports required cards, Card.DoSuggestCardSelect picks cards from
            // the hand to go with this one, and they are selected too; this card is skipped
            // because it was passed to OnCardSelect just above.
            var must_select = play.GetCardRequire();
            if (must_select != null && must_select.Count > 0)
            {
                var auto_select = Card.DoSuggestCardSelect(play.hand_card, must_select, this);
                if (auto_select != null && auto_select.Count > 0)
                {
                    //카드를 눌르면 이전에 필수카드로 지정했던 카드가 select되면 안된다(예 : 하트7 잡은 상태에서 하트4를 누르면 하트7 선택)
                    List<CardObjectBehaviour> cards = play.GetHandCardObjectByID(auto_select);
                    for (int i = 0; i < cards.Count; ++i)
                    {
                        //자기자신이 아닌경우에만
                        if (cards[i] != this)
                        {
                            play.OnCardSelect(cards[i]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Any hover ends the new-card blink.
    /// </summary>
    void OnMouseOver()
    {
        _IsNew = false;
    }

    void OnMouseExit()
    {
    }

    public void Setup(Vector3 end_point, CardObjectState state)
    {
        // Called once per stage from CardObjectState.DoSetup. The start keeps only x and y, and
        // speed is distance over move_time; example: distance 2 over 0.25 s gives speed 8. A card
        // already at its end point makes UpdateMoving return false at once, so its scale is not
        // animated.
        this.move_type = state.event_type;
        this.card_end_scale = state.end_scale;
        this.move_start = new Vector3(transform.localPosition.x, transform.localPosition.y);
        this.move_end = end_point;
        this.move_start_time = Time.time;
        this.moveDistance = Vector3.Distance(this.move_start, end_point);
        this.moveSpeed = moveDistance / state.move_time;
        this.card_start_scale = transform.localScale.x;
        this.complete = false;
    }

    public void Hide()
    {
        // Turns off the SpriteRenderers on the card and its direct children; the object, its
        // collider and its reference count remain.
        var renderer = this.GetComponent<SpriteRenderer>();
        if (renderer != null)
        {
            renderer.enabled = false;
        }

        foreach(Transform child in transform)
        {
            var child_renderer = child.GetComponent<SpriteRenderer>();
            if (child_renderer != null)
            {
                child_renderer.enabled = false;
            }
        }
    }

    public void RefUse()
    {
        _RefCount += 1;
    }

    /// <summary>
    /// Destroys the GameObject once the count falls to zero or below, so the last release ends the
    /// card.
    /// </summary>
    public void RefUnUse()
    {
        _RefCount -= 1;
        if (_RefCount <= 0)
        {
            GameObject.Destroy(this.gameObject);
        }
    }
}
