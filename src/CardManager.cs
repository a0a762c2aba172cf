/*
 * Runs batched card animations across frames. A caller fills a CardObjectState and passes it to
 * one of the public entry methods. Each entry method sets the target scale and duration and queues
 * the state through Exe into one of two lists: the sync list, where only the head state advances,
 * or the async list, where all states advance side by side. Update drives UpdateState until every
 * card of a state has arrived; then colliders are restored, MoveFinish runs the follow-up for the
 * event and each card's reference is released. The hand-to-table throw is a staged chain that
 * re-queues the same state from MoveFinish, keyed on move_step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CardManager
{
    /// <summary>
    /// Target scale for cards arriving in the hand; a hand-to-table throw with special above 1
    /// first grows its cards to twice this value.
    /// </summary>
    public static float HAND_SCALE = 1f;
    /// <summary>
    /// States that run one after another: a state starts moving only once every state ahead of it
    /// has completed.
    /// </summary>
    public static List<CardObjectState> _SyncState = new List<CardObjectState>();
    /// <summary>
    /// States that all advance each frame, independent of each other.
    /// </summary>
    public static List<CardObjectState> _ASyncState = new List<CardObjectState>();

    private static float TABLE_SCALE_TAB = 0.6f;
    private static float TABLE_SCALE_PHONE = 0.75f;
    /// <summary>
    /// Cached table scale; -1 means not chosen yet, and GetTableCardScale fills it on first use.
    /// </summary>
    private static float TABLE_CARD_SCALE = -1f;

    /// <summary>
    /// Empties both queues; states still in flight are dropped without their finish handlers
    /// running.
    /// </summary>
    public static void Init()
    {
        _SyncState.Clear();
        _ASyncState.Clear();
    }

    public static void Update()
    {
        // Only the head of the sync queue is updated; the loop moves on within the same frame only
        // after the head completes, so states whose cards are already in place can drain together.
        while (_SyncState.Count > 0)
        {
            CardObjectState state = _SyncState[0];
            UpdateState(state);
            if (state.is_complete)
            {
                // Removed before MoveFinish, because MoveFinish may call Exe on this same state
                // and append it again to the end of this list.
                _SyncState.RemoveAt(0);
                PostMoveFinish(state);
                MoveFinish(state);
            }
            else
            {
                break;
            }
        }

        // Walks backwards so RemoveAt(i) never shifts an entry not yet visited; states appended by
        // MoveFinish during the walk sit above i and wait for the next Update.
        int i = _ASyncState.Count;
        while((i -= 1) >= 0)
        {
            CardObjectState state = _ASyncState[i];
            UpdateState(state);
            if (state.is_complete)
            {
                _ASyncState.RemoveAt(i);
                PostMoveFinish(state);
                MoveFinish(state);
            }
        }
    }

    //방에 들어온 직후
    public static void StartToHandMoving(CardObjectState state)
    {
        // Every entry method sets end_scale and move_time before Exe, because DoSetup copies them
        // into each card when the state first updates.
        state.end_scale = HAND_SCALE;
        state.move_time = 0.25f;
        Exe(state);
    }

    //다른사람이 낸 패를 받을때
    public static void OtherToHandMoving(CardObjectState state)
    {
        // The landing sounds follow the per-card delays through a coroutine hosted on the camera's
        // ControlPlay; without that component the cards still move, but no sounds play for them.
        ControlPlay play = Camera.main.GetComponent<ControlPlay>();
        if (play != null) play.StartCoroutine(SoundOtherToHand(state));

        state.end_scale = HAND_SCALE;
        state.move_time = 0.25f;
        Exe(state);
    }

    //패를 떨구는 모션
    public static void HandToTableMoving(CardObjectState state)
    {
        SoundManager.PlayAudioClip(SoundManager.SFXType.DOWN_CARD, Camera.main.transform.position, 1f);

        // Re-parents each card under the table, so the local positions that later throw stages
        // read and scatter around are in the table's space.
        for (int i = 0;i < state.card.Count;++i)
        {
            CardObjectBehaviour card = state.card[i];
            card.transform.parent = GameObject.Find("BGS/table").transform;
        }

        // Special above 1 takes three stages: step 0 grows cards to twice hand scale, MoveFinish
        // then spreads them and shrinks them to table scale (step 1), then scatters them (step 2).
        // Otherwise the throw starts at step 1.
        if (state.special > 1)
        {
            state.move_step = 0;

            state.end_scale = HAND_SCALE * 2;
            state.move_time = 0.25f;
        }
        else
        {
            state.move_step = 1;

            state.end_scale = GetTableCardScale();
            state.move_time = 0.25f;
        }

        Exe(state);
    }

    /// <summary>
    /// Second throw stage, called from MoveFinish with end points already spread; both ignore flags
    /// make this stage's DoSetup leave colliders as they are and its PostMoveFinish skip enabling
    /// them.
    /// </summary>
    private static void HandToTableMovingCont(CardObjectState state)
    {
        state.ignore_collider_add = true;
        state.ignore_collider_remove = true;
        state.end_scale = GetTableCardScale();
        state.move_time = 0.25f;

        Exe(state);
    }

    //패를 배분하는 모션
    public static void HandToOtherMoving(CardObjectState state)
    {
        SoundManager.PlayAudioClip(SoundManager.SFXType.DOWN_CARD, Camera.main.transform.position, 1f);

        // A target scale of 0 shrinks the card away to nothing as it travels.
        state.end_scale = 0f;
        state.move_time = 0.25f;
        Exe(state);
    }

    //테이블로 패를 보내는 모션
    public static void TableToOtherMoving(CardObjectState state)
    {
        state.end_scale = 0f;
        state.move_time = 0.25f;
        Exe(state);
    }

    //보류가 된 패가 핸드로 다시 돌아올때
    public static void HandToKeep(CardObjectState state)
    {
        state.end_scale = HAND_SCALE;
        state.move_time = 0.25f;
        Exe(state);
    }

    //마지막 패를 보이게 하기 위해 이동
    public static void HandToShow(CardObjectState state)
    {
        state.end_scale = HAND_SCALE;
        state.move_time = 0.25f;
        Exe(state);
    }

    /// <summary>
    /// Short 0.1 s nudge used as the last throw stage; like HandToTableMovingCont, it leaves
    /// collider state untouched.
    /// </summary>
    public static void TableCardTackle(CardObjectState state)
    {
        state.ignore_collider_add = true;
        state.ignore_collider_remove = true;
        state.end_scale = GetTableCardScale();
        state.move_time = 0.1f;
        Exe(state);
    }

    private static void Exe(CardObjectState state)
    {
        DoRun(state);
    }

    /// <summary>
    /// Each queued run adds one reference per card, which MoveFinish releases when the run ends.
    /// Progress is reset so that a state re-queued from MoveFinish starts its next stage clean: no
    /// cards complete, no wait pending, turn at card 0, setup due.
    /// </summary>
    private static void DoRun(CardObjectState state)
    {
        for (int i = 0;i < state.card.Count;++i)
        {
            state.card[i].RefUse();
        }

        state.card_complete = 0;
        state.cur_delay = -1f;
        state.cur_index = 0;
        state.is_setup = false;

        if (state.queue == CardObjectState.Queue.SYNC)
        {
            _SyncState.Add(state);
        }
        else if (state.queue == CardObjectState.Queue.ASYNC)
        {
            _ASyncState.Add(state);
        }
    }

    /// <summary>
    /// Advances one state by a frame and counts arrivals in card_complete. With an empty delay list
    /// all cards move at once. With delays, cards take turns in list order: only the card at
    /// cur_index moves, and after it arrives the state waits delay[i] seconds before marking that
    /// card complete and passing the turn on.
    /// </summary>
    private static void UpdateState(CardObjectState state)
    {
        // Setup is deferred to the first update, so each card reads its start position and start
        // time when its move actually begins; this matters for states waiting behind others in the
        // sync queue.
        if (state.is_setup == false)
        {
            state.DoSetup();
        }

        int no_complete = 0;
        for (int i = 0;i < state.card.Count;++i)
        {
            CardObjectBehaviour card = state.card[i];
            // Null and finished cards are skipped and not counted in no_complete.
            if (card == null || card.complete)
            {
                // A card destroyed on its turn hands the turn on to the next card.
                if (i == state.cur_index) state.cur_index += 1;
                continue;
            }
            ++no_complete;

            if (state.delay.Count > 0)
            {
                // Stops at the first unfinished card that is not on its turn, so the cards after
                // it stay put.
                if (i != state.cur_index) break;
            }

            // UpdateMoving returns true while interpolating, including the frame it snaps to the
            // end point. It returns false only once the card already sits there, so arrival is
            // seen one frame after the last step.
            if (card.UpdateMoving())
            {
                card.moving = true;
            }
            else
            {
                if (state.delay.Count > 0)
                {
                    // -1 means no wait is running; the deadline is set once, on the first frame
                    // the card is found stopped. Example: delay[i] 0.15 and a stop seen at 10.00 s
                    // give a deadline of 10.15 s. realtimeSinceStartup makes the wait ignore
                    // Time.timeScale.
                    if (state.cur_delay == -1f)
                    {
                        state.cur_delay = Time.realtimeSinceStartup + state.delay[i];
                    }

                    if (state.cur_delay > Time.realtimeSinceStartup)
                    {
                        break;
                    }
                    else
                    {
                        state.cur_index += 1;
                        state.cur_delay = -1f;
                    }
                }

                card.complete = true;
                card.moving = false;
                ++state.card_complete;

                MoveEnd(card, state);
            }
        }

        // Covers null entries, which never raise card_complete: once no live card is unfinished,
        // the count is forced to the list size. Example: three cards with one destroyed reach
        // card_complete 2, then 3 here.
        if (no_complete == 0)
        {
            state.card_complete = state.card.Count;
        }
    }

    //각 카드별 움직임이 끝날때
    private static void MoveEnd(CardObjectBehaviour card, CardObjectState state)
    {
        // Hides a card as soon as it arrives when its move_type is HAND_TO_OTHER or
        // TABLE_TO_OTHER; nothing happens without a ControlPlay on the main camera.
        ControlPlay play = Camera.main.GetComponent<ControlPlay>();
        if (play != null)
        {
            if (card.move_type == CardObjectBehaviour.MovingType.HAND_TO_OTHER)
            {
                card.Hide();
            }
            else if (card.move_type == CardObjectBehaviour.MovingType.TABLE_TO_OTHER)
            {
                card.Hide();
            }
        }
    }

    private static void PostMoveFinish(CardObjectState state)
    {
        // Re-enables the colliders that DoSetup disabled, unless the state opted out. It runs
        // before MoveFinish, so ignore flags set by a chained stage take effect only from that
        // stage's own setup and finish.
        if (state.ignore_collider_add == false)
        {
            for (int i = 0; i < state.card.Count; ++i)
            {
                CardObjectBehaviour card = state.card[i];
                if (card != null)
                {
                    card.AddComponentCollider();
                }
            }
        }
    }

    //전체 카드이동이 끝나고
    private static void MoveFinish(CardObjectState state)
    {
        ControlPlay play = Camera.main.GetComponent<ControlPlay>();
        if (play != null)
        {
            // Follow-ups are keyed on event_type and move_step; every event type except
            // HAND_TO_TABLE acts only at step 0.
            CardObjectBehaviour.MovingType type = state.event_type;
            if (type == CardObjectBehaviour.MovingType.START_TO_HAND)
            {
                if (state.move_step == 0)
                {
                    play.StartCoroutine(SoundStartToHand());
                    play.ShowHandCard(CardObjectBehaviour.MovingType.SHOW_HAND_CARD);
                }
            }
            else if (type == CardObjectBehaviour.MovingType.SHOW_HAND_CARD)
            {
                if (state.move_step == 0)
                {
                    play.DoCardsReady(state.card);
                }
            }
            else if (type == CardObjectBehaviour.MovingType.KEEP_HAND_CARD)
            {
                if (state.move_step == 0)
                {
                    SoundManager.PlayAudioClip(SoundManager.SFXType.SHOW_CARD, Camera.main.transform.position, 1f);
                    play.ShowHandCard(CardObjectBehaviour.MovingType.SHOW_HAND_CARD);
                }
            }
            else if (type == CardObjectBehaviour.MovingType.OTHER_TO_HAND)
            {
                if (state.move_step == 0)
                {
                    SoundManager.PlayAudioClip(SoundManager.SFXType.SHOW_CARD, Camera.main.transform.position, 1f);
                    play.KeepHandCard();
                }
            }
            else if (type == CardObjectBehaviour.MovingType.HAND_TO_TABLE)
            {
                if (state.move_step == 0)
                {
                    // Step 0 of a special throw: each card's new end point carries on a third
                    // further along its travel vector. Example: start (0,0) and end (0,3) give a
                    // new end point of about (0,4).
                    state.move_step = 1;

                    //여러패를 동시에 낼시 퍼뜨린다
                    for (int i = 0; i < state.card.Count; ++i)
                    {
                        CardObjectBehaviour card = state.card[i];
                        state.end_point[i] = card.move_end + (card.dir * 0.3333f);
                    }

                    HandToTableMovingCont(state);
                }
                else if (state.move_step == 1)
                {
                    // Step 1 ends the main throw. Sound, voice, effect and shake are chosen by how
                    // many cards were thrown (1 to 4), with the extras only when special is above
                    // 0; any other count leaves everything at NONE or empty.
                    state.move_step = 2;

                    int count = state.card.Count;
                    SoundManager.SFXType sfx_type = SoundManager.SFXType.NONE;
                    SoundManager.SFXType sfx_second = SoundManager.SFXType.NONE;

                    SoundManager.VoiceType voice = SoundManager.VoiceType.NONE;
                    string effect = string.Empty;
                    if (count == 1)
                    {
                        sfx_type = SoundManager.SFXType.DOWNCARD1;
                        if (state.special > 0)
                        {
                            effect = "1";
                        }
                    }
                    else if (count == 2)
                    {
                        sfx_type = SoundManager.SFXType.DOWNCARD2;
                        if (state.special > 0)
                        {
                            effect = "2";
                        }
                    }
                    else if (count == 3)
                    {
                        sfx_type = SoundManager.SFXType.DOWNCARD3;
                        if (state.special > 0)
                        {
                            sfx_second = SoundManager.SFXType.EFFECT_3;
                            voice = SoundManager.VoiceType.CARD3;
                            effect = "3";
                            Helper.ShakeTable();
                        }
                    }
                    else if (count == 4)
                    {
                        sfx_type = SoundManager.SFXType.DOWNCARD4;
                        if (state.special > 0)
                        {
                            sfx_second = SoundManager.SFXType.EFFECT_4;
                            voice = SoundManager.VoiceType.CARD4;
                            effect = "4";
                            Helper.ShakeTable();
                            Helper.ShakeCamera();
                        }
                    }

                    SoundManager.PlayAudioClip(sfx_type, Camera.main.transform.position, 1f);
                    if (sfx_second != SoundManager.SFXType.NONE)
                    {
                        SoundManager.PlayAudioClip(sfx_second, Camera.main.transform.position, 1f);
                    }

                    // Only the 3- and 4-card special throws set a voice, which is played with the
                    // value returned by Helper.GetVoice(0).
                    int sex = Helper.GetVoice(0);
                    if (voice != SoundManager.VoiceType.NONE)
                    {
                        SoundManager.PlayAudioClip(voice, sex, Camera.main.transform.position, 1f);
                    }

                    if (effect != string.Empty)
                    {
                        // The effect prefab is loaded by a name taken from the card count. The
                        // instance is centred on the bounding box of the cards' table positions,
                        // with z 0.1 greater than the first card's, and destroyed after 5 seconds.
                        // Example: cards at x 1 and 3 give x 2.
                        var load_effect = Resources.Load("Play/Effect/Card/" + effect);
                        if (load_effect != null)
                        {
                            GameObject effect_object = UnityEngine.Object.Instantiate(load_effect) as GameObject;
                            effect_object.transform.parent = GameObject.Find("BGS/table").transform;

                            List<CardObjectBehaviour> cards = state.card;
                            float[] cards_x = new float[cards.Count];
                            float[] cards_y = new float[cards.Count];
                            for (int i = 0; i < cards.Count; ++i)
                            {
                                cards_x[i] = cards[i].transform.localPosition.x;
                                cards_y[i] = cards[i].transform.localPosition.y;
                            }

                            float x = (Mathf.Min(cards_x) + Mathf.Max(cards_x)) * 0.5f;
                            float y = (Mathf.Min(cards_y) + Mathf.Max(cards_y)) * 0.5f;

                            effect_object.transform.localPosition = new Vector3(x, y, cards[0].transform.localPosition.z + 0.1f);
                            UnityEngine.Object.Destroy(effect_object, 5f);
                        }
                    }


                    //다시 뿌려진 카드들의 위치를 지정
                    for (int i = 0; i < state.card.Count; ++i)
                    {
                        CardObjectBehaviour card = state.card[i];

                        // Scatter: each card gets a random offset along its own travel direction,
                        // per axis between 0.2 and 1 times a 0.075-long step. Example: dir (3,0)
                        // gives vec (0.075,0), so x shifts by 0.015 to 0.075 and y by 0.
                        Vector2 vec = card.dir;
                        vec = vec.normalized * 0.075f;

                        Vector3 add = new Vector3(UnityEngine.Random.Range(vec.x * 0.2f, vec.x),
                            UnityEngine.Random.Range(vec.y * 0.2f, vec.y));
                        state.end_point[i] = card.transform.localPosition + add;
                    }

                    // Queues the final 0.1 s stage before notifying ControlPlay; when that stage
                    // finishes, move_step is 2 and no branch matches, so the chain ends there.
                    TableCardTackle(state);
                    play.HandToTable(count, state.special);
                }
            }
        }

        // Releases the reference DoRun took. Any Exe made above has already added a new one, so a
        // card re-queued here survives; a card with no other reference left is destroyed.
        for (int i = 0; i < state.card.Count; ++i)
        {
            CardObjectBehaviour card = state.card[i];
            card.RefUnUse();
        }
    }

    /// <summary>
    /// Picks the phone or tablet table scale on first call (0.75 or 0.6) and returns the cached
    /// value from then on.
    /// </summary>
    private static float GetTableCardScale()
    {
        if (TABLE_CARD_SCALE == -1f)
        {
            if (Helper.isPhone())
            {
                TABLE_CARD_SCALE = TABLE_SCALE_PHONE;
            }
            else
            {
                TABLE_CARD_SCALE = TABLE_SCALE_TAB;
            }
        }
        return TABLE_CARD_SCALE;
    }

    /// <summary>
    /// Plays one landing sound per positive delay, then waits that delay; zero or negative delays
    /// add neither sound nor wait. Example: delays 0.1, 0, 0.1 give two sounds, the second 0.1 s
    /// after the first.
    /// </summary>
    static System.Collections.IEnumerator SoundOtherToHand(CardObjectState state)
    {
        for (int i = 0; i < state.delay.Count; ++i)
        {
            float delay = state.delay[i];
            if (delay > 0f)
            {
                SoundManager.PlayAudioClip(SoundManager.SFXType.DOWN_CARD, Camera.main.transform.position, 1f);
                yield return new WaitForSeconds(delay);
            }
        }
    }

    /// <summary>
    /// Chains SHOW_CARD after NEW_CARD by waiting the first clip's length; if no AudioSource comes
    /// back, there is neither a wait nor a second sound.
    /// </summary>
    static System.Collections.IEnumerator SoundStartToHand()
    {
        AudioSource src = SoundManager.PlayAudioClip(SoundManager.SFXType.NEW_CARD, Camera.main.transform.position, 1f);
        if (src != null)
        {
            yield return new WaitForSeconds(src.clip.length);
            SoundManager.PlayAudioClip(SoundManager.SFXType.SHOW_CARD, Camera.main.transform.position, 1f);
        }
    }
}
