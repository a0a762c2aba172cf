/*
 * Pops an object in and out by scale with iTween. It scales in from 0.01 when started. Assigning
 * moveState plays in for FORWARD or out to 0.01 for any other value. isEnddForward and
 * isEndBackward report whether the last tween in each direction has finished.
 */
using UnityEngine;

public class UIAnimateScale : MonoBehaviour {

  public enum MoveState {
    FORWARD                                 = 0,
    BACKWARD                                = 1,
    NONE                                    = 2,
  }

  private MoveState move_state;
  public bool _Invert                       = false;
  public float _Width;
  public float _Height;

  private Vector3 _Position;

  public float speed_x                      = 1.00f;
  public float speed_y                      = 1.00f;

  private bool _IsEndForward                = true;
  private bool _IsEndBackward               = true;

  public MoveState moveState {
    get {
      return move_state;
    }
    set {
      move_state                            = value;
      Tween(move_state);
    }
  }

  public bool isEnddForward {
    get {
      return _IsEndForward;
    }
  }

  public bool isEndBackward {
    get {
      return _IsEndBackward;
    }
  }

  private void Tween(MoveState state) {
    if(state == MoveState.FORWARD) {
      PlayIn();
    }
    else {
      PlayOut();
    }
  }

  protected void Start() {
    PlayIn();
  }

  protected void PlayIn() {
    move_state                              = MoveState.FORWARD;
    // Snapping to 0.01 first makes every play-in start from the collapsed size, while play-out
    // tweens from wherever the scale is.
    transform.localScale                    = new Vector3(0.01f, 0.01f, transform.localScale.z);
    _IsEndForward                           = false;
    // iTween calls EndForward by name on this object when the half-second tween completes, so
    // renaming that method stops the flag from being set.
    iTween.ScaleTo(transform.gameObject, iTween.Hash("x", 1, "y", 1, "z", 1, "time", 0.5f, "oncomplete", "EndForward"));
  }

  protected void PlayOut() {
    move_state                              = MoveState.BACKWARD;
    _IsEndBackward                          = false;
    iTween.ScaleTo(transform.gameObject, iTween.Hash("x", 0.01f, "y", 0.01f, "z", 1, "time", 0.5f, "oncomplete", "EndBackward"));
  }

  private void EndForward() {
    _IsEndForward                           = true;
  }

  private void EndBackward() {
    _IsEndBackward                          = true;
  }
}
