/*
 * Shows a number string as a row of digit sprites, one child object per character, centered on
 * this object. Sprites for four packs are loaded into a shared dictionary on the first lookup. Set
 * measures the total pixel width from the sprites' textures, then places each glyph from left to
 * right, using Image components when this object has a RectTransform and SpriteRenderers
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SpriteNumber : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance; null until the first GetSprite call loads it.
    /// </summary>
    static Dictionary<string, Sprite> _Sprite = null;

    /// <summary>
    /// Keys are T, the pack number, an underscore and the character; only packs T2 and T4 have an x
    /// glyph.
    /// </summary>
    static private void LoadSprite()
    {
        _Sprite = new Dictionary<string, Sprite>();

        _Sprite.Add("T1_0", Resources.Load<Sprite>("Number/Type1/0"));
        _Sprite.Add("T1_1", Resources.Load<Sprite>("Number/Type1/1"));
        _Sprite.Add("T1_2", Resources.Load<Sprite>("Number/Type1/2"));
        _Sprite.Add("T1_3", Resources.Load<Sprite>("Number/Type1/3"));
        _Sprite.Add("T1_4", Resources.Load<Sprite>("Number/Type1/4"));
        _Sprite.Add("T1_5", Resources.Load<Sprite>("Number/Type1/5"));
        _Sprite.Add("T1_6", Resources.Load<Sprite>("Number/Type1/6"));
        _Sprite.Add("T1_7", Resources.Load<Sprite>("Number/Type1/7"));
        _Sprite.Add("T1_8", Resources.Load<Sprite>("Number/Type1/8"));
        _Sprite.Add("T1_9", Resources.Load<Sprite>("Number/Type1/9"));

        _Sprite.Add("T2_0", Resources.Load<Sprite>("Number/Type2/0"));
        _Sprite.Add("T2_1", Resources.Load<Sprite>("Number/Type2/1"));
        _Sprite.Add("T2_2", Resources.Load<Sprite>("Number/Type2/2"));
        _Sprite.Add("T2_3", Resources.Load<Sprite>("Number/Type2/3"));
        _Sprite.Add("T2_4", Resources.Load<Sprite>("Number/Type2/4"));
        _Sprite.Add("T2_5", Resources.Load<Sprite>("Number/Type2/5"));
        _Sprite.Add("T2_6", Resources.Load<Sprite>("Number/Type2/6"));
        _Sprite.Add("T2_7", Resources.Load<Sprite>("Number/Type2/7"));
        _Sprite.Add("T2_8", Resources.Load<Sprite>("Number/Type2/8"));
        _Sprite.Add("T2_9", Resources.Load<Sprite>("Number/Type2/9"));
        _Sprite.Add("T2_x", Resources.Load<Sprite>("Number/Type2/x"));

        _Sprite.Add("T3_0", Resources.Load<Sprite>("Number/Type3/0"));
        _Sprite.Add("T3_1", Resources.Load<Sprite>("Number/Type3/1"));
        _Sprite.Add("T3_2", Resources.Load<Sprite>("Number/Type3/2"));
        _Sprite.Add("T3_3", Resources.Load<Sprite>("Number/Type3/3"));
        _Sprite.Add("T3_4", Resources.Load<Sprite>("Number/Type3/4"));
        _Sprite.Add("T3_5", Resources.Load<Sprite>("Number/Type3/5"));
        _Sprite.Add("T3_6", Resources.Load<Sprite>("Number/Type3/6"));
        _Sprite.Add("T3_7", Resources.Load<Sprite>("Number/Type3/7"));
        _Sprite.Add("T3_8", Resources.Load<Sprite>("Number/Type3/8"));
        _Sprite.Add("T3_9", Resources.Load<Sprite>("Number/Type3/9"));

        _Sprite.Add("T4_0", Resources.Load<Sprite>("Number/Type4/0"));
        _Sprite.Add("T4_1", Resources.Load<Sprite>("Number/Type4/1"));
        _Sprite.Add("T4_2", Resources.Load<Sprite>("Number/Type4/2"));
        _Sprite.Add("T4_3", Resources.Load<Sprite>("Number/Type4/3"));
        _Sprite.Add("T4_4", Resources.Load<Sprite>("Number/Type4/4"));
        _Sprite.Add("T4_5", Resources.Load<Sprite>("Number/Type4/5"));
        _Sprite.Add("T4_6", Resources.Load<Sprite>("Number/Type4/6"));
        _Sprite.Add("T4_7", Resources.Load<Sprite>("Number/Type4/7"));
        _Sprite.Add("T4_8", Resources.Load<Sprite>("Number/Type4/8"));
        _Sprite.Add("T4_9", Resources.Load<Sprite>("Number/Type4/9"));
        _Sprite.Add("T4_x", Resources.Load<Sprite>("Number/Type4/x"));

    }

    static private Sprite GetSprite(string number, int pack)
    {
        if (_Sprite == null)
        {
            LoadSprite();
        }

        Sprite sprite = null;
        // pack is zero-based: pack 0 builds "T1_", so "7" looks up T1_7, and pack 1 with "x" finds
        // T2_x. An unknown key leaves sprite null.
        string sprite_key = "T" + (pack + 1) + "_";

        _Sprite.TryGetValue(sprite_key + number, out sprite);
        return sprite;
    }

    /// <summary>
    /// Sums each glyph's texture width in pixels; every character must have a sprite in the pack,
    /// since sp is dereferenced.
    /// </summary>
    float GetNumberWidth(string number, int pack)
    {
        float width = 0f;
        for (int i = 0; i < number.Length; ++i)
        {
            string glyph = number.Substring(i, 1);
            Sprite sp = GetSprite(glyph, pack);
            width += sp.texture.width;
        }
        return width;
    }

    public void Set(string number, int pack)
    {
        // Destroy takes effect at the end of the frame, so the old children are still present
        // during this frame.
        Clear();

        // Without a RectTransform the digits are world sprites, and pixel widths are divided by
        // 100 to get local units; UI widths stay in pixels.
        float toUnit = 1f;
        if (!GetComponent<RectTransform>())
        {
            toUnit = 100f;
        }

        float numbers = number.Length;
        float total_width = GetNumberWidth(number, pack) / toUnit;
        // Starting half the total width to the left centers the row: two 40 pixel digits in UI
        // give a total of 80, a start of -40, and centers at -20 and 20.
        float start_x = -total_width / 2f;
        float width = 0f;
        for (int i = 0; i < numbers; ++i)
        {
            string glyph = number.Substring(i, 1);
            Sprite sp = GetSprite(glyph, pack);

            GameObject obj = new GameObject(glyph);

            if (!GetComponent<RectTransform>())
            {
                SpriteRenderer render = obj.AddComponent<SpriteRenderer>();
                render.sprite = sp;
            }
            else
            {
                RectTransform rect = obj.AddComponent<RectTransform>();
                Image image = obj.AddComponent<Image>();
                image.sprite = sp;
                // Sizes the image to the sprite's own pixels, matching the widths used for layout.
                image.SetNativeSize();
            }

            // set parent
            obj.transform.SetParent(transform, false);

            float unit_width = sp.texture.width / toUnit;

            // Each glyph is centered in its own slot: the slot's left edge plus half its width.
            obj.transform.localPosition = new Vector3(start_x + width + (unit_width / 2.0f), 0, 0);
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);

            width += (unit_width);
        }
    }
    /// <summary>
    /// Removes every child, not only the digits created by Set.
    /// </summary>
    public void Clear()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }
}
