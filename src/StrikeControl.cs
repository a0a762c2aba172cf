using UnityEngine;

public class StrikeControl : MonoBehaviour {

  private Vector3[] _Pos                      = new Vector3[] { new Vector3() { x = -0.05f, y = -0.01f, z = -1 }, new Vector3() { x = (0.14f), y = -0.01f, z = -1 } };

  /// <summary>
  /// Draws the strike-through over a price string, or hides it and the sale icon when the string is
  /// null.
  /// </summary>
  public void DoUpdate(string digit) {
    LineRenderer v                            = GetComponent<LineRenderer>();
    Transform ov                              = transform.Find("sale_icon");
    if(digit == null) {
      v.enabled                               = false;
      if(ov != null) {
        ov.GetComponent<SpriteRenderer>().enabled = false;
      }
      return;
    }
    v.SetPosition(0, _Pos[0]);
    Vector3 am                                = _Pos[1];
    string lp                                 = string.Empty;
    int ry                                    = 0;
    // Commas are counted apart from the other characters, because each one adds less width than a
    // digit.
    for(int w = 0; w < digit.Length; w++) {
      if(digit[w].Equals(',')) {
        ry                                    = ry + 1;
        continue;
      }
      lp                                      = lp + digit[w].ToString();
    }
    // Each character after the first adds 0.14 and each comma adds 0.02, so "1,250" gives 0.14 +
    // 3*0.14 + 0.02 = 0.58.
    v.SetPosition(1, new Vector3(am.x + ((lp.Length - 1) * 0.1400f) + (ry * 0.02f), am.y, am.z));
    v.enabled                                 = true;
    if(ov != null) {
      ov.GetComponent<SpriteRenderer>().enabled         = true;
    }
  }
}
