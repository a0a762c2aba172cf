/*
 * Shows one player's seat display: a name label, a profile texture and five equipment slots
 * (frame, top, down, left, right), each drawn as a prefab instantiated under its own child
 * transform. Awake caches those children and their box colliders. VerifyUser decides whether a
 * user id belongs to this gear's chair before anything is drawn. UpdateGearData writes one slot
 * and then redraws through UpdateGear, which asks ItemsDB for each slot's prefab by callback and
 * then lays FakeEquipment on top. A slot's collider is enabled only while a real item prefab is
 * attached to it.
 */
using System.Collections.Generic;
using UnityEngine;

class Gear : MonoBehaviour
{
    Transform _Frame;
    Transform _Top;
    Transform _Down;
    Transform _Left;
    Transform _Right;

    TMPro.TextMeshPro _Name;
    ClipMesh _Avatar;

    /// <summary>
    /// Chair index this gear stands for. In a room it must equal the chair found for the user's
    /// seat. Outside a room only 0 passes, so the default -1 never shows anything there.
    /// </summary>
    public int _Code = -1;

    BoxCollider _CFrame;
    BoxCollider _CTop;
    BoxCollider _CDown;
    BoxCollider _CLeft;
    BoxCollider _CRight;

    public class DataSet
    {
        public int _UserID;
        public List<ItemData> _Data;
    }

    /// <summary>
    /// _Slot indexes the user's Equipment list directly, using the layout UpdateGear reads: 0 top,
    /// 1 down, 2 left, 3 right, 5 frame.
    /// </summary>
    public class DataUpdate
    {
        public int _UserID;
        public int _Slot;
        public ItemData _Data;
    }

    protected void Awake()
    {
        // Each named child must exist, because the lookups below are chained without null checks;
        // a missing child throws here.
        _Frame = transform.Find("frame");
        _Top = transform.Find("top");
        _Down = transform.Find("down");
        _Left = transform.Find("left");
        _Right = transform.Find("right");
        _Avatar = transform.Find("avatar").GetComponent<ClipMesh>();
        _Name = transform.Find("name").GetComponent<TMPro.TextMeshPro>();

        _CFrame = _Frame.GetComponent<BoxCollider>();
        _CTop = _Top.GetComponent<BoxCollider>();
        _CDown = _Down.GetComponent<BoxCollider>();
        _CLeft = _Left.GetComponent<BoxCollider>();
        _CRight = _Right.GetComponent<BoxCollider>();
    }

    // Verify
    User VerifyUser(int user_id)
    {
        Game game = Game.GetInstance();
        User user = game.GetUser();

        Room room = game.GetRoom();
        // In a room, the user is the local one when the id matches and is otherwise looked up in
        // the room; the seat is then mapped to a chair and compared with _Code.
        if (room != null)
        {
            if (user.Data.user_id != user_id)
                user = room.GetUserByUserID(user_id);
            int chair = ControlPlay.FindChair(room.GetSeatByUserID(user_id));
            if (chair != _Code)
                return null;
        }
        else
        {
            // Outside a room, the gear with code 0 accepts and returns the local user whatever id
            // is passed.
            if (_Code != 0)
                return null;
        }

        return user;
    }

