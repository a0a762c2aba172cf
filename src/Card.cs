/*
 * Card ids run from 1 to 52 and are grouped by (id - 1) / CARD_SUIT, so ids 1-4 form group 0 and
 * ids 49-52 form group 12; cards can only be played together when they share a group. random deals
 * a shuffled deck. GetCardCanDownList sorts a hand and, for each play size from one to four, uses
 * GetCardCanDown to find where same-group runs that beat the table start. UpdateCardCanDown turns
 * those start indexes into card ids. The public methods build a sorted id list from a hand
 * dictionary's keys, call these in that order, then grey out cards, pick a suggestion or check a
 * selection.
 */
using System.Collections.Generic;
using UnityEngine;

internal class Card
{
    /// <summary>
    /// Each list holds start indexes into the sorted hand of a playable run of one, two, three or
    /// four same-group cards. A list stays null when no run of that size qualifies or when that
    /// size was not searched.
    /// </summary>
    public class SuggestData
    {
        public SuggestData()
        {

        }

        public List<int> _Card1;
        public List<int> _Card2;
        public List<int> _Card3;
        public List<int> _Card4;
    }

   /// <summary>
   /// Used as the group size: dividing id - 1 by it maps each four consecutive ids to one group.
   /// </summary>
   public static int CARD_SUIT = 4 ;
    public static int CARD_COUNT = 13;
    /// <summary>
    /// Highest id; random deals ids 1 through MAX_CARD.
    /// </summary>
    public static int MAX_CARD = 52;

    /// <summary>
    /// Shuffles ids 1..52. Range(0, j + 1) includes j, so each card is swapped with an earlier one
    /// or stays in place.
    /// </summary>
    public static List<int> random()
    {

        List<int> MyIntList = new List<int>();
        for (int i = 1; i <= MAX_CARD; ++i)
        {
            MyIntList.Add(i);
        }

        // Walks j from 51 down to 0; at j = 0 Range(0, 1) returns 0, so the last step leaves the
        // first element in place.
        int j = MAX_CARD;
        while (--j >= 0)
        {
            int k = UnityEngine.Random.Range(0, j + 1);
            int temp = MyIntList[j];
            MyIntList[j] = MyIntList[k];
            MyIntList[k] = temp;
        }

        return MyIntList;
    }



    /// <summary>
    /// Sorts in place in ascending order, so the caller's list itself is reordered.
    /// </summary>
    public static void sort(ref List<int> sort)
    {
        sort.Sort(
            delegate (int a, int b)
            {
                if (a > b)
                {
                    return 1;
                }
                else if (b > a)
                {
                    return -1;
                }
                return 0;
            }
        );
    }

    /// <summary>
    /// Orders behaviours by card_id ascending, in place.
    /// </summary>
    public static void sort(ref List<CardObjectBehaviour> sort)
    {
        sort.Sort(
            delegate (CardObjectBehaviour a, CardObjectBehaviour b)
            {
                if (a.card_id > b.card_id)
                {
                    return 1;
                }
                else if (b.card_id > a.card_id)
                {
                    return -1;
                }
                return 0;
            }
        );
    }

    /// <summary>
    /// Slides a window of pair cards along the sorted hand from start_index. It records each start
    /// k whose cards all share one group and either have a higher top id than the table's highest
    /// card or outnumber the table's cards. Returns null, not an empty list, when no window
    /// qualifies. Example: hand [5,6,7,20], pair 2, empty table: windows (5,6) and (6,7) are both
    /// group 1 and pass, (7,20) mixes groups, so the result is [0,1].
    /// </summary>
    static List<int> GetCardCanDown(List<int> hand /*Sorted List*/, int pair, int start_index, List<int> table)
    {
        // Highest id on the table; stays 0 for an empty table, so any window beats it.
        int table_card = 0;
        int table_pair = table.Count;

        for (int i = 0; i < table.Count; ++i)
        {
            if (table[i] > table_card)
            {
                table_card = table[i];
            }
        }

        int k = start_index;

        List<int> l = null;

        for (;;)
        {
            // Stops once fewer than pair cards remain from k.
            if (k + (pair - 1) >= hand.Count)
            {
                break;
            }

            int type = -1;
            int card = 0;
            for (int j = 0; j < pair; ++j)
            {
                // Group of this card; if it differs from the first card's group, the window is
                // rejected.
                int i = (hand[k + j] - 1) / CARD_SUIT;
                if (hand[k + j] > card)
                {
                    card = hand[k + j];
                }

                if (type == -1)
                {
                    type = i;
                }
                else if (i != type)
                {
                    type = -1;
                    break;
                }
            }

            if ( type != -1 )
            {
                // A larger play wins regardless of rank, so a triple answers a single even with
                // lower ids.
                if (card > table_card || pair > table_pair)
                {
                    if (l == null)
                    {
                        l = new List<int>();
                    }

                    l.Add(k);
                }
            }

            ++k;
        }

        return l;
    }

