/*
 * Shows a chat line or sticker above one player's seat; each handler ignores data for another
 * chair, needs a seated user, and removes the previous balloon so only one shows at a time.
 */
using UnityEngine;

class BalloonChat : MonoBehaviour
{
    public int _Chair;

    private void AddChat(Data data)
    {
        if (_Chair != data._Chair)
            return;

        Game game = Game.GetInstance();
        Room room = game.GetRoom();
        int seat = ControlPlay.FindSeat(data._Chair);
        User user = room.GetSeatUser(seat);
        if (user == null)
        {
            print("BalloonChat : cannot find user chair#" + data._Chair);
            return;
        }

        // ObjectTextBox names its root "TextBox", so this finds the balloon left by an earlier
        // message.
        Transform origin = transform.Find("TextBox");
        if (origin != null)
        {
            Destroy(origin.gameObject);
        }

        ObjectTextBox text = new ObjectTextBox(data._Text, 2.0f);
        // The channel's enum value indexes chatColor.
        text.SetTextColor(ChatText.chatColor[(int)data._Channel]);
        text.SetBGColor(new Color(1, 1, 1, 0.7f));
        // objectSize carries 0.2 of padding, so subtracting it and halving centres the box on this
        // object; a 1.8-wide box gives x -0.8.
        text.SetPosition(transform, new Vector3(-(text.objectSize.x - 0.2f) / 2.0f, 0.5f, 0f), true);
        text.Show(3.0f);
    }

    private void AddSticker(Data data)
    {
        if (_Chair != data._Chair)
            return;

        Game game = Game.GetInstance();
        Room room = game.GetRoom();
        int seat = ControlPlay.FindSeat(data._Chair);
        User user = room.GetSeatUser(seat);
        if (user == null)
        {
            print("BalloonChat : cannot find user chair#" + data._Chair);
            return;
        }

        StickerEntry sticker = StickerDB.GetSticker(data.sticker_id);
        if (sticker == null)
        {
            return;
        }

        // A sticker replaces both an old sticker and any chat text.
        Transform origin = transform.Find("sticker");
        if (origin != null)
        {
            Destroy(origin.gameObject);
        }

        origin = transform.Find("TextBox");
        if (origin != null)
        {
            Destroy(origin.gameObject);
        }

        GameObject sticker_root = new GameObject();
        sticker_root.name = "sticker";
        sticker_root.transform.parent = transform;
        sticker_root.transform.localPosition = new Vector3(0f, 0f, -110f);
        // The object may arrive after the 3-second Destroy below; a destroyed root compares equal
        // to null, so late loads are dropped.
        StickerDB.GetObject(sticker.id, delegate (GameObject sticker_obj) {
            if (sticker_root != null)
            {
                Transform data_object = sticker_root.transform.Find("data");
                if (data_object != null)
                {
                    // DestroyImmediate removes the old copy now rather than at frame end, so two
                    // data children never exist together.
                    DestroyImmediate(data_object.gameObject);
                }
                GameObject sticker_copy = Instantiate(sticker_obj);
                sticker_copy.name = "data";
                // Reparenting keeps world position, so the prefab's own local offset is saved and
                // put back.
                Vector3 p = sticker_copy.transform.localPosition;
                sticker_copy.transform.parent = sticker_root.transform;
                sticker_copy.transform.localPosition = p;
            }
        });

        Destroy(sticker_root, 3.0f);
    }

    public class Data
    {
        public int _Chair;
        public string _Text = null;
        public int sticker_id;
        public ChatInput.ChatChannel _Channel;
    }
}
