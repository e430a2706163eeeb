/*
 * Takes over from the active camera with a chase camera behind one of the controllables
 * GameManager reports alive, and lets the user cycle through them. ToggleOn snapshots the alive
 * list and turns the camera on. LateUpdate follows the current target, OnClick_showNextPlayer
 * steps the index, and ToggleOff brings the previous camera back.
 */
using System.Collections.Generic;
using UnityEngine;

public class FreeCam : MonoBehaviour
{
    public static FreeCam ins;

    [SerializeField]
    Transform camTr;
    [SerializeField]
    Transform target;
    Camera prevCam;
    Vector3 offset;
    Vector3 targetPos2;

    /// <summary>
    /// Snapshot taken by ToggleOn; cycling uses this list, not a fresh query.
    /// </summary>
    List<Controllable> aliveCtrls;
    bool isOn;
    int ctrlIdx;

    /// <summary>
    /// Starts disabled, with the chase camera hidden, so LateUpdate does not run before ToggleOn.
    /// </summary>
    void Awake()
    {
        ins = this;
        enabled = false;
        camTr.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns early if no controllable is alive or the camera is already on.
    /// </summary>
    public void ToggleOn()
    {
        aliveCtrls = GameManager.ins.GetAliveCtrls();
        if (aliveCtrls == null) return;
        if (aliveCtrls.Count <= 0) return;
        if (isOn) return;
        isOn = true;
        // Called before the chase camera is activated, so it finds the camera being replaced.
        prevCam = FindObjectOfType<Camera>();
        print(prevCam.name);
        // Wraps the index to 0 if the alive list got shorter since the last use.
        if (ctrlIdx >= aliveCtrls.Count) ctrlIdx = 0;
        var target_ = aliveCtrls[ctrlIdx];
        target = target_.body.tr;
        offset = target_.centerOffset;
        prevCam.gameObject.SetActive(false);
        camTr.gameObject.SetActive(true);
        enabled = true;
    }

    public void ToggleOff()
    {
        if (!isOn) return;
        isOn = false;
        prevCam.gameObject.SetActive(true);
        camTr.gameObject.SetActive(false);
        enabled = false;
    }

    void LateUpdate()
    {
        if (target == null) return;

        // Places the camera at target-local (0.4, 1.1, -2): slightly right, up, and 2 units
        // behind, turned with the target.
        Vector3 targetPos = target.position + (target.rotation * new Vector3(0.4f,1.1f,-2));
        camTr.position = targetPos;
        // Eases toward looking at a point 100 units ahead of the target; at 60 fps the blend is
        // about 0.13 per frame.
        camTr.rotation = Quaternion.Lerp(camTr.rotation, Quaternion.LookRotation(target.position + target.forward * 100 - camTr.position), Time.deltaTime * 8);
    }

    public void OnClick_showNextPlayer()
    {
        // Cyclic step: with three alive entries the index goes 0, 1, 2, 0.
        if (ctrlIdx < aliveCtrls.Count - 1)
        {
            ctrlIdx++;
        }
        else
        {
            ctrlIdx = 0;
        }

        var target_ = aliveCtrls[ctrlIdx];
        target = target_.body.tr;
        offset = target_.centerOffset;
    }
}
