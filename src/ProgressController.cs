/*
 * Drives a loading bar. Start finds the "text" and "root" children and turns on the game's ground
 * freeze. UpdateProgress then slides the root horizontally in proportion to a percentage and shows
 * a message.
 */
using UnityEngine;

public class ProgressController : MonoBehaviour {
    /****************************************************************************************
    - Public
    ****************************************************************************************/
    /****************************************************************************************
    - Protected
    ****************************************************************************************/
    private float   _Start = -1.8f;
	private float 	_End = 1.8f;

	private GameObject 	_Progress;
    private Vector3     _StartPos;
	private float 		_Size;

    private TMPro.TextMeshPro _Text;

    private void Start() {
        _Text = transform.Find("text").GetComponent<TMPro.TextMeshPro>();
        _Progress = transform.Find("root").gameObject;
        // The bar travels 3.6 local units, from -1.8 to 1.8.
        _Size = _End - _Start;

        _StartPos = _Progress.transform.localPosition;

        Game.EnabledFreezeGround(true);
    }

    public void UpdateProgress(string message,float percent) {
        // Calls made before Start has run are ignored, because _Progress is still null.
        if(_Progress==null) return;

        Vector3 pos = _StartPos;
		// Percent is on a 0–100 scale and is not clamped; e.g. 50 gives x = -1.8 + 3.6 * 0.5 = 0,
		// while y and z keep their starting values.
		_Progress.transform.localPosition = new Vector3(_Start+(_Size*(percent/100)),pos.y,pos.z);
        _Text.text = message;
    }
    /****************************************************************************************
    - Private
    ****************************************************************************************/
}
