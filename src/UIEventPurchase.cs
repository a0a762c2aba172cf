/*
 * Shows a product's price when enabled and starts its purchase on request, but only when the IAP
 * controller reports ready. If the controller is not ready, the price label keeps its previous
 * text and DoSendBuy shows a dialog message instead. When it is ready, DoSendBuy turns on the
 * waiting state before making the purchase call.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEventPurchase : MonoBehaviour
{
	[SerializeField]
	private string _ProductID;
	[SerializeField]
	private Text _TextPrice;

	private void OnEnable()
	{
		if(RemoteIAPController.GetInstance().IsReady())
		{
			var product = RemoteIAPController.GetInstance().GetProductDetails(_ProductID);
			_TextPrice.text = product.price;
		}
	}

	public void DoSendBuy()
	{
		if(RemoteIAPController.GetInstance().IsReady())
		{
			Game.EnabledWaitingState(true);
			RemoteIAPController.GetInstance().PurchaseAndTracker(_ProductID);
		}else{
			Game.Instance.DoDialogMessage("ระบบยังไม่พร้อม\nกรุณารอสักครู่");
		}
	}
}
