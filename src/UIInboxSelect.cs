using UnityEngine;
using UnityEngine.UI;

public class UIInboxSelect : MonoBehaviour
{
	public void OnValueChange()
	{		
		bool _select = GetComponent<Toggle> ().isOn;
		// The toggle sits two levels under the row whose name is the inbox id.
		int _id = int.Parse(transform.parent.parent.name);

		if (_select)
			ResManage.ui_inbox.SetSelect(_id, 1);
		else
			ResManage.ui_inbox.SetSelect(_id, 0);
	}
}
