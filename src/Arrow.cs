/*
 * Tilts this arrow against a spinning wheel: while the Roll component on roll reports a large
 * angle the arrow wobbles, and otherwise it leans as the wheel's z angle passes a mark.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {
   
	void Update () {

        angle = wheel.transform.eulerAngles.z;
        // At 10 or more rotateNum runs 0 to 10 by one and wraps; between 5 and 10 it runs 0 to 30
        // by three, a wider swing.
        if(roll.GetComponent<Roll>().angle >= 10f)
        {
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 310 + rotateNum);
            if (rotateNum < 10){
                rotateNum++;
            }
            else{
                rotateNum = 0;
            }
            return;
        }else if(roll.GetComponent<Roll>().angle >= 5f){
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 310 + rotateNum);

            if (rotateNum < 30){
                rotateNum = rotateNum + 3;
            }
            else{
                rotateNum = 0;
            }
            return;
        }
   
        for (int i = 0; i < mark.Length; i++)
        {
            // Marks are 45 degrees apart; within 10 degrees of one the lean grows with distance,
            // so angle 70 gives diff 2.5 and z 322.5.
            if (this.angle > mark[i] - area && this.angle < mark[i] + area)
            {
                float diff = Mathf.Abs(this.angle - mark[i]);
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, 310 + diff * 5f);
            }
        }
    }
    public GameObject wheel;
    public GameObject roll;
    private float angle;
    private float rotateNum = 0f;
    private float[] mark = new float[] { 22.5f, 67.5f, 112.5f, 157.5f, 202.5f, 247.5f, 292.5f, 337.5f };
    private float area = 10f;
}
