/*
 * Base for platform objects; caches its own transform in Awake for subclasses.
 */
using UnityEngine;

public class Platform : MonoBehaviour
{
    protected Transform tr;

    protected void Awake()
    {
        tr = transform;
    }
}
