/*
 * Forwards the new text of each edit in the search input to the friend screen, unless ResManage
 * has no friend screen; Enter does nothing.
 */
using UnityEngine;

public class InputUISearchEvent : MonoBehaviour
{
    protected void Start()
    {
    }
    public void OnInputChange(ChatInput.InputEvent event_data)
    {
        if (ResManage.found_friend)
            ResManage.ui_friend.OnInputChange(event_data._NewStr);
    }
    public void OnInputEnter(string text)
    {
    }
}
