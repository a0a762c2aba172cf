/*
 * Drives one room tile in the lobby scroll view. On Start it finds its child text and sprite
 * renderers by name and registers itself with UIRoomLobby three levels up, then clears its
 * display. UpdateDisplay either fills the tile from a RoomLobby or resets it to the empty look,
 * picking the background by room status plus a per-slot lobby flag. The mouse handlers pass press,
 * drag and release on to ControlRoomLobby two levels up. A pointer that moves more than 5 pixels
 * cancels the click. A click creates a room on an empty tile, asks for a password on a locked one,
 * and otherwise joins.
 */
using UnityEngine;


public class RoomObjectBehaviour : MonoBehaviour
{
    private TMPro.TextMeshPro _K;
    private TMPro.TextMeshPro _Round;
    private TMPro.TextMeshPro _PPL;
    private TMPro.TextMeshPro _Name;
    private TMPro.TextMeshPro _TSlot;
    private SpriteRenderer _Sprite;
    private SpriteRenderer _MKey;
    private RoomLobby _RoomLobby;

    private int _Slot;
    private int _Special;
    private bool _IsCancle;

    private Vector3 _Pos = Vector3.zero;

    protected void Start()
    {
        _Sprite = GetComponent<SpriteRenderer>();

        Transform tf = transform.Find("k");
        _K = tf.GetComponent<TMPro.TextMeshPro>();

        tf = transform.Find("round");
        _Round = tf.GetComponent<TMPro.TextMeshPro>();

        tf = transform.Find("ppl");
        _PPL = tf.GetComponent<TMPro.TextMeshPro>();

        tf = transform.Find("name");
        _Name = tf.GetComponent<TMPro.TextMeshPro>();

        tf = transform.Find("slot");
        _TSlot = tf.GetComponent<TMPro.TextMeshPro>();

        tf = transform.Find("mkey");
        _MKey = tf.GetComponent<SpriteRenderer>();
        _MKey.enabled = false;

        //parent的parent才看得到RoomObject(設定名 scroll_view)
        UIRoomLobby ui = transform.parent.parent.parent.GetComponent<UIRoomLobby>();
        // The parent object's name must parse as an integer and is turned 0-based, so a parent
        // named "3" registers at index 2.
        ui.AddRoomObject(int.Parse(transform.parent.name) - 1, this);

        Reset();
    }

    /// <summary>
    /// Pads to at least three digits: 7 gives "007", 42 gives "042", 123 gives "123".
    /// </summary>
    public static string GetSlotStr(int slot)
    {
        if (slot < 10)
            return "00" + slot;
        else if (slot < 100)
            return "0" + slot;

        return slot.ToString();
    }

    private void Reset()
    {
        // Uses the _Special set by the last UpdateDisplay; at Start it is still 0. The key icon is
        // not touched here, and UpdateDisplay hides it first.
        _Sprite.sprite = Resources.Load<Sprite>("Lobby/create_room" + _Special);
        _K.text = string.Empty;
        _Round.text = string.Empty;
        _PPL.text = string.Empty;
        _Name.text = string.Empty;
    }

    public void UpdateDisplay(int slot, RoomLobby room_lobby)
    {
        _MKey.enabled = false;

        _Slot = slot;
        // The lobby flag for this slot is appended to every sprite path as a variant suffix.
        _Special = Game.Instance.lobbyFlag[slot];
        // Shown 1-based, so slot 0 displays "001".
        _TSlot.text = GetSlotStr(slot + 1);
        _RoomLobby = room_lobby;

        if (room_lobby == null)
            Reset();
        else
        {
            // A status outside the three named values leaves whatever sprite was shown before.
            if (_RoomLobby.GetRoomStatus() == RoomLobby.RoomStatus.NONE)
                _Sprite.sprite = Resources.Load<Sprite>("Lobby/bg_room" + _Special);
            else if (_RoomLobby.GetRoomStatus() == RoomLobby.RoomStatus.PLAYED)
                _Sprite.sprite = Resources.Load<Sprite>("Lobby/room_played" + _Special);
            else if (_RoomLobby.GetRoomStatus() == RoomLobby.RoomStatus.CONTINUE)
                _Sprite.sprite = Resources.Load<Sprite>("Lobby/continue_room" + _Special);

            _K.text = Helper.VeryShortNumber(room_lobby.GetGameCost());
            _Round.text = "2";
            // Shows the count against the seat limit, for example "3/4".
            _PPL.text = room_lobby.GetPlayerCount().ToString() + "/" + Room.MAX_PLAYER;
            _Name.text = room_lobby.GetName();
            Helper.ClipText(_Name, 0.85f);

            if (room_lobby.GetPWDLength() > 0)
                _MKey.enabled = true;
        }
    }

    public void OnMouseUpAsButton()
    {
        transform.localScale = new Vector3(1, 1, 1);

        // A press that turned into a drag does not count as a click.
        if (_IsCancle)
            return;

        UILobby ui = Camera.main.GetComponent<UILobby>();

        if (_RoomLobby == null)
        {
            ui.CreateRoom(_Slot, _Special);

            SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON, Camera.main.transform.position, 1);
        }
        else
        {
            if (_RoomLobby.IsLock())
                ui.KeyPassword(_RoomLobby.GetID());
            else
            {
                ui.JoinRoom(_RoomLobby.GetID(), string.Empty);

                SoundManager.PlayAudioClip(SoundManager.SFXType.PLAY, Camera.main.transform.position, 1);
            }
        }
    }

    protected void OnMouseDrag()
    {
        // Any move of more than 5 pixels on either axis from the press point cancels the click for
        // the rest of this press. Example: pressing at (100,200) and dragging to (106,200)
        // cancels.
        if (_Pos.x > Input.mousePosition.x + 5 || _Pos.x < Input.mousePosition.x - 5 || _Pos.y > Input.mousePosition.y + 5 || _Pos.y < Input.mousePosition.y - 5)
            _IsCancle = true;

        if (_IsCancle)
            transform.localScale = new Vector3(1, 1, 1);

        //parent的parent才看得到scroll_view(設定名 MapLevelUI)
        ControlRoomLobby control = transform.parent.parent.GetComponent<ControlRoomLobby>();
        control.OnMouseDrag();
    }

    protected void OnMouseDown()
    {
        // Shrinks to 95% as press feedback; release or a cancelled drag restores full size.
        transform.localScale = new Vector3(0.95f, 0.95f, 1f);

        _Pos = Input.mousePosition;

        //parent的parent才看得到scroll_view(設定名 MapLevelUI)
        ControlRoomLobby control = transform.parent.parent.GetComponent<ControlRoomLobby>();
        control.OnMouseDown();
    }

    protected void OnMouseUp()
    {
        transform.localScale = new Vector3(1, 1, 1);

        // Cleared on every release so the next press starts uncancelled.
        _IsCancle = false;

        //parent的parent才看得到scroll_view(設定名 MapLevelUI)
        ControlRoomLobby control = transform.parent.parent.GetComponent<ControlRoomLobby>();
        control.OnMouseUp();
    }
}
