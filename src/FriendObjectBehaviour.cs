/*
 * Drives one row of the friend list, showing a friend's fitted name, a dash for level, an avatar
 * and a toggle button. The toggle puts the friend's ID on the heart list for PLAYED friends or on
 * the invite list for UNPLAYED ones. The checked state lives in ResManage.ui_friend's lists, not
 * in the row: UpdateDisplay redraws the toggle from those lists whenever a row is reused, and a
 * press adds or removes the ID there. Init must run before UpdateDisplay, and it registers the row
 * with the ControlFriendBox on its parent.
 */
using UnityEngine;
using TMPro;

public class FriendObjectBehaviour : MonoBehaviour
{
    TextMeshPro _Name;
    TextMeshPro _Level;

    User.FacebookFriend _Friend;
    ClipMesh _ImageProfile;

    UIObjectButton _Button;

    /// <summary>
    /// The object's name must parse as an integer from 0 to 4, since it becomes the slot index in
    /// ControlFriendBox's five-slot array; any other name throws here.
    /// </summary>
    public void Init()
    {
        Transform t = transform.Find("t1");
        _Name = t.GetComponent<TextMeshPro>();
        t = transform.Find("t2");
        _Level = t.GetComponent<TextMeshPro>();

        _Button = transform.Find("button").GetComponent<UIObjectButton>();
        _Button.SetCallBack(this.OnButtonCheck, null);
        // Because the button is one-shot, Check, UnCheck and each early return in OnButtonCheck
        // call DoReset.
        _Button.SetOneTimeActive(true);

        _ImageProfile = transform.Find("avatar").GetComponent<ClipMesh>();

        ControlFriendBox control_fbox = transform.parent.GetComponent<ControlFriendBox>();
        control_fbox.AddFriendObject(int.Parse(transform.name), this);

        Reset();
    }
    /// <summary>
    /// Shows the checked look, with the collect sprite on every button state and its alpha version
    /// behind it. Unless no_func is set, it also adds the ID to the heart list for PLAYED or to the
    /// invite list for UNPLAYED; other modes change only the look.
    /// </summary>
    private void Check(string id, ControlFriendBox.FilterMode mode, bool no_func)
    {
        Sprite sp_alpha = Resources.Load<Sprite>("Friend/Request/collect");
        this._Button.UpdateSprite(sp_alpha, sp_alpha, sp_alpha);
        Sprite sp = Resources.Load<Sprite>("Friend/Request/alpha_collect");
        this.UpdateCheckBG(sp);
        this._Button.DoReset();

        // UpdateDisplay passes no_func true, so redrawing a reused row reflects the lists without
        // changing them.
        if (no_func == false)
        {
            if (mode == ControlFriendBox.FilterMode.PLAYED)
            {
                ResManage.ui_friend.AddSendHeart(id);
            }
            else if (mode == ControlFriendBox.FilterMode.UNPLAYED)
            {
                ResManage.ui_friend.AddInvite(id);
            }
        }
    }
    /// <summary>
    /// Reverse of Check: the alpha sprite on all button states, no background, and the ID removed
    /// from the matching list unless no_func is set.
    /// </summary>
    private void UnCheck(string id, ControlFriendBox.FilterMode mode, bool no_func)
    {
        Sprite sp = Resources.Load<Sprite>("Friend/Request/alpha_collect");
        this._Button.UpdateSprite(sp, sp, sp);
        this.UpdateCheckBG(null);
        this._Button.DoReset();

        if (no_func == false)
        {
            if (mode == ControlFriendBox.FilterMode.PLAYED)
            {
                ResManage.ui_friend.RemoveSendHeart(id);
            }
            else if (mode == ControlFriendBox.FilterMode.UNPLAYED)
            {
                ResManage.ui_friend.RemoveInvite(id);
            }
        }
    }

