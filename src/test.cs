/*
 * Animates a hand of cards spawned from the _Card prefabs. Keys A, S, D and F start coroutines
 * that stack the hand, fan it out in weight order, swap two random hand cards for two random
 * _Card2 prefabs by way of point p3, and gather the hand back. The per-slot lists _CardIns, _Card,
 * _CardWeight, _Start, _P1 and _P2 must stay index-aligned, which FanHand and SwapCards keep when
 * they reorder or replace entries. The Z key toggles flags that chain one animation into the next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Test : MonoBehaviour
{
    /// <summary>
    /// One spawned card: weight sets its order in FanHand, is_new keeps BlinkCard looping, and
    /// is_play stops a second BlinkCard from starting on it.
    /// </summary>
    public class CardData
    {
        public GameObject obj;
        public int weight;
        public bool is_new;
        public bool is_play;
    }
    /// <summary>
    /// Result of a pick: the live or newly spawned object, the prefab it came from, and its slot in
    /// the list it was taken from.
    /// </summary>
    public class HandCardData
    {
        public GameObject obj;
        public GameObject obj_src;
        public int index;
    }
    /// <summary>
    /// When set, StackHand starts FanHand as it finishes.
    /// </summary>
    private bool cont = false;
    /// <summary>
    /// When set, SwapCards chains into GatherHand and GatherHand into FanHand.
    /// </summary>
    private bool cont2 = false;
    private List<CardData> _CardIns = new List<CardData>();
    public List<GameObject> _Card = new List<GameObject>();
    public List<GameObject> _Card2 = new List<GameObject>();
    /// <summary>
    /// Start gives _Card even weights 0, 2, 4… and _Card2 odd weights 1, 3, 5…, so no weight
    /// repeats across the two lists.
    /// </summary>
    private List<int> _CardWeight = new List<int>();
    private List<int> _CardWeight2 = new List<int>();
    /// <summary>
    /// _Start holds spawn points, _P1 stacked positions and _P2 fanned positions, one per slot; _P3
    /// is where swapped cards leave and arrive.
    /// </summary>
    private List<Vector3> _Start = new List<Vector3>();
    private List<Vector3> _P1 = new List<Vector3>();
    private List<Vector3> _P2 = new List<Vector3>();
    private Vector3 _P3 = Vector3.zero;

    private void Start()
    {
        int weight = 0;
        for (int i = 0; i < _Card.Count; ++i)
        {
            _CardWeight.Add(weight);
            weight += 2;
        }
        weight = 1;
        for (int i = 0; i < _Card2.Count; ++i)
        {
            _CardWeight2.Add(weight);
            weight += 2;
        }

        Vector3 p0 = Vector3.zero;
        Vector3 start = GameObject.Find("p1").transform.position;
        Vector3 end = GameObject.Find("p2").transform.position;
        float dist = Vector3.Distance(start, end);
        // Fanned slots share the p1-to-p2 distance evenly; a distance of 6 with 4 cards gives w =
        // 1.5 and x offsets 0, 1.5, 3 and 4.5 from p1.
        float w = dist / _Card.Count;
        for (int i = 0; i < _Card.Count; ++i)
        {
            // Each card spawns 0.002 right of and below the previous one, and the same offset from
            // p1 becomes its stacked position, giving a slight diagonal stack.
            p0.x += 0.002f;
            p0.y -= 0.002f;
            CardData cd = new CardData();
            cd.obj = Instantiate(_Card[i], p0, Quaternion.identity);
            cd.weight = _CardWeight[i];            
            _CardIns.Add(cd);

            _Start.Add(_CardIns[i].obj.transform.position);
            _P1.Add(start + new Vector3(p0.x, p0.y, p0.z));
            // Each fanned slot also sits 0.01 lower in z than the one before it, so slots differ
            // in depth as well as in x.
            _P2.Add(start + new Vector3(w * i, 0, -i * 0.01f));
        }
        _P3 = GameObject.Find("p3").transform.position;
    }
	
	private void Update () {
        // Both checks read the same key, so one Z press flips cont and cont2 together.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            cont = !cont;
        }
        if (Input.GetKeyDown(KeyCode.Z))
        {
            cont2 = !cont2;
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            // Each press starts a new coroutine without stopping running ones, so several
            // animations can move the same transforms in one frame.
            StartCoroutine(StackHand());
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            StartCoroutine(FanHand());
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            StartCoroutine(SwapCards());
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            StartCoroutine(GatherHand());
        }
    }

    private IEnumerator StackHand()
    {
        bool finish = false;
        // Every animation runs over t = 0.25 seconds: k = ct / t grows with frame time and is
        // clamped to 1 on the last frame, about 15 frames at 60 fps.
        float t = 0.25f;
        float ct = 0f;
        for (int i = 0; i < _CardIns.Count; ++i)
        {
            // Clearing is_new ends any running blink at its next wake, and clearing is_play lets a
            // later swap start blinking again.
            _CardIns[i].is_new = false;
            _CardIns[i].is_play = false;
        }
        while (!finish)
        {
            ct += Time.deltaTime;
            float k = ct / t;
            if (k > 1) { k = 1; finish = true; }

            for (int i = 0; i<_CardIns.Count; ++i)
            {
                TranslateTo(_CardIns[i].obj, _Start[i], _P1[i], k, 1);
            }
            yield return new WaitForEndOfFrame();
        }

        if (cont) { 
            StartCoroutine(FanHand());
        }
    }
    
    private IEnumerator FanHand()
    {
        bool finish = false;
        float t = 0.25f;
        float ct = 0f;
        // After sorting, slot i holds the card of i-th lowest weight; _Card and _CardWeight are
        // reordered with _CardIns, so slot i's prefab and weight stay those of its card.
        List<CardData> order = new List<CardData>(_CardIns);
        // List.Sort is not stable, but weights stay distinct, so the ascending order is fully
        // determined.
        _CardIns.Sort((a, b) =>
        {
            if (a.weight > b.weight) return 1;
            else if (b.weight > a.weight) return -1;
            else return 0;
        });
        List<GameObject> card = new List<GameObject>(_Card);
        List<int> card_weight = new List<int>(_CardWeight);
        for (int i = 0; i < _CardIns.Count; ++i)
        {
            // IndexOf compares references and finds the card's slot j before sorting; with weights
            // [4,0,2], slot 0 takes prefab and weight from j=1, slot 1 from j=2 and slot 2 from
            // j=0.
            int j = order.IndexOf(_CardIns[i]);
            _Card[i] = card[j];
            _CardWeight[i] = card_weight[j];
        }
        while (!finish)
        {
            ct += Time.deltaTime;
            float k = ct / t;
            if (k > 1) { k = 1; finish = true; }

            // Positions belong to slots and are not reordered, so each card moves from its new
            // slot's _P1 to that slot's _P2.
            for (int i = 0; i < _CardIns.Count; ++i)
            {
                TranslateTo(_CardIns[i].obj, _P1[i], _P2[i], k, 1);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator SwapCards()
    {
        bool finish = false;
        float t = 0.25f;
        float ct = 0f;
        // The second pick differs from the first because getHandCard nulls the chosen slot; with
        // no candidates left, objs[0] throws ArgumentOutOfRangeException.
        HandCardData c1 = getHandCard();
        HandCardData c2 = getHandCard();

        HandCardData oc1 = getOtherHandCard();
        HandCardData oc2 = getOtherHandCard();

        while (!finish)
        {
            ct += Time.deltaTime;
            float k = ct / t;
            if (k > 1) { k = 1; finish = true; }
            // Outgoing cards shrink from scale 1 to 0 on their way to _P3, while incoming ones
            // grow from 0 to 1 on their way into the vacated slots.
            TranslateTo(c1.obj, _P2[c1.index], _P3, k, 1-k);
            TranslateTo(c2.obj, _P2[c2.index], _P3, k, 1-k);
            TranslateTo(oc1.obj, _P3, _P2[c1.index], k, k);
            TranslateTo(oc2.obj, _P3, _P2[c2.index], k, k);
            
            yield return new WaitForEndOfFrame();
        }

        // All four weights are read before any is overwritten, so each side receives the other's
        // value.
        int w1_1 = _CardWeight[c1.index];
        int w1_2 = _CardWeight[c2.index];

        int w2_1 = _CardWeight2[oc1.index];
        int w2_2 = _CardWeight2[oc2.index];

        // Refills the null entries the pickers left: hand slots now refer to the drawn _Card2
        // prefabs, and those _Card2 slots to the discarded hand prefabs.
        _Card[c1.index] = oc1.obj_src;
        _Card[c2.index] = oc2.obj_src;
        _CardWeight[c1.index] = w2_1;
        _CardWeight[c2.index] = w2_2;
        
        _Card2[oc1.index] = c1.obj_src;
        _Card2[oc2.index] = c2.obj_src;
        _CardWeight2[oc1.index] = w1_1;
        _CardWeight2[oc2.index] = w1_2;

        // The CardData entries stay in their slots and take over the incoming objects, which keeps
        // the parallel lists aligned.
        _CardIns[c1.index].obj = oc1.obj;
        _CardIns[c2.index].obj = oc2.obj;
        _CardIns[c1.index].weight = w2_1;
        _CardIns[c2.index].weight = w2_2;

        _CardIns[c1.index].is_new = true;
        _CardIns[c2.index].is_new = true;
        // These blinks keep going until is_new is cleared, which StackHand does.
        StartCoroutine(BlinkCard(_CardIns[c1.index]));
        StartCoroutine(BlinkCard(_CardIns[c2.index]));

        // By now c1 and c2 hold the only references to the outgoing objects, so destroying them
        // does not touch the hand.
        DestroyImmediate(c1.obj);
        DestroyImmediate(c2.obj);        
        if (cont2) { 
            StartCoroutine(GatherHand());
        }
    }

    private IEnumerator GatherHand()
    {
        bool finish = false;
        float t = 0.25f;
        float ct = 0f;
        while (!finish)
        {
            ct += Time.deltaTime;
            float k = ct / t;
            if (k > 1) { k = 1; finish = true; }

            for (int i = 0; i < _CardIns.Count; ++i)
            {
                // The reverse of FanHand's move: from each slot's _P2 back to its _P1.
                TranslateTo(_CardIns[i].obj, _P2[i], _P1[i], k, 1);
            }
            yield return new WaitForEndOfFrame();
        }
        if (cont2) { 
            StartCoroutine(FanHand());
        }
    }

    /// <summary>
    /// start ~ end까지 k비율대로 이동시킴.
    /// </summary>
    private void TranslateTo(GameObject obj, Vector3 start, Vector3 end, float k, float scale)
    {
        // Unity's == treats destroyed objects as null, so cards cleared by getHandCard or
        // destroyed mid-animation are skipped.
        if (obj == null ) { return; }
        obj.transform.position = Vector3.Lerp(start, end, k);
        // z scale stays 1, so scale 0.5 gives (0.5, 0.5, 1).
        obj.transform.localScale = new Vector3(scale, scale, 1);
    }

    private HandCardData getHandCard()
    {
        List<GameObject> objs = new List<GameObject>();
        for (int i = 0; i < _CardIns.Count; ++i)
        {
            if (_CardIns[i].obj != null)
            {
                objs.Add(_CardIns[i].obj);
            }
        }

        // The int overload of Random.Range excludes its upper bound, so idx is a valid index
        // whenever a card remains.
        int idx = Random.Range(0, objs.Count);

        HandCardData hc = new HandCardData();
        hc.obj = objs[idx];
        for (int i = 0; i < _CardIns.Count; ++i)
        {
            if (_CardIns[i].obj == hc.obj)
            {
                hc.index = i;
                hc.obj_src = _Card[i];
                // Marking the slot empty with a null object, weight -1 and a null prefab keeps it
                // out of the next pick until SwapCards refills it.
                _CardIns[i].obj = null;
                _CardIns[i].weight = -1;
                _Card[i] = null;
                break;
            }
        }
        return hc;
    }

    private HandCardData getOtherHandCard()
    {
        List<GameObject> objs = new List<GameObject>();
        for (int i = 0; i < _Card2.Count; ++i)
        {
            if (_Card2[i] != null)
            {
                objs.Add(_Card2[i]);
            }
        }

        int idx = Random.Range(0, objs.Count);

        HandCardData hc = new HandCardData();
        // Unlike getHandCard, this spawns a fresh instance of the chosen prefab at _P3.
        hc.obj = Instantiate(objs[idx], _P3, Quaternion.identity);
        for (int i = 0; i < _Card2.Count; ++i)
        {
            // Matches by prefab reference, so if one prefab fills several slots, the first such
            // slot is taken and cleared.
            if (_Card2[i] == objs[idx])
            {
                hc.index = i;
                hc.obj_src = _Card2[i];
                _Card2[i] = null;
                break;
            }
        }
        return hc;
    }

    private IEnumerator BlinkCard(CardData d)
    {
        // is_play stays true after the loop ends, until StackHand resets it.
        if (d.is_play) { yield break; }
        d.is_play = true;
        Color origin = new Color(1, 1, 1, 1);
        bool sw = false;
        while (true)
        {            
            if (d.obj == null) { break; }
            if (!sw)
            {
                // Reading .material gives this renderer its own material instance, so only this
                // card turns half grey.
                d.obj.GetComponent<Renderer>().material.color = new Color(0.5f, 0.5f, 0.5f, 1);
                sw = true;
            }
            else
            {
                d.obj.GetComponent<Renderer>().material.color = origin;
                sw = false;
            }

            // Checked after each toggle, so once is_new clears the loop exits at its next wake, at
            // most 0.5 seconds later.
            if (!d.is_new)
            {
                break;
            }
            yield return new WaitForSeconds(0.5f);
        }
        // Restores white in case the loop stopped in a grey phase, unless the card has been
        // destroyed.
        if (d.obj != null)
        {
            d.obj.GetComponent<Renderer>().material.color = origin;
        }
    }
}
