/*
 * Circle line in the XY plane: the constructor lays out posCnt+2 points around it, and SetRadius
 * redraws them at a new radius.
 */
using UnityEngine;

public class JLine_circle : JLine
{
    private float Theta;
    private float ThetaScale;
    private int Size;

    /// <summary>
    /// With posCnt 4 the step is 90 degrees and six points are written at 90, 180, 270, 360, 450
    /// and 540 degrees, so the start of the ring is drawn twice.
    /// </summary>
    public JLine_circle(float _width, Color _color, Transform _root, int posCnt, float _radius)
    {
        MakeLr("circle", _width, _color, _root);
        Theta = 0f;
        ThetaScale = 1f / posCnt;
        Size = (int)((1f / ThetaScale) + 1f);
        lr.positionCount = Size + 1;
        lr.SetPositions(new Vector3[Size + 1]);
        for (int i = 0; i < (Size + 1); i++)
        {
            Theta += (2.0f * Mathf.PI * ThetaScale);
            float x = _radius * Mathf.Cos(Theta);
            float y = _radius * Mathf.Sin(Theta);
            lr.SetPosition(i, new Vector3(x, y, 0));
        }
    }

    /// <summary>
    /// Keeps advancing Theta from its last value, so the points are rewritten starting further
    /// around the circle rather than from the start.
    /// </summary>
    public void SetRadius(float _radius)
    {
        for (int i = 0; i < (Size + 1); i++)
        {
            Theta += (2.0f * Mathf.PI * ThetaScale);
            float x = _radius * Mathf.Cos(Theta);
            float y = _radius * Mathf.Sin(Theta);
            lr.SetPosition(i, new Vector3(x, y, 0));
        }
    }
}
