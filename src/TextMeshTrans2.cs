/*
 * Animates a TextMeshPro number counting from its shown value to a new one. Setting text starts a
 * coroutine that parses the old and new values and builds a list of intermediate numbers in
 * _RunCount equal steps plus a remainder. It shows each number with a growing delay and raises
 * stateFinish at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TextMeshTrans2 : MonoBehaviour {

  private TextMeshPro _Mesh;
  private bool _StateFinish                     = false;
  private string _Pref                          = string.Empty;
  private int _RunCount                         = 10;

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

  /// <summary>
  /// A leading '-' is kept as _Pref and counted with the number, so the shown steps carry their own
  /// sign. An empty string throws on number[0].
  /// </summary>
  private void UpdateText(string number) {
    if(_Mesh == null) {
      return;
    }

    if(number[0].Equals('-')) {
      _Pref                                     = "-";
      number                                    = number.Substring(1, number.Length - 1);
    }
    else {
      _Pref                                     = string.Empty;
    }

    StartCoroutine(Transition(number));
  }

  private IEnumerator Transition(string number) {
    _StateFinish                                = false;
    int new_num                                 = int.Parse(_Pref + number);
    int old_num                                 = 0;


    string old_str                              = string.Empty;
    // The current text is parsed with commas removed, so it must already hold an integer; any
    // other character makes int.Parse throw.
    for(int i = 0; i < _Mesh.text.Length; i++) {
      if(_Mesh.text[i].Equals(',')) {
        continue;
      }
      old_str                                   = old_str + _Mesh.text[i].ToString();
    }
    old_num                                     = int.Parse(old_str);


    List<int> show                              = new List<int>();
    show.Add(old_num);


    int cur_num                                 = old_num;
    int diff                                    = new_num - old_num;
    // Integer division and remainder truncate toward zero. From 100 to 125 the steps are 102, 104
    // … 120 and then 125; going to 75 they are 98 … 80 and then 75.
    int each_div                                = diff / _RunCount;
    int each_mod                                = diff % _RunCount;
    for(int i = 0; i < _RunCount; i++) {
      cur_num                                   = cur_num + each_div;
      show.Add(cur_num);
    }
    if(each_mod != 0) {
      cur_num                                   = cur_num + each_mod;
      show.Add(cur_num);
    }

    for(int i = 0; i < show.Count; i++) {
      _Mesh.text                                = Helper.Number(show[i]);
      // The delay grows with the index, so the counting slows: twelve entries wait 0.025 × (0 + 1
      // + … + 11) = 1.65 seconds in all.
      yield return new WaitForSeconds(0.025f * i);
    }

    _StateFinish                                = true;
  }
}
