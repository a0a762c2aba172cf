/*
 * Opens ResManage.ui_friend whenever this object receives a pointer click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OpenUIFriend : MonoBehaviour, IPointerClickHandler {	
	public void OnPointerClick (PointerEventData eventData) {
        ResManage.ui_friend.Open();		
	}
}
