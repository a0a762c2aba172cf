/*
 * Sets the preview image's sprite to the theme picture ItemsDB returns for an item id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemePreview : MonoBehaviour {

  [SerializeField] private Image _Preview;

  public void SetTheme(int item_id) {

    _Preview.sprite                = ItemsDB.GetThemePreview(item_id, _Preview);
  }
}
