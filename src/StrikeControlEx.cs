/*
 * Draws a strike-through line over a price with no icon, moving the LineRenderer end 9 units per
 * non-comma character past a start x of 9, while commas add no width.
 */
using UnityEngine;

public class StrikeControlEx : MonoBehaviour {

  private Vector3[] _Pos                  = new Vector3[] { new Vector3() { x = -0.05f, y = -0.01f, z = -1 }, new Vector3() { x = (9), y = -0.01f, z = -1 } };

  public void DoUpdate(string price) {
    LineRenderer line                     = GetComponent<LineRenderer>();
    if(price == null) {
      line.enabled                        = false;
      return;
    }
    line.SetPosition(0, _Pos[0]);
    Vector3 end                           = _Pos[1];
    string digits                         = string.Empty;
    int commas                            = 0;
    for(int i = 0; i < price.Length; i++) {
      if(price[i].Equals(',')) {
        commas                            = commas + 1;
        continue;
      }
      digits                              = digits + price[i].ToString();
    }
    // For "1,250" the end x is 9 + 3 × 9 + 1 × 0 = 36, and an empty string gives 9 − 9 = 0.
    line.SetPosition(1, new Vector3(end.x + ((digits.Length - 1) * (9)) + (commas * 0), end.y, end.z));
    line.enabled                          = true;
  }
}