    // Call by client
    public void UpdateGearData(DataUpdate data)
    {
        // Verify
        User user = VerifyUser(data._UserID);
        // An id that does not belong to this chair changes nothing, not even the stored equipment.
        if (user == null)
            return;

        // Update new equipment
        var equipment = user.Equipment;
        // The slot is written into the user's list before the redraw, so UpdateGear reads the new
        // item.
        equipment[data._Slot] = data._Data;

        // Load equipments
        UpdateGear(data._UserID);

        // Check outfit
        bool isFullOutfit = false;
        // All three branches test the same thing: frame, top and down ids must be consecutive. For
        // example, frame 10, top 11 and down 12 match, and the loop breaks at i = 0. Indexing [5]
        // needs at least six entries.
        for (int i = 0; i < equipment.Count; i++)
        {
            if (i == 1) // Down
            {
                if (equipment[1].item_id - equipment[5].item_id == 2 &&
                    equipment[1].item_id - equipment[0].item_id == 1)
                {
                    isFullOutfit = true;
                    break;
                }
            }
            else if (i == 0) // Top
            {
                if (equipment[0].item_id - equipment[5].item_id == 1 &&
                    equipment[1].item_id - equipment[0].item_id == 1)
                {
                    isFullOutfit = true;
                    break;
                }
            }
            else if (i == 5) // Frame
            {
                if (equipment[0].item_id - equipment[5].item_id == 1 &&
                    equipment[1].item_id - equipment[5].item_id == 2)
                {
                    isFullOutfit = true;
                    break;
                }
            }
        }
        if (isFullOutfit)
        {
            // Reports the achievement at 100 percent completion each time a full outfit is seen;
            // it is called with a null callback.
            Pritaza.GameSocial.UpdateAchievementHelper("com.selderio.slaveth.fashionista", 100.0, null);
        }
    }
    ///////////////////////////////////////////////////////////////////////////
    // call by loader
    void UpdateObject(GameObject resource, Transform trans)
    {
        // Clears every object already attached under the slot. Unity destroys them at the end of
        // the frame, so they stay in the hierarchy until then.
        foreach (Transform child in trans)
        {
            if (child != null)
                Destroy(child.gameObject);
        }

        // check resource
        if (resource != null)
        {
            // A null resource leaves the slot empty. Parenting with worldPositionStays false keeps
            // the prefab's local position, rotation and scale relative to the slot.
            var loaded_object = Instantiate(resource);
            loaded_object.name = "obj";
            loaded_object.transform.SetParent(trans, false); // Attach child
        }
    }
    void UpdateGear(int user_id)
    {
        // Runs the same chair check again, because UpdateGear can also be reached for any id.
        User holder = VerifyUser(user_id);
        if (holder != null)
        {
            // Update name
            string nameDisplay = Helper.NameTrim(
                holder.Profile.first_name, holder.Profile.middle_name, holder.Profile.last_name);
            // Falls back to the username when the trimmed name comes back null.
            if (nameDisplay == null)
                nameDisplay = holder.Data.username;

            _Name.text = nameDisplay;

            // Update avatar
            Texture tex = holder.ProfileImage;
            // A null profile texture keeps whatever avatar is already shown.
            if (tex != null)
            {
                _Avatar.texture = tex;
            }

            // Update gear
            List<ItemData> equipment = holder.Equipment;
            // This return also skips UpdateFakeEquipment below.
            if (equipment == null)
                return;

            int frame = equipment[5].item_id;
            ItemsDB.GetEquipment(frame, (prefab) =>
            {
                // The callback may run after the gear is destroyed; a destroyed Transform compares
                // equal to null in Unity, so that case is skipped.
                if (_Frame != null)
                {
                    if (prefab != null)
                    {
                        UpdateObject(prefab, _Frame);
                        if (_CFrame != null) _CFrame.enabled = true;
                    }
                    else
                    {
                        // When the frame has no item prefab, a default frame object is drawn
                        // without a collider. The down slot does the same with its own default;
                        // top, left and right are simply cleared.
                        UpdateObject(Resources.Load("Gear/default_frame") as GameObject, _Frame);
                        if (_CFrame != null) _CFrame.enabled = false;
                    }
                }
            });

            int top = equipment[0].item_id;
            ItemsDB.GetEquipment(top, (prefab) =>
            {
                if (_Top != null)
                {
                    if (prefab != null)
                    {
                        UpdateObject(prefab, _Top);
                        if (_CTop != null) _CTop.enabled = true;
                    }
                    else
                    {
                        UpdateObject(null, _Top);
                        if (_CTop != null) _CTop.enabled = false;
                    }
                }
            });

            int left = equipment[2].item_id;
            ItemsDB.GetEquipment(left, (prefab) =>
            {
                if (_Left != null)
                {
                    if (prefab != null)
                    {
                        UpdateObject(prefab, _Left);
                        if (_CLeft != null) _CLeft.enabled = true;
                    }
                    else
                    {
                        UpdateObject(null, _Left);
                        if (_CLeft != null) _CLeft.enabled = false;
                    }
                }
            });

            int right = equipment[3].item_id;
            ItemsDB.GetEquipment(right, (prefab) =>
            {
                if (_Right != null)
                {
                    if (prefab != null)
                    {
                        UpdateObject(prefab, _Right);
                        if (_CRight != null) _CRight.enabled = true;
                    }
                    else
                    {
                        UpdateObject(null, _Right);
                        if (_CRight != null) _CRight.enabled = false;
                    }
                }
            });

            int down = equipment[1].item_id;
            ItemsDB.GetEquipment(down, (prefab) =>
            {
                if (_Down != null)
                {
                    if (prefab != null)
                    {
                        UpdateObject(prefab, _Down);
                        if (_CDown != null) _CDown.enabled = true;
                    }
                    else
                    {
                        UpdateObject(Resources.Load("Gear/default_down") as GameObject, _Down);
                        if (_CDown != null) _CDown.enabled = false;
                    }
                }
            });
        }

        // Update fake equipment
        UpdateFakeEquipment(user_id);
    }

