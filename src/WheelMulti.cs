/*
 * Fills the eight wheel slices with the current day's rewards, formatted by
 * Helper.changeWheelBonus, and plays a punch-scale animation on each. Start reads the day from the
 * UIDailyWheel on the main camera.
 */
using UnityEngine;
using TMPro;

public class WheelMulti : MonoBehaviour {
    void Start ( ) {
        UIDailyWheel wheel = Camera.main.transform.GetComponent<UIDailyWheel> ();
        UpdateMultiBoard (wheel.cur_day);
    }

    public static void UpdateMultiBoard ( int cur_day ) {
        // A day without reward data returns before any scene lookup.
        int[] wheel_reward = Game.Instance.dailyUserRewardData [cur_day];
        if (wheel_reward == null)
            return;

        GameObject multi = GameObject.Find ("multi/cross");
        // Slices are found by the names wheel/0 through wheel/7, so the reward array needs at
        // least eight entries.
        GameObject[] slice = new GameObject[8];
        for (int i=0; i<slice.Length; i++)
            slice [i] = GameObject.Find ("wheel/" + i.ToString ());
        string multi_text = multi.GetComponent<TextMeshPro>().text;
        switch (multi_text) {
            case "x 2": {
                UpdateValue (slice, wheel_reward, 1);
                break;
            }
            case "x 3": {
                UpdateValue (slice, wheel_reward, 1);
                break;
            }   
            case "x 4": {
                UpdateValue (slice, wheel_reward, 1);
                break;
            }
            case "x 5": {
                UpdateValue (slice, wheel_reward, 1);
                break;
            }
            default: {
                UpdateValue (slice, wheel_reward, 1);
                break;
            }
        }
    }

    private static void UpdateValue ( GameObject[] slices, int[] slot, int multi ) {
        for (int i=0; i<slices.Length; i++) {
            // Each slice's TextMeshPro text comes from the reward at the same index, and a missing
            // slice object throws here.
            slices[i].GetComponent<TextMeshPro>().text = Helper.changeWheelBonus (slot [i],multi);
            iTween.PunchScale (slices [i], iTween.Hash ("amount", Vector3.one));
        }
    }
}
