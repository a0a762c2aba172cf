using UnityEngine;
using UnityEngine.EventSystems;

public class OpenUrlButtonEx : MonoBehaviour, IPointerClickHandler {	
	[SerializeField]private string UrlAll;
	[SerializeField]private string UrlWeb;
	[SerializeField]private string UrlAndroid;
	[SerializeField]private string UrlIOS;

	public void OnPointerClick (PointerEventData eventData) {

		string Url = UrlAll;
		// UrlAndroid is used whenever UrlAll is null or empty; UrlWeb and UrlIOS are never read.
		if(Url == null || Url.Equals(string.Empty))
		{
			Url = UrlAndroid;
		}

		Application.OpenURL (Url);
	}
}
