/*
 * Turns a sideways mouse drag into a single page flip on the UIBeginner two parents up. A press
 * records the start point and arms the drag; the first drag frame that has moved past 0.75 units
 * disarms it, so one press gives at most one flip.
 */
using UnityEngine;

class ControlBeginner : MonoBehaviour
{
    Vector2 _StartMousePosition = Vector2.zero;
    bool _OutControl = true;

    public void OnMouseDrag()
    {
        if (this._OutControl == true)
            return;

        if (this._StartMousePosition.x != Input.mousePosition.x)
        {
            // Distance in hundreds of pixels, signed by direction: starting at x 300 and dragging
            // to x 390 gives t = 0.9, past the threshold.
            float t = Input.mousePosition.x / 100.0f - _StartMousePosition.x / 100.0f;
            if (t > 0.75f || t < -0.75f)
            {
                this._OutControl = true;
                    
                bool result = this.transform.parent.parent.GetComponent<UIBeginner>().TapDot(t);
                if (result)
                    SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON_FLIP, Camera.main.transform.position, 1.0f);
            }
        }
    }
    public void OnMouseDown()
    {
        this._StartMousePosition = Input.mousePosition;
        this._OutControl = false;
    }
    public void OnMouseUp()
    {
        this._OutControl = true;
    }

}
