/*
 * Wraps a TextMeshPro so that assigning text plays a pulse first: the label grows to 1.5 times its
 * size and back, and only then shows the new string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TextMeshTrans : MonoBehaviour {

  private TextMeshPro _Mesh;
  private string _Text;

  /// <summary>
  /// Before Start has found the TextMeshPro, reads return null and writes are dropped. After that,
  /// reads give the pending value, which may not be shown yet.
  /// </summary>
  public string text {
    get {
      if(_Mesh == null) {
        return null;
      }
      return _Text;
    }
    set {
      if(_Mesh == null) {
        return;
      }
      _Text                           = value;
      UpdateText();
    }
  }

  protected void Start() {
    _Mesh                             = GetComponent<TextMeshPro>();
  }

  private void UpdateText() {
    if(_Mesh == null) {
      return;
    }
    StartCoroutine(Transition());
  }

  private IEnumerator Transition() {
    float cur_t                       = (0.000f);
    float size                        = (0.500f);
    float speed                       = (3.000f);
    // At speed 3 per second the 0.5 growth takes about a sixth of a second each way. Clamping
    // cur_t to exactly size or 0 is what lets the != checks end the loops.
    while(cur_t != size) {
      cur_t                           = cur_t + (Time.deltaTime * speed);
      if(cur_t >= size) {
        cur_t                         = size;
      }
      transform.localScale            = new Vector3(1 + cur_t, 1 + cur_t, 1);
      yield return new WaitForEndOfFrame();
    }

    while(cur_t != 0.000f) {
      cur_t                           = cur_t - (Time.deltaTime * speed);
      if(cur_t < 0.000f) {
        cur_t = 0.000f;
      }
      transform.localScale            = new Vector3(1 + cur_t, 1 + cur_t, 1);
      yield return new WaitForEndOfFrame();
    }
    _Mesh.text                        = _Text;
  }
}
