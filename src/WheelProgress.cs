/*
 * Rotates its object about Z by -120 degrees per second, frame-rate independent.
 */
using UnityEngine;

public class WheelProgress : MonoBehaviour {
    void Update ( ) {
        transform.Rotate (0, 0, 120 * -Time.deltaTime);
    }
}
