/*
 * Describes one batch of cards animated together. It holds the cards, index-aligned lists of end
 * points and optional per-card delays, the event type, the queue kind and a stage counter.
 * CardManager resets its progress fields before each run, and DoSetup hands each card its end
 * point and the stage's scale and duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardObjectState
{
    /// <summary>
    /// SYNC states run one after another; ASYNC states run side by side.
    /// </summary>
    public enum Queue
    {
        ASYNC       = 0,
        SYNC        = 1
    }

    private List<CardObjectBehaviour> _Card = new List<CardObjectBehaviour>();
    private List<Vector3> _EndPoint = new List<Vector3>();
    private List<float> _Delay = new List<float>();

    private CardObjectBehaviour.MovingType _EventType;
    private int _Special = 0;

    private int _MoveStep = 0;
    private bool _IgnoreColliderAdd = false;
    private bool _IgnoreColliderRemove = false;
    private Queue _Queue;

    /// <summary>
    /// cur_delay -1 means no post-arrival wait is running; cur_index is the card whose turn it is
    /// when delays are used.
    /// </summary>
    public float cur_delay { get; set; }
    public int cur_index { get; set; }
    public int card_complete { get; set; }
    public float end_scale { get; set; }
    public float move_time { get; set; }
    public bool is_setup { get; set; }

    public CardObjectBehaviour.MovingType event_type
    {
        set {
            _EventType = value;
        }
        get {
            return _EventType;
        }
    }

    public List<CardObjectBehaviour> card
    {
        set {
            _Card = value;
        }
        get
        {
            return _Card;
        }
    }

    public List<Vector3> end_point
    {
        set
        {
            _EndPoint = value;
        }
        get
        {
            return _EndPoint;
        }
    }

    public List<float> delay
    {
        set
        {
            _Delay = value;
        }
        get
        {
            return _Delay;
        }
    }

    /// <summary>
    /// True once every card has been counted as arrived; CardManager forces the count to the list
    /// size when no live card remains unfinished.
    /// </summary>
    public bool is_complete
    {
        get {
            return (card.Count == card_complete);
        }
    }

    public int special
    {
        set
        {
            _Special = value;
        }
        get
        {
            return _Special;
        }
    }

    public int move_step
    {
        set
        {
            _MoveStep = value;
        }
        get
        {
            return _MoveStep;
        }
    }

    public bool ignore_collider_add
    {
        set
        {
            _IgnoreColliderAdd = value;
        }
        get
        {
            return _IgnoreColliderAdd;
        }
    }

    public bool ignore_collider_remove
    {
        set
        {
            _IgnoreColliderRemove = value;
        }
        get
        {
            return _IgnoreColliderRemove;
        }
    }

    public Queue queue
    {
        set
        {
            _Queue = value;
        }
        get
        {
            return _Queue;
        }
    }

    /// <summary>
    /// end_point needs at least as many entries as card; colliders are disabled first unless
    /// ignore_collider_remove is set.
    /// </summary>
    public void DoSetup()
    {
        for (int i = 0; i < _Card.Count; ++i)
        {
            CardObjectBehaviour card = _Card[i];

            if (ignore_collider_remove == false)
            {
                card.RemoveComponentCollider();
            }

            card.Setup(_EndPoint[i], this);
        }

        is_setup = true;
    }
}