    /// <summary>
    /// Lays a second equipment list over the real one. Only slots whose prefab is found are
    /// replaced, so a missing fake item leaves the real or default object in place.
    /// </summary>
    void UpdateFakeEquipment(int user_id)
    {
        User holder = VerifyUser(user_id);
        if (holder != null)
        {
            // Update gear
            List<ItemData> equipment = holder.FakeEquipment;
            if (equipment == null)
                return;

            int frame = equipment[5].item_id;
            ItemsDB.GetEquipment(frame, (prefab) =>
            {
                if (_Frame != null && prefab != null)
                {
                    UpdateObject(prefab, _Frame);
                    if (_CFrame != null) _CFrame.enabled = true;
                }
            });

            int top = equipment[0].item_id;
            ItemsDB.GetEquipment(top, (prefab) =>
            {
                if (_Top != null && prefab != null)
                {
                    UpdateObject(prefab, _Top);
                    if (_CTop != null) _CTop.enabled = true;
                }
            });

            int left = equipment[2].item_id;
            ItemsDB.GetEquipment(left, (prefab) =>
            {
                if (_Left != null && prefab != null)
                {
                    UpdateObject(prefab, _Left);
                    if (_CLeft != null) _CLeft.enabled = true;
                }
            });

            int right = equipment[3].item_id;
            ItemsDB.GetEquipment(right, (prefab) =>
            {
                if (_Right != null && prefab != null)
                {
                    UpdateObject(prefab, _Right);
                    if (_CRight != null) _CRight.enabled = true;
                }
            });

            int down = equipment[1].item_id;
            ItemsDB.GetEquipment(down, (prefab) =>
            {
                if (_Down != null && prefab != null)
                {
                    UpdateObject(prefab, _Down);
                    if (_CDown != null) _CDown.enabled = true;
                }
            });
        }
    }

    /// <summary>
    /// Each of the five slot children and the avatar must carry a ControlActive component.
    /// </summary>
    public void ActiveGearObject(ControlActive.Data d)
    {
        _Frame.GetComponent<ControlActive>().DoGameActiveObject(d);
        _Top.GetComponent<ControlActive>().DoGameActiveObject(d);
        _Down.GetComponent<ControlActive>().DoGameActiveObject(d);
        _Left.GetComponent<ControlActive>().DoGameActiveObject(d);
        _Right.GetComponent<ControlActive>().DoGameActiveObject(d);
        _Avatar.GetComponent<ControlActive>().DoGameActiveObject(d);
    }

    /// <summary>
    /// Puts the display back into the same state UpdateGear gives to slots with no item. The name
    /// label is left unchanged.
    /// </summary>
    public void ClearData()
    {
        _Avatar.texture = Game.defaultAvatarTexture;
        UpdateObject(Resources.Load("Gear/default_frame") as GameObject, _Frame);
        if (_CFrame != null) _CFrame.enabled = false;

        UpdateObject(null, _Top);
        if (_CTop != null) _CTop.enabled = false;
        UpdateObject(null, _Left);
        if (_CLeft != null) _CLeft.enabled = false;
        UpdateObject(null, _Right);
        if (_CRight != null) _CRight.enabled = false;

        UpdateObject(Resources.Load("Gear/default_down") as GameObject, _Down);
        if (_CDown != null) _CDown.enabled = false;
    }
}
