/*
 * Triangle line built by JLine.MakeLr, with its three vertices on a circle of radius _length
 * around the root.
 */
using UnityEngine;

public class JLine_triangle: JLine
{
    /// <summary>
    /// For _length 2 the vertices are (0, 2), (1.732, -1) and (-1.732, -1); the fifth point repeats
    /// the right vertex.
    /// </summary>
    public JLine_triangle(float _width, Color _color, Transform _root, float _length)
    {
        MakeLr("triangle", _width, _color, _root);
        lr.positionCount = 5;
        lr.SetPositions(new Vector3[5]);
        float x30 = _length * Mathf.Cos(30 * Mathf.Deg2Rad);
        float x60 = _length * Mathf.Cos(60 * Mathf.Deg2Rad);
        lr.SetPosition(0, new Vector3(0, _length, 0));
        lr.SetPosition(1, new Vector3(x30, -x60, 0));
        lr.SetPosition(2, new Vector3(-x30, -x60, 0));
        lr.SetPosition(3, new Vector3(0, _length, 0));
        lr.SetPosition(4, new Vector3(+x30, -x60, 0));
    }
}
