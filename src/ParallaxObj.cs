/*
 * Moves an object with a camera for a parallax effect, once ToggleOn has given it the camera.
 */
using UnityEngine;

public class ParallaxObj : MonoBehaviour
{
    private Transform camTr;
    private Transform tr;
    private Vector3 initPos;

    [SerializeField]
    private float moveFactor = 0.7f;

    private void Awake()
    {
        tr = transform;
        initPos = tr.position;
        // Disabled until ToggleOn sets camTr, which Update needs.
        enabled = false;
    }

    public void ToggleOn(Transform _camTr)
    {
        camTr = _camTr;
        enabled = true;
    }

    public void ToggleOff()
    {
        enabled = false;
    }

    private void Update()
    {
        // With moveFactor 0.7 and the camera at (10, 10), the offset is (7, 4.9); y is scaled by
        // an extra 0.7.
        tr.position = initPos + new Vector3(camTr.position.x * moveFactor, camTr.position.y * 0.7f * moveFactor, 0f);
    }
}
