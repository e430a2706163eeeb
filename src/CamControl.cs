/*
 * Base camera controller; each Awake overwrites ins, and Reset does nothing unless overridden.
 */
using UnityEngine;

public class CamControl : MonoBehaviour {
    public static CamControl ins;

    protected virtual void Awake() {
        ins = this;
    }

    public virtual void Reset() {

    }
}
