using UnityEngine;

public class StrikeControlEx : MonoBehaviour {

  private Vector3[] _Pos                  = new Vector3[] { new Vector3() { x = -0.05f, y = -0.01f, z = -1 }, new Vector3() { x = (9), y = -0.01f, z = -1 } };

  /// <summary>
  /// Same strike-through as StrikeControl but with a coarser scale and no sale icon.
  /// </summary>
  public void DoUpdate(string digit) {
    LineRenderer v                        = GetComponent<LineRenderer>();
    if(digit == null) {
      v.enabled                           = false;
      return;
    }
    v.SetPosition(0, _Pos[0]);
    Vector3 am                            = _Pos[1];
    string lp                             = string.Empty;
    int ry                                = 0;
    for(int w = 0; w < digit.Length; w++) {
      if(digit[w].Equals(',')) {
        ry                                = ry + 1;
        continue;
      }
      lp                                  = lp + digit[w].ToString();
    }
    // Commas add nothing here, so "1,250" gives 9 + 3*9 = 36.
    v.SetPosition(1, new Vector3(am.x + ((lp.Length - 1) * (9)) + (ry * 0), am.y, am.z));
    v.enabled                             = true;
  }
}
