/*
 * Watches the screen size every frame and asks the game to reposition its UI whenever the width or
 * height changes.
 */
using UnityEngine;

public class PortraitScale : MonoBehaviour {
    /****************************************************************************************
    - Public
    ****************************************************************************************/
    /****************************************************************************************
    - Protected
    ****************************************************************************************/
    protected void Update() {
        // Both fields start at zero, so the first Update with a nonzero screen size counts as a
        // change and triggers an initial layout.
        if(_ScreenWidth!=Screen.width||_ScreenHeight!=Screen.height) {
            _ScreenWidth  = Screen.width;
            _ScreenHeight = Screen.height;

            Game.Instance.DoUIPosition();
        }
    }
    /****************************************************************************************
    - Private
    ****************************************************************************************/
    private float _ScreenWidth;
    private float _ScreenHeight;
}
