/*
 * Shows the button only in the lobby scene; clicking it opens the theme inventory window.
 */
using UnityEngine;

public class ThemeButton : MonoBehaviour {

	protected void Start () {
    gameObject.SetActive(Game.Instance.IsSceneLobby());
	}

  public void DoOpen() {
    ResManage.ui_inventory_theme.Open();
  }
}
