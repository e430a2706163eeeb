/*
 * Synchronizes a networked car's hp, position and rotation. The owner writes its rigidbody pose
 * into the stream. Other clients read the latest pose, record where their rigidbody was at that
 * moment and reset fraction. FixedUpdate then moves from that snapshot toward the received pose.
 */
using ExitGames.Client.Photon;
using UnityEngine;
public class RideCarNet : MonoBehaviour {
    Transform tr;
    Rigidbody rg;
    PhotonView pView;
    float hp;
    Vector3 latestCorrectPos;
    Vector3 onUpdatePos;
    Quaternion latestCorrectRot;
    Quaternion onUpdateRot;
    float fraction;
    void Awake() {
        tr = transform;
        rg = GetComponent<Rigidbody>();
        pView = GetComponent<PhotonView>();
        latestCorrectPos = tr.position;
        onUpdatePos = tr.position;
        latestCorrectRot = tr.rotation;
        onUpdateRot = tr.rotation;
    }

    private void FixedUpdate() {
        if (!PhotonNetwork.inRoom) {
            return;
        }
        if (pView.isMine) {
        } else {
            // fraction grows by 0.1 per physics step, so the target is reached after ten steps
            // (0.2 s at a 0.02 s step). Lerp clamps values past 1, so the last received pose is
            // held.
            fraction = fraction + 0.1f;
            rg.MovePosition(Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction));
            rg.MoveRotation(Quaternion.Lerp(onUpdateRot, latestCorrectRot, fraction));
        }
    }
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            latestCorrectPos = rg.position;
            latestCorrectRot = rg.rotation;
            // The write and read branches must serialize in the same order: hp, position,
            // rotation.
            stream.Serialize(ref hp);
            stream.Serialize(ref latestCorrectPos);
            stream.Serialize(ref latestCorrectRot);
        } else {
            stream.Serialize(ref hp);
            stream.Serialize(ref latestCorrectPos);
            stream.Serialize(ref latestCorrectRot);
            onUpdatePos = rg.position;
            onUpdateRot = rg.rotation;
            fraction = 0;
        }
    }
}
