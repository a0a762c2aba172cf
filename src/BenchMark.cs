/*
 * Debug overlay: a text field and button set the quality level, and a label shows the frames
 * counted in each one-second window.
 */
using UnityEngine;

public class BenchMark: MonoBehaviour
{
    private int _CountFrame = 0;
    private int _ShowFrame = 0;

    void Awake()
    {
        t = QualitySettings.GetQualityLevel().ToString();
    }

    string t = "0";

    void OnGUI()
    {
        t = GUI.TextField(new Rect(130, 100, 50, 30), t);

        if (GUI.Button(new Rect(10, 100, 100, 30), "Quality Level "))
        {
            // Text that is not a number sets nothing.
            int level;
            if (int.TryParse(t, out level))
            {
                QualitySettings.SetQualityLevel(level);
            }
        }

        GUI.Label(new Rect(Screen.width - 100, 100, 200, 30), _ShowFrame + " FPS");
    }

    void Update()
    {
        // _Frame counts one second down; when it runs out the frames counted become the shown FPS,
        // e.g. 58 frames gives 58 FPS.
        _Frame -= Time.deltaTime;
        _CountFrame++;
        if (_Frame <= 0)
        {
            _Frame = 1.0f;
            _ShowFrame = _CountFrame;
            _CountFrame = 0;
        }
    }

    private float _Frame = 1.0f;
}
