/*
 * Makes the master slider scale the music, sound and voice sliders together. A press snapshots all
 * four values, and each drag frame sets every child to its snapshot times the master's current
 * value over the master's snapshot, which keeps their ratios. Start must have found the three
 * child sliders by scene path before any press.
 */
using UnityEngine;

public class PlayerSlideMaster : MonoBehaviour
{
    float save_master;
    float save_music;
    float save_sound;
    float save_voice;

    SlideBar music;
    SlideBar sound;
    SlideBar voice;

    void Start()
    {
        music = GameObject.Find("info_data/setting/slidebar_music/value/control").GetComponent<SlideBar>();
        sound = GameObject.Find("info_data/setting/slidebar_sound/value/control").GetComponent<SlideBar>();
        voice = GameObject.Find("info_data/setting/slidebar_voice/value/control").GetComponent<SlideBar>();
    }

    void OnMouseDown()
    {
        save_master = this.GetComponent<SlideBar>().value;
        save_music = music.value;
        save_sound = sound.value;
        save_voice = voice.value;
    }
    void OnMouseDrag()
    {
        if (this.save_master == 0.0f)
        {
            music.value = 0.0f;
            sound.value = 0.0f;
            voice.value = 0.0f;
        }
        else
        {
            // Example: a snapshot of master 0.8 and music 0.4, with master dragged to 0.4, sets
            // music to 0.4 × 0.4 / 0.8 = 0.2. A zero master snapshot takes the branch above and
            // forces all three to zero instead of dividing.
            music.value = this.GetComponent<SlideBar>().value * save_music / save_master;
            sound.value = this.GetComponent<SlideBar>().value * save_sound / save_master;
            voice.value = this.GetComponent<SlideBar>().value * save_voice / save_master;
        }
    }
}