    /// <summary>
    /// Sorts hand in place. With cards on the table, it searches the size equal to the table count
    /// starting at p1. For a one-card table it also searches triples from index 0, and for a
    /// two-card table quads from index 0, because more cards win outright. A table of more than
    /// four cards leaves every list null. An empty table searches all four sizes from index 0.
    /// </summary>
    static SuggestData GetCardCanDownList(List<int> table, List<int> hand)
    {
        SuggestData cd = new SuggestData();
        sort(ref hand);

        if( table.Count > 0 )
        {
            // First hand index whose group is at least the group of table[0]. It stays 0 if no
            // card reaches that group, and the rank test in GetCardCanDown then rejects the low
            // windows.
            int p1 = 0;

            for (int i = 0; i < hand.Count; ++i)
            {
                if( (hand[i] - 1) / CARD_SUIT >= (table[0] - 1) / CARD_SUIT )
                {
                    p1 = i;
                    break;
                }
            }

            if ( table.Count == 1 )
            {
                cd._Card1 = GetCardCanDown(hand, 1, p1, table);
                cd._Card3 = GetCardCanDown(hand, 3, 0, table);
            }
            else if (table.Count == 2)
            {
                cd._Card2 = GetCardCanDown(hand, 2, p1, table);
                cd._Card4 = GetCardCanDown(hand, 4, 0, table);
            }
            else if (table.Count == 3)
            {
                cd._Card3 = GetCardCanDown(hand, 3, p1, table);
            }
            else if (table.Count == 4)
            {
                cd._Card4 = GetCardCanDown(hand, 4, p1, table);
            }
        }
        else
        {
            cd._Card1 = GetCardCanDown(hand, 1, 0, table);
            cd._Card2 = GetCardCanDown(hand, 2, 0, table);
            cd._Card3 = GetCardCanDown(hand, 3, 0, table);
            cd._Card4 = GetCardCanDown(hand, 4, 0, table);
        }

        return cd;
    }

    /// <summary>
    /// Sets every card active again; UpdateCardCanDownList only ever deactivates cards.
    /// </summary>
    public static void ResetCardCanDownList(Dictionary<int , CardObjectBehaviour > hand)
    {
        foreach (KeyValuePair<int, CardObjectBehaviour> kv in hand)
        {
            kv.Value.CardActive(true);
        }
    }

    /// <summary>
    /// Expands each start index in sd into the ids hand[start] .. hand[start + count - 1] and
    /// appends those not yet in can_use. can_use therefore keeps ids in first-seen order without
    /// duplicates. Example: starts [0,1], count 2, hand [5,6,7] gives [5,6,7].
    /// </summary>
    static void UpdateCardCanDown(List<int> hand /*Sorted List*/, List<int> sd, int count, ref List<int> can_use)
    {
        for (int i = 0; i < sd.Count; ++i)
        {
            for (int j = 0; j < count; ++j)
            {
                bool add_card = false;
                int id = hand[sd[i] + j];

                for (int k = 0; k < can_use.Count; ++k)
                {
                    if (can_use[k] == id)
                    {
                        add_card = true;
                        break;
                    }
                }

                if (!add_card)
                {
                    can_use.Add(id);
                }
            }
        }
    }

    /// <summary>
    /// Greys out every card that belongs to no playable run of any size and clears its select and
    /// hover state. Cards that are in some run are left as they are. Returns false for an empty
    /// hand or when nothing is playable.
    /// </summary>
    public static bool UpdateCardCanDownList(Dictionary<int, CardObjectBehaviour> hand, List<int> table)
    {
        List<int> h = new List<int>();

        foreach (KeyValuePair<int, CardObjectBehaviour> kv in hand)
        {
            h.Add(kv.Key);
        }

        if (h.Count <= 0)
        {
            return false;
        }

        sort(ref h);

        List<int> cu = new List<int>();

        SuggestData sd = GetCardCanDownList(table, h);

        // All four sizes are merged, so a card counts as playable if any run of any size contains
        // it.
        if (sd._Card1 != null)
        {
            UpdateCardCanDown(h, sd._Card1 , 1, ref cu);
        }

        if (sd._Card2 != null)
        {
            UpdateCardCanDown(h, sd._Card2 , 2, ref cu);
        }

        if (sd._Card3 != null)
        {
            UpdateCardCanDown(h, sd._Card3 , 3, ref cu);
        }

        if (sd._Card4 != null)
        {
            UpdateCardCanDown(h, sd._Card4 , 4, ref cu);
        }

        // Removes the playable ids from h, leaving only the unplayable ones to deactivate.
        for (int i = 0 ; i < cu.Count; ++i)
        {
            for (int j = 0; j < h.Count; ++j)
            {
                if( cu[i] == h[j] )
                {
                    h.RemoveAt(j);
                    break;
                }
            }
        }

        for(int i = 0 ; i < h.Count; ++i)
        {
            CardObjectBehaviour card = null;
            if (hand.TryGetValue(h[i], out card))
            {
                card.CardActive(false);
                card.CancelSelectAndHover();
            }
        }

        return cu.Count > 0;
    }

