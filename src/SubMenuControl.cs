/*
 * Toggles a set of child menu entries found by name under _Root. Start hides them and flattens
 * their y scale. Each pointer click either opens them, by activating them and tweening y scale to
 * 1, or closes them, by tweening back to 0 and deactivating them once the half-second tween has
 * had time to end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class SubMenuControl : MonoBehaviour, IPointerClickHandler {

  public Transform _Root;
  public string[] _Name;
  private List<GameObject> _Object;
  private bool _Show;

  protected void Start() {

    if(_Name == null) {
      return;
    }

    _Object = new List<GameObject>();
    for(int i = 0; i < _Name.Length; i++) {

      Transform child = _Root.transform.Find(_Name[i]);
      if(child != null) {
        child.gameObject.SetActive(false);
        child.gameObject.transform.localScale  = new Vector3(child.gameObject.transform.localScale.x, 0, child.gameObject.transform.localScale.z);
        _Object.Add(child.gameObject);
      }
    }
  }

  public void OnPointerClick(PointerEventData eventData) {
    if(_Object == null) {
      return;
    }
    _Show = !_Show;

    for(int i = 0; i < _Object.Count; i++) {
      if(_Show) {
        _Object[i].SetActive(true);
        iTween.ScaleTo(_Object[i], iTween.Hash("y", 1, "time", 0.5f, "easetype", "easeOutBack"));
      }
      else {
        iTween.ScaleTo(_Object[i], iTween.Hash("y", 0, "time", 0.5f, "easetype", "easeInBack"));

        StartCoroutine(DelayUpdate(_Object[i], 0.5f));
      }
    }
  }

  private IEnumerator DelayUpdate(GameObject obj, float t) {
    yield return new WaitForSeconds(t);
    // _Show is read when the wait ends, so a click that reopens the menu within the half second
    // leaves the entry active.
    obj.SetActive(_Show);
  }
}
