/*
 * Base for visual bodies: caches its Transform in Awake and provides overridable input and LOD
 * hooks that do nothing by default.
 */
using UnityEngine;

public abstract class Body : MonoBehaviour
{
    public Transform tr;

    protected virtual void Awake()
    {
        tr = transform;
    }

    public virtual void UpdateInput()
    {

    }

    public virtual void ToggleLod(bool _isOn)
    {

    }
}
