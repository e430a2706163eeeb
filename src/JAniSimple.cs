/*
 * Spins the target without end, multiplying its rotation each frame by rotateBy scaled by frame
 * time, in degrees per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JAniSimple : MonoBehaviour
{
    [SerializeField] private Transform target;
    public Vector3 moveBy;
    public Vector3 rotateBy;
    public float time;

    IEnumerator Start()
    {
        while (true)
        {
            target.rotation *= Quaternion.Euler(rotateBy * Time.deltaTime);
            yield return null;
        }
    }
}
