/*
 * Base class for code-built line shapes. MakeLr creates a child object under the given root with a
 * local-space LineRenderer that uses the shared material from JLineManager.ins, so that manager
 * must have run Awake first.
 */
using UnityEngine;

public abstract class JLine
{
    public LineRenderer lr;
    public Transform tr;

    /// <summary>
    /// Subclass constructors call this before setting points, since it creates lr and tr.
    /// </summary>
    public void MakeLr(string _name, float _width, Color _color, Transform _root)
    {
        GameObject go = new GameObject(_name);
        tr = go.transform;
        tr.parent = _root;
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;
        lr = go.AddComponent<LineRenderer>();
        // Points are in local space, so moving the root moves the shape.
        lr.useWorldSpace = false;
        lr.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        lr.material = JLineManager.ins.mat_line;
        SetWidth(_width);
        SetColor(_color);
    }

    public void SetWidth(float _width)
    {
        lr.startWidth = _width;
        lr.endWidth = _width;
    }

    public void SetColor(Color _color)
    {
        lr.startColor = _color;
        lr.endColor = _color;
    }
}
