/*
 * Holds the index of the first visible tab in a strip where _TabCount tabs show out of
 * _TabCountMax, and clamps that index when the strip is shifted.
 */
using UnityEngine;

public class TabBar : MonoBehaviour {

  private int _CurIndex                 = 0;
  public int _TabCount                  = 6;
  public int _TabCountMax               = 6;

  public int curIndex {
    get{ return _CurIndex; }
    set{ _CurIndex = value; }
  }
  
  public void SetTabMax(int set) {
    _TabCountMax                        = set;
  }

  protected void Start() {

  }

  /// <summary>
  /// Shifts the first visible tab by step and keeps it in the range 0 to _TabCountMax - _TabCount.
  /// </summary>
  public void MoveTab(int step) {
    int first                           = (curIndex + step);
    if(first < 0) {
      first                             = 0;
    }
    else if((first + _TabCount) >= _TabCountMax) {
      // With 6 shown out of 10, index 3 moved by 2 gives 5, which reaches past the end and becomes
      // 4.
      first                             = _TabCountMax - _TabCount;
    }
    // Catches the case where fewer tabs exist than are shown, so max minus count is negative.
    if(first < 0) {
      first                             = 0;
    }
    curIndex                            = first;
  }

  protected void OnMouseDrag() {
    
  }

  protected void OnMouseDown() {

  }

  protected void OnMouseUp() {

  }
}
