using UnityEngine;
using UnityEngine.EventSystems;

public class OpenUrlButtonEx : MonoBehaviour, IPointerClickHandler {	
	[SerializeField]private string UrlAll;
	[SerializeField]private string UrlWeb;
	[SerializeField]private string UrlAndroid;
	[SerializeField]private string UrlIOS;

	public void OnPointerClick (PointerEventData eventData) {

		string Url = UrlAll;
		// Without UrlAll the URL of the build's platform is used: web (and the editor), iOS, else Android.
		if(Url == null || Url.Equals(string.Empty))
		{
			#if UNITY_EDITOR || UNITY_WEBPLAYER || UNITY_WEBGL
			Url = UrlWeb;
			#elif UNITY_IPHONE
			Url = UrlIOS;
			#else
			Url = UrlAndroid;
			#endif
		}

		Application.OpenURL (Url);
	}
}
