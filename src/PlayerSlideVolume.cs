/*
 * Handles one volume slider, chosen by type, and keeps the master slider at least as high as the
 * slider being dragged. A press calls the matching off handler on ResManage.ui_setting, and None
 * and Max call nothing. At start and on release, all three slider values are copied into
 * ui_setting. drag is true only from the first drag frame until release.
 */
using UnityEngine;

public class PlayerSlideVolume : MonoBehaviour
{
    public enum PlayerVolumeType
    {
        None,
        Music,
        Sound,
        Voice,
        Max
    }

    public PlayerVolumeType type;
    public bool drag;

    void Start()
    {
        ResManage.ui_setting._PlayerSoundVolume = GameObject.Find("info_data/setting/slidebar_sound/value/control").GetComponent<SlideBar>().value;
        ResManage.ui_setting._PlayerMusicVolume = GameObject.Find("info_data/setting/slidebar_music/value/control").GetComponent<SlideBar>().value;
        ResManage.ui_setting._PlayerVoiceVolume = GameObject.Find("info_data/setting/slidebar_voice/value/control").GetComponent<SlideBar>().value;
    }

    void OnMouseDown()
    {
        switch (this.type)
        {
            case PlayerVolumeType.Music:
                ResManage.ui_setting.OnMusicOff(null);
                break;

            case PlayerVolumeType.Sound:
                ResManage.ui_setting.OnSoundOff(null);
                break;

            case PlayerVolumeType.Voice:
                ResManage.ui_setting.OnVoiceOff(null);
                break;
        }

    }
    void OnMouseDrag()
    {
        drag = true;

        // Example: master at 0.3 with this slider dragged to 0.6 raises master to 0.6; dragging
        // back to 0.2 leaves master at 0.6. The sliders are found by scene path each frame, so
        // these paths must match the scene.
        if (GameObject.Find("info_data/setting/slidebar_master/value/control").GetComponent<SlideBar>().value < this.GetComponent<SlideBar>().value)
        {
            GameObject.Find("info_data/setting/slidebar_master/value/control").GetComponent<SlideBar>().value = this.GetComponent<SlideBar>().value;
        }
    }
    void OnMouseUp()
    {
        drag = false;
        // All three values are saved, not just this slider's, so a release also stores values that
        // the master slider changed.
        ResManage.ui_setting._PlayerSoundVolume = GameObject.Find("info_data/setting/slidebar_sound/value/control").GetComponent<SlideBar>().value;
        ResManage.ui_setting._PlayerMusicVolume = GameObject.Find("info_data/setting/slidebar_music/value/control").GetComponent<SlideBar>().value;
        ResManage.ui_setting._PlayerVoiceVolume = GameObject.Find("info_data/setting/slidebar_voice/value/control").GetComponent<SlideBar>().value;
    }
}
