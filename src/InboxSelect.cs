/*
 * Forwards clicks on an inbox entry, passing its parent object, to the inbox window, and swaps the
 * entry's background sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InboxSelect : MonoBehaviour, IPointerClickHandler {

    public void OnPointerClick(PointerEventData eventData)
    {
        ResManage.ui_inbox.DoSelect(transform.parent.gameObject);
    }

    public void SetSprite(Sprite sprite)
    {
        transform.Find("bg_button/mail_narmal").GetComponent<Image>().sprite = sprite;
    }
}
