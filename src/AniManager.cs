/*
 * In the first instance's Awake, caches Animator parameter hashes into AnimParam's static fields
 * and turns the inspector-filled states dictionary into a map from each state name to its hash.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;


public class AniManager : SerializedMonoBehaviour {
    public static AniManager ins;
    public Dictionary<string, int> states;

    void Awake() {
        if(ins) {
            return;
        }
        ins = this;
        AnimParam.checkType = Animator.StringToHash("checkType");
        AnimParam.type = Animator.StringToHash("type");
        AnimParam.moveX = Animator.StringToHash("moveX");
        AnimParam.moveY = Animator.StringToHash("moveY");
        AnimParam.posY = Animator.StringToHash("posY");
        AnimParam.angY = Animator.StringToHash("angY");
        AnimParam.velY = Animator.StringToHash("velY");
        AnimParam.tJump = Animator.StringToHash("tJump");
        AnimParam.headPosY = Animator.StringToHash("headPosY");
        AnimParam.spineLookFactor = Animator.StringToHash("spineLookFactor");
        AnimParam.movedByRMotion = Animator.StringToHash("movedByRMotion");
        SetAnimState();
    }
    void SetAnimState() {
        //Setup Animator States
        Dictionary<string, int> dic = new Dictionary<string, int>();
        // Only the keys are used, and each value becomes Animator.StringToHash of its key. The
        // result goes into a new dictionary because changing states while enumerating it would
        // throw.
        foreach (KeyValuePair<string, int> p in states) {
            dic.Add(p.Key, Animator.StringToHash(p.Key));
        }
        states = dic;
    }
}
