/*
 * Extension helpers turn a zero-terminated char array into a string and compare colors exactly, or
 * compare vectors and quaternions after scaling each component by an accuracy factor and
 * truncating it to int.
 */
using UnityEngine;


namespace TMPro
{
    public static class TMPro_ExtensionMethods
    {


        public static string ArrayToString(this char[] chars)
        {
            string s = string.Empty;
            // Copying stops at the first zero char or at the array end, so {'a','b','\0','c'}
            // yields "ab".
            for (int i = 0; i < chars.Length && chars[i] != 0; i++)
                s += chars[i];

            return s;
        }


        public static bool Compare(this Color32 a, Color32 b)
        {
            return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
        }


        public static bool Compare(this Vector3 v1, Vector3 v2, int accuracy)
        {
            // Truncation toward zero sets the tolerance: with accuracy 100, 0.123 and 0.129 both
            // give 12 and match, while 0.129 and 0.131 give 12 and 13 and do not.
            bool x = (int)(v1.x * accuracy) == (int)(v2.x * accuracy);
            bool y = (int)(v1.y * accuracy) == (int)(v2.y * accuracy);
            bool z = (int)(v1.z * accuracy) == (int)(v2.z * accuracy);

            return x && y && z;
        }

        public static bool Compare(this Quaternion q1, Quaternion q2, int accuracy)
        {
            bool x = (int)(q1.x * accuracy) == (int)(q2.x * accuracy);
            bool y = (int)(q1.y * accuracy) == (int)(q2.y * accuracy);
            bool z = (int)(q1.z * accuracy) == (int)(q2.z * accuracy);
            bool w = (int)(q1.w * accuracy) == (int)(q2.w * accuracy);

            return x && y && z && w;
        }
    }
}
