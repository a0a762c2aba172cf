/*
 * A click selects the tutorial page whose index is this object's name, on the UITutorial two
 * parents up; the guide sound plays only when SelectPage accepts it.
 */
using UnityEngine;

class ControlTutorialDotChoose : MonoBehaviour
{
    protected void OnMouseUpAsButton()
    {
        UITutorial ui_tutorial = this.transform.parent.parent.GetComponent<UITutorial>();
        bool result = ui_tutorial.SelectPage(int.Parse(this.transform.name));
        if (result)
            SoundManager.PlayAudioClip(SoundManager.SFXType.GUIDE, Camera.main.transform.position, 1.0f);
    }
}
