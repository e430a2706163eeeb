/*
 * Runs an ad-for-buff offer. TryGetReward stores the completion and cancel callbacks and shows a
 * yes/no popup listing each boost; accepting sets rewardCnt and asks App.ins to show a video.
 * GetReward copies the target multipliers into the live boost fields and then calls the stored
 * completion callback, so TryGetReward must have run first. RemoveReward resets every boost to 1
 * and empties statBoosts. CancleReward offers to replay the video or run the stored cancel
 * callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.Events;
using Sirenix.OdinInspector;

public class AdRewardManager : SerializedMonoBehaviour {
    public static AdRewardManager ins;
    /// <summary>
    /// These target values are what GetReward applies; RemoveReward puts the live boosts back to 1.
    /// </summary>
    [SerializeField] int rewardCntTarget = 5;
    [SerializeField] float goldBoostTarget = 1.5f;
    [SerializeField] float expBoostTarget = 1.5f;
    [SerializeField] float ammoBoostTarget = 1.5f;
    [SerializeField] Dictionary<StatType, float> statBoostTargets;

    public int rewardCnt;
    public float goldBoost = 1;
    public float expBoost = 1;
    public float ammoBoost = 1;
    public Dictionary<StatType, float> statBoosts;
    Action actOnComplete;
    Action actOnCancle;

    private void Awake() {
        ins = this;
    }

    public void TryGetReward(Action _actOnComplete, Action _actOnCancle) {
        actOnComplete = _actOnComplete;
        actOnCancle = _actOnCancle;
        
        string dsc_ko = "광고를 시청하시면 게임플레이중 캐릭터에 아래 효과들이 적용됩니다.";
        string dsc_en = "After watching AD, Buff will be applyed.";
        dsc_ko += "\n효과는 캐릭터 스폰시마다 자동으로 적용됩니다.";
        dsc_en += "\nBuff effect will be apllyied every respawns automatically.";
        dsc_ko += "\n";
        dsc_en += "\n";
        // Only boosts above 1 are listed, shown as percentages: 1.5 becomes "150%".
        if (goldBoostTarget > 1) {
            dsc_ko += "\n골드 획득량 : " + (goldBoostTarget * 100) + "%";
            dsc_en += "\ngold : " + (goldBoostTarget * 100) + "%";
        }
        if (expBoostTarget > 1) {
            dsc_ko += "\n경험치 획득량 : " + (expBoostTarget * 100) + "%";
            dsc_en += "\nExp : " + (expBoostTarget * 100) + "%";
        }
        if (ammoBoostTarget > 1) {
            dsc_ko += "\n탄약 : " + (ammoBoostTarget * 100) + "%";
            dsc_en += "\nSmmo : " + (ammoBoostTarget * 100) + "%";
        }
        // Every stat entry is listed whatever its value, unlike the three boosts above.
        foreach (KeyValuePair<StatType, float> p in statBoostTargets) {
            dsc_ko += "\n" + JLang.ToStr(StatStatic.GetRef(p.Key).title) + " : " + p.Value*100 + "%";
            dsc_en += "\n" + JLang.ToStr(StatStatic.GetRef(p.Key).title) + " : " + p.Value*100 + "%";
        }

        Jui.ins.ShowPopupYesNo(JLang.Get(dsc_en, dsc_ko), delegate {
            rewardCnt = rewardCntTarget;
            App.ins.ShowVideo();
        }, delegate {
            rewardCnt = 0;
            actOnCancle();
        });
    }
    public void GetReward() {
        Jui.ins.ShowToast(Jui.Type.Notice, JLang.Get("Buff applied.", "버프가 적용되었습니다."), 1.5f, true, true);
        goldBoost = goldBoostTarget;
        expBoost = expBoostTarget;
        ammoBoost = ammoBoostTarget;
        // After this, statBoosts refers to the same dictionary object as statBoostTargets, so
        // later edits to one show in the other.
        statBoosts = statBoostTargets;
        actOnComplete();
    }
    public void RemoveReward() {
        Jui.ins.ShowToast(Jui.Type.Notice, JLang.Get("Buff removed.", "버프효과가 사라졌습니다."), 1.5f, true, true);
        rewardCnt = 0;
        goldBoost = 1;
        expBoost = 1;
        ammoBoost = 1;
        statBoosts = new Dictionary<StatType, float>();
    }
    /// <summary>
    /// It stores no new callbacks and reuses the cancel callback from the last offer.
    /// </summary>
    public void CancleReward() {
        rewardCnt = 0;
        string body = "광고가 취소되어 리워드를 받지 못했습니다. 다시 시도하시겠습니까?";
        string body_en = "Reward cancled. Try again?";
        Jui.ins.ShowPopupYesNo(JLang.Get(body_en, body), delegate {
            App.ins.ShowVideo();
        }, delegate {
            actOnCancle();
        });
    }
}
