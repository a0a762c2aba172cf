/*
 * Draws a strike-through line over a price label. From the price text it stretches a LineRenderer
 * from a fixed start point by a width for each character, and shows or hides the line together
 * with an optional "sale_icon" sprite child.
 */
using UnityEngine;

public class StrikeControl : MonoBehaviour {

  private Vector3[] _Pos                      = new Vector3[] { new Vector3() { x = -0.05f, y = -0.01f, z = -1 }, new Vector3() { x = (0.14f), y = -0.01f, z = -1 } };

  public void DoUpdate(string price) {
    LineRenderer line                         = GetComponent<LineRenderer>();
    Transform sale_icon                       = transform.Find("sale_icon");
    if(price == null) {
      line.enabled                            = false;
      if(sale_icon != null) {
        sale_icon.GetComponent<SpriteRenderer>().enabled = false;
      }
      return;
    }
    line.SetPosition(0, _Pos[0]);
    Vector3 end                               = _Pos[1];
    string digits                             = string.Empty;
    int commas                                = 0;
    for(int i = 0; i < price.Length; i++) {
      if(price[i].Equals(',')) {
        commas                                = commas + 1;
        continue;
      }
      digits                                  = digits + price[i].ToString();
    }
    // Every non-comma character counts as 0.14 wide and each comma as 0.02. For "1,250" the end x
    // is 0.14 + 3 × 0.14 + 0.02 = 0.58.
    line.SetPosition(1, new Vector3(end.x + ((digits.Length - 1) * 0.1400f) + (commas * 0.02f), end.y, end.z));
    line.enabled                              = true;
    if(sale_icon != null) {
      sale_icon.GetComponent<SpriteRenderer>().enabled  = true;
    }
  }
}