    /// <summary>
    /// Suggests the smallest playable size, the first non-null list going from one card up to four.
    /// Run starts are ascending and can_use keeps first-seen order, so the first get_number ids are
    /// exactly the lowest run. Returns null for an empty hand and an empty list when nothing is
    /// playable.
    /// </summary>
    public static List<CardObjectBehaviour> GetSuggestCard(Dictionary<int, CardObjectBehaviour> hand, List<int> table)
    {
        List<int> h = new List<int>();

        foreach (KeyValuePair<int, CardObjectBehaviour> kv in hand)
        {
            h.Add(kv.Key);
        }

        if (h.Count <= 0)
        {
            return null;
        }

        sort(ref h);

        List<int> cu = new List<int>();
        int get_number = 0;

        SuggestData sd = GetCardCanDownList(table, h);

        if (sd._Card1 != null)
        {
            get_number = 1;
            UpdateCardCanDown(h, sd._Card1 , 1, ref cu);
        }
        else if (sd._Card2 != null)
        {
            get_number = 2;
            UpdateCardCanDown(h, sd._Card2 , 2, ref cu);
        }
        else if (sd._Card3 != null)
        {
            get_number = 3;
            UpdateCardCanDown(h, sd._Card3 , 3, ref cu);
        }
        else if (sd._Card4 != null)
        {
            get_number = 4;
            UpdateCardCanDown(h, sd._Card4 , 4, ref cu);
        }

        List<CardObjectBehaviour> l = new List<CardObjectBehaviour>();

        for(int i = 0 ; i < get_number; ++i )
        {
            CardObjectBehaviour mb = null;
            if( hand.TryGetValue(cu[i], out mb))
            {
                l.Add(mb);
            }
        }

        return l;
    }

    /// <summary>
    /// Clears every card's selection, then selects the suggested cards by sending them OnMouseDown.
    /// With an empty suggestion the hand just ends up deselected.
    /// </summary>
    public static void DoSuggestCard(Dictionary<int, CardObjectBehaviour> hand, List<int> table)
    {
        List<CardObjectBehaviour> l = GetSuggestCard(hand, table);
        if (l == null)
        {
            return;
        }


        foreach (KeyValuePair<int, CardObjectBehaviour> kv in hand)
        {
            kv.Value.CancelSelectAndHover();
        }

        for (int i = 0; i < l.Count; ++i)
        {
            l[i].OnMouseDown();
        }
    }

    /// <summary>
    /// Builds a play around the card the player clicked, preferring the largest playable size. Ids
    /// from all runs of that size are filtered to select's group. The result holds card ids
    /// starting with select, then walking to lower positions and, once it passes the start of the
    /// list, to higher ones. Returns null for an empty hand or when select is in no such run.
    /// </summary>
    public static List<int> DoSuggestCardSelect(Dictionary<int, CardObjectBehaviour> hand, List<int> table, CardObjectBehaviour select)
    {
        List<int> h = new List<int>();

        foreach (KeyValuePair<int, CardObjectBehaviour> kv in hand)
        {
            h.Add(kv.Key);
        }

        if (h.Count <= 0)
        {
            return null;
        }

        sort(ref h);

        List<int> cu = new List<int>();
        int get_number = 0;

        SuggestData sd = GetCardCanDownList(table, h);

        // Goes from 4 down to 1, so the largest size with a candidate is chosen, the opposite
        // order to GetSuggestCard.
        if (sd._Card4 != null)
        {
            get_number = 4;
            UpdateCardCanDown(h, sd._Card4, 4, ref cu);
        }
        else if (sd._Card3 != null)
        {
            get_number = 3;
            UpdateCardCanDown(h, sd._Card3, 3, ref cu);
        }
        else if (sd._Card2 != null)
        {
            get_number = 2;
            UpdateCardCanDown(h, sd._Card2, 2, ref cu);
        }
        else if (sd._Card1 != null)
        {
            get_number = 1;
            UpdateCardCanDown(h, sd._Card1, 1, ref cu);
        }

        cu = GetCardInGroup(cu, select.card_id);
        int str_index = -1;

        for (int i = 0; i < cu.Count; ++i)
        {
            if (cu[i] == select.card_id)
            {
                str_index = i;
                break;
            }
        }

        if( str_index == -1 )
        {
            return null;
        }

        int number = 0;
        int itor = 1;
        int step = -1;
        int p = str_index;

        List<int> l = new List<int>();

        l.Add(cu[p]);

        // Example: filtered ids [9,10,11,12], select 10 at index 1, size 3. Index 0 gives 9. Index
        // -1 flips the walk to step +1 and restarts itor, which gives 11, so the result is
        // [10,9,11].
        for (; number < get_number - 1; )
        {
            int applyp = p + itor * step;

            if (applyp < 0) { itor = 1; step = 1; applyp = p + itor * step;  }

            l.Add(cu[applyp]);

            ++number;
            ++itor;
        }

        return l;
    }

