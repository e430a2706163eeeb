/*
 * Keeps three inspector curves behind ins, set by the first instance to wake.
 */
using UnityEngine;

public class ACurveManager : MonoBehaviour {
    public static ACurveManager ins;
    public AnimationCurve zozzz;
    public AnimationCurve zzhoo;
    public AnimationCurve zoohz;

    void Awake() {
        if(ins) {
            return;
        }
        ins = this;
    }
}
