/*
 * Sets up a create-room dialog: shows the normal or special root depending on whether special is
 * positive, binds the close and create buttons from the child layout named after special, and for
 * special rooms displays how many of inventory item 401 the current user holds.
 */
using UnityEngine;

public class UICreateRoom : MonoBehaviour
{
	public GameObject _Normal;
	public GameObject _Special;
	private UIObjectButton _Close;
	private UIObjectButton _Create;

	public void DoSetUp(int special, UIObjectButton.CallBack close, UIObjectButton.CallBack create)
	{
		_Normal.SetActive(special <= 0);
		_Special.SetActive(special > 0);

		// The layout is looked up by the number converted to text, for example special 2 finds
		// child "2"; a missing child throws at the .gameObject access.
		GameObject layout = transform.Find("" + special).gameObject;

		GameObject obj = layout.transform.Find("close").gameObject;
		_Close = obj.GetComponent<UIObjectButton>();
		_Close.SetCallBack(close);

		obj = layout.transform.Find("create").gameObject;
		_Create = obj.GetComponent<UIObjectButton>();
		_Create.SetCallBack(create);

		if (special > 0)
		{
			User user = Game.Instance.GetUser() ;
			// The count stays 0 when there is no user or no inventory entry for item 401.
			int num_cookies = 0;

			if ( user != null )
			{
				User.InventoryData data = user.GetItemInventoryByID(401);
				if ( data != null )
					num_cookies = data.quantity;
			}
			obj = layout.transform.Find("text").gameObject;
			TMPro.TextMeshPro tm = obj.GetComponent<TMPro.TextMeshPro>();
			tm.text = Helper.Number(num_cookies);
		}
	}
}
