/*
 * Pressing enter in the lobby's password field confirms the password with a null argument; text
 * changes are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputUIPasswordEvent : MonoBehaviour
{
    UILobby _UILobby;

    protected void Start()
    {
        _UILobby = Camera.main.GetComponent<UILobby>();
    }

    public void OnInputChange(ChatInput.InputEvent event_data)
    {
    }

    public void OnInputEnter(string text)
    {
        _UILobby.OnPasswordOK(null);
    }
}
