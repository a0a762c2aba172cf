/*
 * Draws a paged bar of shortcut slots, five buttons per page across nine pages, where each slot
 * holds a sticker or an item taken from Game.Instance.shortcutData. The previous and next buttons
 * change the page with wraparound and then redraw. UpdateShortCut picks the five data entries for
 * the current page and gives each button a drop handler that sends slot changes to the server.
 * UpdateShortcutVisual then sets each button's icon, tap action and drag payload. Drag payloads
 * are {type, id, slot}, and a drop with slot -1 adds to the target slot without clearing any
 * other.
 */
using UnityEngine;

/**
** shortcut 一次有5個項目 共九頁
** 
*/
public class UIShortCut : MonoBehaviour 
{
	public class ShortCutData {
		public ShortCutType _Type;
		public int _ID;
	}

	public enum ShortCutType:int {
		NONE = 0,
		STICKER = 1,
		ITEM = 2,
	}

	UIObjectButton	_BPrevious = null;
	UIObjectButton	_BNext	= null;
	/// <summary>
	/// Page p covers data indices p*5 to p*5+4, so the third page (index 2) shows entries 10 to 14.
	/// </summary>
	public const int _ROW = 5;
	public const int _TABMAX = 9;
    int _CurTabIndex = 0;

	// Use this for initialization
	protected void Start() {
		_BPrevious = transform.Find("previous").GetComponent<UIObjectButton>();
		_BPrevious.SetOneTimeActive(false);
		_BPrevious.SetCallBack(UpdatePrevious);

		_BNext = transform.Find("next").GetComponent<UIObjectButton>();
		_BNext.SetOneTimeActive(false);
		_BNext.SetCallBack(UpdateNext);

		UpdateShortCut();
	}

	/// <summary>
	/// Stepping back from the first page wraps to the last one (index 8).
	/// </summary>
	void UpdatePrevious(object[] args) {
        _CurTabIndex--;
        if (_CurTabIndex < 0) {
            _CurTabIndex = _TABMAX - 1;
        }

        UpdateShortCut();
	}

	/// <summary>
	/// Stepping forward from index 8 wraps to page 0.
	/// </summary>
	void UpdateNext(object[] args) {
        _CurTabIndex++;
        if (_CurTabIndex >= _TABMAX) {
            _CurTabIndex = 0;
        }

        UpdateShortCut();
	}

	void UpdateTextPage() {
        // The label is one-based, so index 0 shows "1".
        string pageNum = (_CurTabIndex + 1).ToString();

        transform.Find("previous/page_up").GetComponent<TMPro.TextMeshPro>().text = pageNum;
        transform.Find("next/page_down").GetComponent<TMPro.TextMeshPro>().text = pageNum;
	}

    /// <summary>
    /// If the data array is null, the method returns before any button or the page label is
    /// touched.
    /// </summary>
    public void UpdateShortCut() {
        ShortCutData[] data = Game.Instance.shortcutData;
        if (data == null) {
            return;
        }

        ShortCutData d;
        int button_index = 0;
        // Buttons "data/0" to "data/4" are filled in order. When the data array ends before the
        // page does, the remaining buttons keep whatever they showed before.
        for (int i = 0; i < data.Length; i++) {
            int start = _CurTabIndex * _ROW;
            if (i >= start && i < (start + _ROW)) {

                d = data[i];
                UIObjectButton b = transform.Find("data/" + button_index).GetComponent<UIObjectButton>();
                // The target slot is the page start plus the button's numeric name. For example,
                // button "4" on page index 2 writes slot 14. The source slot is cleared before the
                // target is written, so moving a shortcut inside the bar empties its old slot.
                b.SetDropEvent(delegate(object[] drag_data) {
                    if (drag_data == null) return;
                    // type, id, shortcut_slot
                    int type = (int)drag_data[0];
                    int id = (int)drag_data[1];
                    int source_slot = (int)drag_data[2];

                    // Nothing is sent when there is no remote connection.
                    Remote remote = GameNetwork.GetInstance().GetRemote();
                    if (remote != null) {
                        if (source_slot != -1) {
                            remote.GetPacket().SendShortcutUpdate(source_slot, new ShortCutData() { _ID = 0, _Type = ShortCutType.NONE });
                        }
                        remote.GetPacket().SendShortcutUpdate(start + int.Parse(b.name), new ShortCutData() { _ID = id, _Type = (ShortCutType)type });
                    }
                }, false);

                button_index++;
                UpdateShortcutVisual(i, b, d);
            }
        }

        UpdateTextPage();
    }

    void UpdateShortcutVisual(int index, UIObjectButton b, ShortCutData d) {
        // A null entry or a NONE type goes to the branch that blanks the button.
        if (d != null && d._Type > ShortCutType.NONE) {
            if (d._Type == ShortCutType.STICKER) {
                        // Only stickers get a tap action, sending the sticker to the chat's
                        // current channel; item slots just show their icon and drop any earlier tap.
                        b.SetCallBack(delegate(object[] args) {
				            UIChat chat = Camera.main.GetComponent<UIChat>();
				            if (chat != null) {
                                StickerObject.SendSticker(d._ID, chat.current_channel);
				            }
			            });
		            b.UpdateStickerIconSprite(d._ID);
            } else if (d._Type == ShortCutType.ITEM) {
                        b.SetCallBack(null);
                        b.UpdateIconSprite(d._ID);
            }
            b._AudioClip = SoundManager.GetSound(SoundManager.SFXType.BUTTON);

            // The payload's third value is the global data index i. A drop on another slot clears
            // that slot, and a failed drop clears it here instead, so dragging a shortcut off the
            // bar deletes it.
            b.SetDragEvent(null, new object[] { d._Type, d._ID, index }, delegate(object[] drag_data) {
                if (drag_data == null) return;
                
                ShortCutDropFailed drop_check = b.GetComponent<ShortCutDropFailed>();
                if (drop_check != null && drop_check.IsDropFailed()) {
                    // 表示刪除動作
                    int shortcut_slot = (int)drag_data[2];
                    Remote remote = GameNetwork.GetInstance().GetRemote();
                    if (remote != null && shortcut_slot != -1) {
                        remote.GetPacket().SendShortcutUpdate(shortcut_slot, new ShortCutData() { _ID = 0, _Type = ShortCutType.NONE });
                    }
                }
            });
        } else {
            // Clearing the sprite, callback, sound and drag payload keeps an empty slot from
            // acting on data it held earlier.
            b.UpdateSprite(null, null, null, null);
            b.SetCallBack(null);
            b._AudioClip = null;
            b.SetDragEvent(null, null, null);
        }
    }
}
