/*
 * On click, plays the button sound, loads a prefab by bundle and asset name through the game
 * loader, and instantiates it under the name asset_name. If loading returns null, it shows a
 * dialog message instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OpenUI : MonoBehaviour, IPointerClickHandler
{
	[SerializeField]
	private string bundle_name = string.Empty;
	[SerializeField]
	private string asset_name = string.Empty;

	public void OnPointerClick(PointerEventData eventData)
	{
		SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON, Camera.main.transform.position, 1f);
		var obj = Game.Instance.loader.Load<GameObject>(bundle_name, asset_name);
		if(obj != null)
		{
			var go = Instantiate(obj);
			go.name = asset_name;
		}else{
			Game.Instance.DoDialogMessage("ระบบยังไม่เปิดให้บริการค่ะ");
		}
	}
}