    void OnButtonCheck(params object[] args)
    {
        // A press that does nothing still resets the one-shot button, so the row answers again.
        if (this._Friend == null)
        {
            this._Button.DoReset();
            return;
        }
        if (!ResManage.found_friend)
        {
            this._Button.DoReset();
            return;
        }
        // A friend already on the list is toggled off; otherwise the friend is added only while
        // the list stays within UIFriend._MaxInvite.
        if (this._Friend._Flag == ControlFriendBox.FilterMode.PLAYED)
        {
            if (ResManage.ui_friend.FindSendRequest(this._Friend._ID))
            {
                this.UnCheck(this._Friend._ID, this._Friend._Flag, false);
            }
            else
            {
                // With a limit of 30 and 30 IDs already listed, 31 > 30 rejects the press and the
                // row stays unchecked.
                if (ResManage.ui_friend.GetListSendHeart().Count + 1 > UIFriend._MaxInvite)
                {
                    this._Button.DoReset();
                    return;
                }

                this.Check(this._Friend._ID, this._Friend._Flag, false);
            }
        }
        else if (this._Friend._Flag == ControlFriendBox.FilterMode.UNPLAYED)
        {
            if (ResManage.ui_friend.FindInvite(this._Friend._ID))
            {
                this.UnCheck(this._Friend._ID, this._Friend._Flag, false);
            }
            else
            {
                // Invites are counted on their own list against the same limit, separately from
                // hearts.
                if (ResManage.ui_friend.GetListInvite().Count + 1 > UIFriend._MaxInvite)
                {
                    this._Button.DoReset();
                    return;
                }

                this.Check(this._Friend._ID, this._Friend._Flag, false);
            }
        }
    }

    /// <summary>
    /// Formats slot + 1 with at least three digits: slot 0 gives "001", 9 gives "010", 99 gives
    /// "100" and 999 gives "1000".
    /// </summary>
    string GetSlotStr(int slot)
    {
        ++slot;
        if (slot < 10)
        {
            return "00" + slot;
        }
        else if (slot < 100)
        {
            return "0" + slot;
        }
        else
        {
            return slot.ToString();
        }
    }

    /// <summary>
    /// The blank state for an empty slot: no texts, avatar or check background, and the button put
    /// through DoVisualSelect.
    /// </summary>
    void Reset()
    {
        _Name.text = string.Empty;
        _Level.text = string.Empty;
        _ImageProfile.texture = null;
        UpdateCheckBG(null);

        _Button.DoVisualSelect();
    }
    /// <summary>
    /// Finds the button's "bg" child on every call; a null sprite leaves the check background
    /// empty.
    /// </summary>
    void UpdateCheckBG(Sprite sp)
    {
        _Button.transform.Find("bg").GetComponent<SpriteRenderer>().sprite = sp;
    }
    /// <summary>
    /// A null friend blanks the row, which is how ControlFriendBox clears all five rows before it
    /// redraws them.
    /// </summary>
    public void UpdateDisplay(int slot, User.FacebookFriend friend)
    {
        this._Friend = friend;
        if (this._Friend == null)
        {
            this.Reset();
            return;
        }
        string fit_name = Helper.GetNameFitWidth(friend._Name);
        this._Name.text = fit_name;
        this._Level.text = "-";

        // Falls back to the bundled default avatar when the friend has no linked user or that user
        // has no profile image.
        if (friend._User == null || friend._User.ProfileImage == null)
        {
            this._ImageProfile.texture = Resources.Load("Gear/avatar_default") as Texture;
        }
        else
        {
            this._ImageProfile.texture = friend._User.ProfileImage;
        }

        // The toggle is redrawn only when ResManage has a friend screen, and only for PLAYED or
        // UNPLAYED friends.
        if (ResManage.found_friend)
        {
            if (this._Friend._Flag == ControlFriendBox.FilterMode.PLAYED)
            {
                if (ResManage.ui_friend.FindSendRequest(this._Friend._ID))
                {
                    this.Check(this._Friend._ID, this._Friend._Flag, true);
                }
                else
                {
                    this.UnCheck(this._Friend._ID, this._Friend._Flag, true);
                }
            }
            else if (this._Friend._Flag == ControlFriendBox.FilterMode.UNPLAYED)
            {
                if (ResManage.ui_friend.FindInvite(this._Friend._ID))
                {
                    this.Check(this._Friend._ID, this._Friend._Flag, true);
                }
                else
                {
                    this.UnCheck(this._Friend._ID, this._Friend._Flag, true);
                }
            }
        }
    }
}