    /// <summary>
    /// True when the selection can be played. An empty selection passes and an empty hand fails.
    /// Otherwise every selected card must share one group and be part of a playable run whose size
    /// equals the selection count.
    /// </summary>
    public static bool VerifyInputCard(Dictionary<int, CardObjectBehaviour> hand, List<int> table, List<CardObjectBehaviour> select)
    {
        List<int> h = new List<int>();

        foreach (KeyValuePair<int, CardObjectBehaviour> kv in hand)
        {
            h.Add(kv.Key);
        }

        if (h.Count <= 0)
        {
            return false;
        }

        if (select == null || select.Count <= 0)
        {
            return true;
        }

        int wanted_type = (select[0].card_id - 1) / CARD_SUIT;
        for (int i = 1; i < select.Count; ++i)
        {
            if ( wanted_type != (select[i].card_id - 1) / CARD_SUIT )
            {
                return false;
            }
        }

        sort(ref h);

        List<int> cu = new List<int>();

        int select_car = select.Count;

        // Only the size equal to the selection count is collected. For a single card on the table
        // only sizes one and three are searched, so a two-card selection finds cu empty and fails.
        SuggestData sd = GetCardCanDownList(table, h);

        if( select_car == 1 && sd._Card1 != null)
        {
            UpdateCardCanDown(h, sd._Card1, 1, ref cu);
        }
        else if (select_car == 2 && sd._Card2 != null)
        {
            UpdateCardCanDown(h, sd._Card2, 2, ref cu);
        }
        else if (select_car == 3 && sd._Card3 != null)
        {
            UpdateCardCanDown(h, sd._Card3, 3, ref cu);
        }
        else if (select_car == 4 && sd._Card4 != null)
        {
            UpdateCardCanDown(h, sd._Card4, 4, ref cu);
        }

        for (int i = 0; i < select.Count; ++i)
        {
            bool found = false;
            for (int j = 0; j < cu.Count; ++j)
            {
                if (select[i].card_id == cu[j])
                {
                    // Removing the matched id keeps one candidate from satisfying two selected
                    // entries.
                    cu.RemoveAt(j);
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                return false;
            }
        }

        return true;
    }



    /// <summary>
    /// Linear search for id in l that writes every compared id to the Unity log.
    /// </summary>
    static bool FindCardInGroupCard(List<int> l, int id)
    {
        Debug.Log("b" + id);
        for (int i = 0; i < l.Count; ++i)
        {
            
            Debug.Log("mm " + l[i]);
            if (l[i] == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Keeps the ids of hand that share card's group, in their original order.
    /// </summary>
    public static List<int> GetCardInGroup(List<int> hand, int card)
    {
        List<int> l = new List<int>();
        int type = (card - 1) / CARD_SUIT;

        for (int i = 0; i < hand.Count; ++i)
        {
            int t2 = (hand[i] - 1) / CARD_SUIT;
            if (type == t2)
            {
                l.Add(hand[i]);

            }
        }

        return l;

    }

    /// <summary>
    /// True if any id in hand shares card's group.
    /// </summary>
    public static bool CheckCardInGroup(List<int> hand, int card)
    {
        int type = (card - 1) / CARD_SUIT;

        for (int i = 0; i < hand.Count; ++i)
        {
            int t2 = (hand[i] - 1) / CARD_SUIT;
            if (type == t2 )
            {
                return true;
            }

        }

        return false;
    }

    public static bool CheckCardInGroup(List<CardObjectBehaviour> hand, int card)
    {
        int type = (card - 1) / CARD_SUIT;

        for (int i = 0; i < hand.Count; ++i)
        {
            int t2 = (hand[i].card_id - 1) / CARD_SUIT;
            if (type == t2)
            {
                return true;
            }

        }

        return false;
    }

    /// <summary>
    /// Counts ids 49 to 52, the four ids of the highest group, 12.
    /// </summary>
    public static int CardType2Count(List<int> cards)
    {
        int c = 0;

        for(int i = 0 ; i < cards.Count; ++i)
        {
            if ( cards[i] == 49 ||
                cards[i] == 50 ||
                cards[i] == 51 ||
                cards[i] == 52
                )
            {
                c++;
            }
        }

        return c;
    }
}
