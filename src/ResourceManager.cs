/*
 * Lazily loads and caches card prefabs, the card back texture and the GUI skin from Resources,
 * each loaded only on its first request.
 */
using UnityEngine;

class ResourceManager
{
    private GUISkin _GUISkin;
    public const int SUIT_COUNT = 4;
    public const int CARD_COUNT = 13;
    string[] CARD_FOLDER = new string[] { "Card/Club/", "Card/Diamond/", "Card/Heart/", "Card/Spade/" };
    string[] CARD_NAME = new string[]{
			"3", "4", "5", "6", "7", "8", "9",
			"10", "j" , "q", "k", "a" , "2" };
    private GameObject[] _PrefebCard;

    private string CARD_BACK = "Card/back";
    private Texture _TextureBackCard;

    public GameObject[] GetPrefebCards()
    {
        if (_PrefebCard == null)
        {
            // Slot 0 stays empty: ids run 1 to 52 as 1 + rank*4 + suit, ranks ordered 3 up to 2
            // and suits club, diamond, heart, spade. Example: the 5 of hearts is i=2, j=2, giving
            // id 11; the 2 of spades gives 52.
            _PrefebCard = new GameObject[53];
            GameObject prefab = null;
            CardObjectBehaviour cardObject = null;
            for (int i = 0; i < CARD_COUNT; i++)
            {
                for (int j = 0; j < SUIT_COUNT; j++)
                {
                    prefab = Resources.Load(CARD_FOLDER[j] + CARD_NAME[i], typeof(GameObject)) as GameObject;
                    cardObject = prefab.GetComponent<CardObjectBehaviour>();
                    // The id is written onto each loaded prefab's component before the prefab is
                    // stored at that index.
                    cardObject.card_id = 1 + i * SUIT_COUNT + j;
                    _PrefebCard[cardObject.card_id] = prefab;
                }
            }
        }
        return _PrefebCard;
    }
    
    public Texture GetTextureBackCard()
    {
        if (_TextureBackCard == null)
        {
            _TextureBackCard = Resources.Load(CARD_BACK, typeof(Texture)) as Texture;
        }
        return _TextureBackCard;
    }

    public GUISkin GetGUISkin()
    {
        if (_GUISkin == null)
        {
            _GUISkin = Resources.Load("guiskin", typeof(GUISkin)) as GUISkin;
        }
        return _GUISkin;
    }
}
