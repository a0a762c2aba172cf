/*
 * Handles clicks and drags on one sticker in a sticker panel: mouse down and drag are forwarded to
 * the parent's ControlSticker, and a drag of more than 5 pixels marks the press as cancelled so
 * its click does nothing. A click on a sticker at scale 1 sends PlayIn to it; at any other scale
 * the sticker goes to the current chat channel through SendSticker. SendSticker shows the string
 * from ChatInput.ChatBlock as a local system line instead of sending whenever that string is not
 * null.
 */
using UnityEngine;

public class StickerObject : MonoBehaviour
{
    bool _IsCancle = false;
    Vector3 _Pos = Vector3.zero;

	/// <summary>
	/// PlayOut reaches the parent and all of its children, this object included, before PlayIn or
	/// the send.
	/// </summary>
	protected void OnMouseUpAsButton()
	{
		if(_IsCancle)
			return;

        transform.parent.BroadcastMessage("PlayOut");

        if (gameObject.transform.localScale.x == 1)
            gameObject.SendMessage("PlayIn");
        else
        {
            // The object's name must be an integer slot number, or int.Parse throws.
            int slot = int.Parse(name);
            UISticker uisticker = UISticker._Sticker;
            if (uisticker == null)
                return;

            int sticker_id = uisticker.GetStickerIDBySlot(slot);

            UIChat chat = Camera.main.GetComponent<UIChat>();
            if (chat != null)
                SendSticker(sticker_id, chat.current_channel);
        }
    }

    public static void SendSticker(int sticker_id, ChatInput.ChatChannel channel)
    {
        // -1 means no sticker for that slot, and an id missing from StickerDB also sends nothing.
        if (sticker_id == -1)
            return;
        StickerEntry entry = StickerDB.GetSticker(sticker_id);
        if (entry == null)
            return;

        string block = ChatInput.ChatBlock(null);
        if (block != null)
        {
            GameObject chat = GameObject.Find("chat/window/chat_box");
            if (chat != null)
            {
                ChatText text = chat.GetComponent<ChatText>();
                if (text != null)
                {
                    text.AddChat(string.Empty, block, ChatInput.ChatChannel.SYSTEM);
                }
            }
        }
        else
        {
            Remote remote = GameNetwork.GetInstance().GetRemote();
            if (remote != null)
            {
                Packet packet = remote.GetPacket();
                packet.SendSticker((int)channel, sticker_id);
                // The recent list is updated only after a packet has been sent.
                if (UISticker._Sticker != null)
                    UISticker._Sticker.UpdateRecent(sticker_id);
            }
        }
    }

	protected void OnMouseDrag()
	{
        // Any move of more than 5 pixels from the press position on either axis cancels the click.
        if (_Pos.x > Input.mousePosition.x + 5f || _Pos.x < Input.mousePosition.x - 5f || _Pos.y > Input.mousePosition.y + 5f || _Pos.y < Input.mousePosition.y - 5f)
            _IsCancle = true;

        ControlSticker control = transform.parent.GetComponent<ControlSticker>();
        control.OnMouseDrag();
    }

    protected void OnMouseDown()
	{
        _Pos = Input.mousePosition;
        ControlSticker control = transform.parent.GetComponent<ControlSticker>();
        control.OnMouseDown();
    }

    protected void OnMouseUp()
    {
        // Reset so the next press starts uncancelled.
        _IsCancle = false;
        ControlSticker control = transform.parent.GetComponent<ControlSticker>();
        control.OnMouseUp();
    }
}
