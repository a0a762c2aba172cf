/*
 * Animates a TextMeshPro number counting up from zero, one digit place at a time. Setting text
 * removes commas, keeps one leading sign in _Pref and a trailing K or M in _Suff. A coroutine then
 * builds a list of values that fills each digit place in turn, shows them with a growing delay,
 * and raises stateFinish when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TextMeshTrans3 : MonoBehaviour {

  private TextMeshPro _Mesh;

  private bool _StateFinish                     = false;
  private string _Pref                          = string.Empty;
  private string _Suff                          = string.Empty;

  public bool stateFinish {
    get {
      return _StateFinish;
    }
  }

  public string text {
    get {
      if(_Mesh == null) {
        return null;
      }
      return _Mesh.text;
    }
    set {
      if(_Mesh == null) {
        return;
      }
      UpdateText(value);
    }
  }

  protected void Start() {
    _Mesh                                       = GetComponent<TextMeshPro>();
  }

  private void UpdateText(string number) {
    if(_Mesh == null) {
      return;
    }

    // After commas, sign and suffix are removed, every remaining character must be a digit; a
    // decimal point or any other character makes int.Parse throw below.
    number                                      = number.Replace(",", string.Empty);
    char c                                      = number[0];
    if(c.Equals('-') || c.Equals('+')) {
      _Pref                                     = c.ToString();
      number                                    = number.Substring(1, number.Length - 1);
    }
    else {
      _Pref                                     = string.Empty;
    }

    if(number[number.Length - 1].Equals('K') || number[number.Length - 1].Equals('M')) {
      _Suff                                     = number[number.Length - 1].ToString();
      number                                    = number.Substring(0, number.Length - 1);
    }
    else {
      _Suff                                     = string.Empty;
    }

    StartCoroutine(Transition(number));
  }

  private IEnumerator Transition(string number) {
    _StateFinish                                = false;

    List<int> show                              = new List<int>();
    show.Add(0);

    // Convert each char to integer
    int[] digits                                = new int[number.Length];
    for(int i = 0; i < number.Length; i++) {
      digits[i]                                 = int.Parse(number[i].ToString());
    }

    // With three or more digits the second place is counted before the first, and the rest follow
    // in order. For 352 the list is 0, 10 … 50, 150, 250, 350, 351, 352.
    if(digits.Length >= 3) {
      // Second digit first
      int num_2                                     = digits[1];
      if(num_2 > 0) {
        int cur_div                                 = (int)Mathf.Pow(10, digits.Length - 2);
        for(int i = 0; i < num_2; i++) {
          show.Add(cur_div * (i + 1));
        }
      }

      // Then the first digit
      int num_0                                     = digits[0];
      // Each place starts from the last value in the list, so the places add up and the last entry
      // equals the full number.
      int cur_val                                   = show[show.Count - 1];
      int cur_div_0                                 = (int)Mathf.Pow(10, digits.Length - 1);

      for(int i = 0; i < num_0; i++) {
        show.Add(cur_val + (cur_div_0 * (i + 1)));
      }

      // Then the remaining digits
      for(int i = 2; i < digits.Length; i++) {
        int num_other                               = digits[i];
        int cur_val_other                           = show[show.Count - 1];
        int cur_div_other                           = (int)Mathf.Pow(10, digits.Length - (i + 1));

        for(int z = 0; z < num_other; z++) {
          show.Add(cur_val_other + (cur_div_other * (z + 1)));
        }
      }
    }
    else {
      // With one or two digits the places fill from the left, so 45 gives 0, 10, 20, 30, 40, 41 …
      // 45.
      for(int i = 0; i < digits.Length; i++) {
        int num_other                               = digits[i];
        int cur_val_other                           = show[show.Count - 1];
        int cur_div_other                           = (int)Mathf.Pow(10, digits.Length - (i + 1));

        for(int z = 0; z < num_other; z++) {
          show.Add(cur_val_other + (cur_div_other * (z + 1)));
        }
      }
    }

    for(int i = 0; i < show.Count; i++) {
      // The stored sign and suffix wrap every shown step, not only the last.
      _Mesh.text                                = _Pref + Helper.Number(show[i]) + _Suff;
      // Delays grow by 0.0175 seconds per entry, so the count slows as it nears the target.
      yield return new WaitForSeconds(0.0175f * i);
    }

    _StateFinish                                = true;
  }
}
