/*
 * Seats a human pawn on a chair and hands its controls to the linked ride. OnInteract snaps the
 * pawn to rootOnSit, parents it there and plays the sit animation. The coroutine then passes the
 * pawn's control and camera to the ride and feeds input into it every frame.
 */
using UnityEngine;
using System.Collections;
using Photon;
using HighlightingSystem;

/// <summary>
/// 사용 intro - sit - 
/// exit - 이런 animation 별로 
/// </summary>
public class Chair : Interactable
{
    public Transform rootOnSit;

    public Ride ride;

    PawnHuman human;

    // 앉을 어떤 chair를 시작한다.
    public override void OnInteract(Controllable _ctrl)
    {
        base.OnInteract(_ctrl);

        human = (PawnHuman)_ctrl;
        human.tr.position = rootOnSit.position;
        human.tr.rotation = rootOnSit.rotation;
        human.tr.SetParent(rootOnSit);
        human.anim.CrossFade("SitChairStart", 0.02f);

        StartCoroutine("IEnum_onSit");
    }

    IEnumerator IEnum_onSit()
    {
        // The pawn's own scripts are disabled so that only the ride consumes input while the pawn
        // is seated.
        human.enabled = false;
        human.control.enabled = false;
        human.rg.isKinematic = true;        // 앉은 채 점프(Space)로 떠오르지 않게

        ride.control = human.control;
        ride.control.curCam = human.control.curCam;
        Transform humanCamTr = human.control.curCam.camTr;

        yield return new WaitForSeconds(1f);

        float t = 0f;
        while (true)
        {
            t += Time.deltaTime;

            ride.control.curInput.UpdateInput(Time.deltaTime);
            ride.ApplyInput(ride.control.curInput.move, ride.control.curInput.look, Time.deltaTime);

            // t keeps growing and Quaternion.Lerp clamps it to 1, so after about one second the
            // camera snaps fully to the chair's downward axis.
            humanCamTr.rotation = Quaternion.Lerp(humanCamTr.rotation, Quaternion.LookRotation(-tr.up), t);

            yield return null;
        }
    }
}
