using UnityEngine;

/// <summary>
/// On each enable, shows _Buyed and hides _Buy when the user's BuyAlready map has key 5000.
/// Otherwise it does the reverse, including when there is no user or no map.
/// </summary>
public class Event10BathStatus : MonoBehaviour 
{
	[SerializeField]
	private GameObject _Buy;

	[SerializeField]
	private GameObject _Buyed;
	
	public Event10BathStatus() {}
	
	private void OnEnable()
	{
		UpdateStatus();
	}
	
	public void UpdateStatus()
	{
		bool alreadyBuy = false;
		
		User user = Game.GetInstance().GetUser();
		if (user != null)
		{
			if (user.BuyAlready != null)
			{
				if (user.BuyAlready.ContainsKey(5000))
				{
					alreadyBuy = true;
				}
			}
		}
		
		_Buy.SetActive(!alreadyBuy);
		_Buyed.SetActive(alreadyBuy);
	}
}
