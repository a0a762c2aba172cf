/*
 * Holds one glyph quad's four corner positions and four texture coordinates as public serializable
 * fields.
 */
using UnityEngine;


namespace TMPro
{
    [System.Serializable]
    public class Glyph2D
    {
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 bottomRight;
        public Vector3 topRight;

        public Vector2 uv0;
        public Vector2 uv1;
        public Vector2 uv2;
        public Vector2 uv3;
    }
}
