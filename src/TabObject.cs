/*
 * Forwards mouse down, drag and up on a tab to the ControlSticker on its sibling "sticker_set". It
 * also tracks whether the pointer has moved far enough since the press to count as a drag rather
 * than a tap.
 */
using UnityEngine;

public class TabObject : MonoBehaviour {

  private bool _IsCancle                              = false;
  private Vector3 _Pos                                = Vector3.zero;

  protected void OnMouseUpAsButton() {
    if(_IsCancle) {
      return;
    }

  }

  protected void OnMouseDrag() {
    // Movement of more than 5 pixels on either axis from the press position marks the gesture as
    // cancelled, and the flag stays set until mouse up clears it.
    if(_Pos.x > (Input.mousePosition.x + (5.00f)) || (_Pos.x < (Input.mousePosition.x - (5.00f)))
    || _Pos.y > (Input.mousePosition.y + (5.00f)) || (_Pos.y < (Input.mousePosition.y - (5.00f)))
    ) {
      _IsCancle                                       = true;
    }

    ControlSticker sticker_set                          = transform.parent.Find("sticker_set").GetComponent<ControlSticker>();
    sticker_set.OnMouseDrag();
  }

  protected void OnMouseDown() {
    _Pos                                                = Input.mousePosition;

    ControlSticker sticker_set                          = transform.parent.Find("sticker_set").GetComponent<ControlSticker>();
    sticker_set.OnMouseDown();
  }

  protected void OnMouseUp() {
    _IsCancle                                           = false;

    ControlSticker sticker_set                          = transform.parent.Find("sticker_set").GetComponent<ControlSticker>();
    sticker_set.OnMouseUp();
  }
}
