/*
 * Forwards a row toggle's state to the inbox list, using its grandparent's name as the message id.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInboxSelect : MonoBehaviour
{
	public void OnValueChange()
	{		
		bool selected = GetComponent<Toggle> ().isOn;
		int id = int.Parse(transform.parent.parent.name);

		if (selected)
			ResManage.ui_inbox.SetSelect(id, 1);
		else
			ResManage.ui_inbox.SetSelect(id, 0);
	}
}
