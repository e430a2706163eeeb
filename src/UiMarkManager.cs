/*
 * Makes one mark per requesting UiMarkController, parents it under root, and in each LateUpdate
 * projects the live marks through the local camera. Marks whose owner transform is gone are
 * destroyed first. The rest are sorted nearest first, so only the closest maxShownCnt marks in
 * front of the camera are shown. LockOnMark.uiMark_enemies is rebuilt from scratch every frame.
 * Until OnLocalCtrlSpawned supplies a camera, nothing is projected and the enemy list stays empty.
 */
using System.Collections.Generic;
using UnityEngine;

//마크를 만들고 매 프레임 로컬 카메라로 화면에 투영한다
public class UiMarkManager : MonoBehaviour {
    public static UiMarkManager ins;

    [SerializeField] UiMark p_uiMark;
    [SerializeField] Transform root;

    List<UiMark> marks = new List<UiMark>();
    Camera cam;
    int maxShownCnt;    //한 번에 보여줄 마크 수 (가까운 순)

    void Awake() {
        ins = this;
    }

    /// <summary>
    /// UiControl.HandOver passes 10 here, so at most ten marks show at once after a hand-over.
    /// </summary>
    public void OnLocalCtrlSpawned(Camera _cam, int _maxShownCnt) {
        cam = _cam;
        maxShownCnt = _maxShownCnt;
    }

    public UiMark AddUiMark(UiMarkController _owner, UiMark.Type _type) {
        UiMark mark = Instantiate(p_uiMark);
        mark.gameObject.AttachTo(root);
        mark.Init(_owner, _type);
        marks.Add(mark);
        return mark;
    }

    void LateUpdate() {
        //주인이 사라진 마크는 지운다
        for (int i = marks.Count - 1; i >= 0; i--) {
            if (marks[i] != null && marks[i].targetTr != null) {
                continue;
            }
            if (marks[i] != null) {
                Destroy(marks[i].gameObject);
            }
            marks.RemoveAt(i);
        }
        // The list is cleared before the camera check so that no stale lock-on targets survive a
        // frame without a camera.
        LockOnMark.uiMark_enemies.Clear();
        if (!cam) {
            return;
        }

        Transform camTr = cam.transform;
        Vector3 camPos = camTr.position;
        // Squared distance keeps the same order as true distance without a square root.
        marks.Sort((a, b) => (a.targetTr.position - camPos).sqrMagnitude.CompareTo((b.targetTr.position - camPos).sqrMagnitude));

        Controllable local = GameManager.ins ? GameManager.ins.localCtrl : null;
        int shownCnt = 0;
        for (int i = 0; i < marks.Count; i++) {
            UiMark mark = marks[i];
            // Marks hidden by SetMark(false) neither use up the shown count nor become lock-on
            // targets.
            if (!mark.gameObject.activeSelf) {
                continue;
            }
            Vector3 screenPos = cam.WorldToScreenPoint(mark.targetTr.position);
            mark.losAng = Vector3.Angle(camTr.forward, mark.targetTr.position - camPos);

            // A z of zero or less means the target is behind the camera. With a limit of 10 and 15
            // marks in front, the nearest 10 are shown; the other 5 still get losAng and lock-on
            // checks.
            bool isOn = screenPos.z > 0f && shownCnt < maxShownCnt;
            if (isOn) {
                shownCnt++;
            }
            mark.UpdateUi(screenPos, isOn);

            //락온 대상: 카메라 앞의 적 마크 (나와 같은 편, 내가 탄 탈것 제외)
            Controllable ctrl = mark.uiMarkCtrl.actor as Controllable;
            // If either controllable is missing, isAlly is false, so the mark counts as an enemy.
            bool isAlly = ctrl && local && (ctrl == local || ctrl.faction == local.faction || ctrl is Ride && ((Ride)ctrl).rider == local);
            if (screenPos.z > 0f && mark.type == UiMark.Type.Normal && !isAlly) {
                LockOnMark.uiMark_enemies.Add(mark);
            }
        }
    }
}
