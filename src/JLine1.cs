/*
 * Draws shapes on an assigned LineRenderer in local XY: a circle of radius 270 at Start,
 * rectangles, and a triangle.
 */
using UnityEngine;

public class JLine1 : MonoBehaviour
{
    public LineRenderer lr;

    private float Theta;
    private float ThetaScale;
    private float radius;
    private int Size;

    void Start()
    {
        MakeCircle(10);
    }

    /// <summary>
    /// Worked example for posCnt 10: ThetaScale is 0.1, Size is 11, and 12 points are written, 36
    /// degrees apart from 36 to 432. The last two points overlap the first two, which closes the
    /// loop.
    /// </summary>
    private void MakeCircle(int posCnt)
    {
        Theta = 0f;
        ThetaScale = 1f / posCnt;
        Size = (int)((1f / ThetaScale) + 1f);
        radius = 270f;
        lr.positionCount = Size + 1;
        lr.SetPositions(new Vector3[Size + 1]);
        for (int i = 0; i < (Size + 1); i++)
        {
            Theta += (2.0f * Mathf.PI * ThetaScale);
            float x = radius * Mathf.Cos(Theta);
            float y = radius * Mathf.Sin(Theta);
            lr.SetPosition(i, new Vector3(x, y, 0));
        }
    }

    /// <summary>
    /// Theta is not reset, so this pass continues from where the last one stopped. After
    /// MakeCircle(10) it starts at 468 degrees, and the points shift around the circle.
    /// </summary>
    private void SetRadius(float _radius)
    {
        radius = _radius;
        for (int i = 0; i < (Size + 1); i++)
        {
            Theta += (2.0f * Mathf.PI * ThetaScale);
            float x = radius * Mathf.Cos(Theta);
            float y = radius * Mathf.Sin(Theta);
            lr.SetPosition(i, new Vector3(x, y, 0));
        }
    }

    /// <summary>
    /// Five points, with the last equal to the first, close the outline. The two middle corners
    /// take their z from min and max respectively.
    /// </summary>
    public void MakeRect(Vector3 min, Vector3 max)
    {
        lr.positionCount = 5;
        lr.SetPositions(new Vector3[5]);
        lr.SetPosition(0, min);
        lr.SetPosition(1, new Vector3(min.x, max.y, min.z));
        lr.SetPosition(2, max);
        lr.SetPosition(3, new Vector3(max.x, min.y, max.z));
        lr.SetPosition(4, min);
    }

    /// <summary>
    /// Rewrites the five points of an existing rectangle with every z set to min.z; MakeRect must
    /// have set positionCount to 5 first.
    /// </summary>
    public void UpdateRect(Vector3 min, Vector3 max)
    {
        lr.SetPosition(0, new Vector3(min.x, min.y, min.z));
        lr.SetPosition(1, new Vector3(min.x, max.y, min.z));
        lr.SetPosition(2, new Vector3(max.x, max.y, min.z));
        lr.SetPosition(3, new Vector3(max.x, min.y, min.z));
        lr.SetPosition(4, new Vector3(min.x, min.y, min.z));
    }

    /// <summary>
    /// Places the three vertices 120 degrees apart on a circle of radius _length. The fifth point
    /// retraces the first edge. A null root detaches the renderer to the scene root.
    /// </summary>
    public void MakeTris(float _length, Transform _root = null)
    {
        lr.transform.parent = _root;
        lr.transform.localPosition = Vector3.zero;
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
