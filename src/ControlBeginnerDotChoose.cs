/*
 * A click selects the dot whose index is this object's name, on the UIBeginner three parents up;
 * the flip sound plays only if SelectDot accepts it.
 */
using UnityEngine;

class ControlBeginnerDotChoose : MonoBehaviour 
{
    protected void OnMouseUpAsButton()
    {
        UIBeginner ui_beginner = this.transform.parent.parent.parent.GetComponent<UIBeginner>();
        bool result = ui_beginner.SelectDot(int.Parse(this.transform.name));
        if(result)
            SoundManager.PlayAudioClip(SoundManager.SFXType.BUTTON_FLIP, Camera.main.transform.position, 1.0f);
    }
}
