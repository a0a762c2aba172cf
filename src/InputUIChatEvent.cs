/*
 * Handles chat input. Empty text shows the like button unless it is blocked, and typing hides it.
 * Entered text can toggle a debug mode and run debug commands that print friends, wipe PlayerPrefs
 * or set the low-device flag.
 */
using UnityEngine;

public class InputUIChatEvent : MonoBehaviour
{
    UIChat _UIChat;

    protected void Start()
    {
        _UIChat = Camera.main.GetComponent<UIChat>();
    }

    public void OnInputChange(ChatInput.InputEvent event_data)
    {
        if (event_data._NewStr == string.Empty)
        {
            // The like button comes back only when it is hidden and likeBlock is not set.
            if (_UIChat.IsLikeButtonShow() == false && _UIChat.likeBlock == false)
            {
                _UIChat.ShowLikeButton(true);
            }
        }
        else
        {
            if (_UIChat.IsLikeButtonShow() == true)
            {
                _UIChat.ShowLikeButton(false);
            }
        }
    }

    public void OnInputEnter(string text)
    {
        if (text == string.Empty || text == null)
            return;

        // Any non-empty entry clears likeBlock.
        _UIChat.likeBlock = false;

        // Debug mode
        if (LoginController._Version != "release" && text == "@")
            Game.debug = !Game.debug;

        if (Game.debug)
        {
            if (text.Equals("friends"))
            {
                User user = Game.GetInstance().GetUser();
                if (user != null && user.FacebookFriends != null)
                {
                    var chatBox = GameObject.Find("chat/window/chat_box").GetComponent<ChatText>();
                    // The chat box lookup only decides whether to print; the friend names and ids
                    // go to the console log.
                    if (chatBox != null)
                    {
                        for (int i = 0; i < user.FacebookFriends.Count; i++)
                            print(user.FacebookFriends[i]._Name + "/" + user.FacebookFriends[i]._ID);
                    }
                }
            }

            if (text.Equals("del"))
            {
                // Deletes every PlayerPrefs key, including the saved login values.
                PlayerPrefs.DeleteAll();
            }

            if (text.Equals("low")
                || text.Equals("!low"))
            {
                if (text.Equals("low"))
                {
                    PlayerPrefs.SetInt("low_device", 1);
                }
                else
                {
                    PlayerPrefs.DeleteKey("low_device");
                }
            }
        }
    }
}
