/*
 * Creates a shield effect from the Resources prefab "fxs/shield". When isLocal is true, the copy
 * is hidden and destroyed after duration. Otherwise a coroutine keeps it on target plus offset,
 * spins it about Z and blinks the alpha of _TintColor. The effect destroys itself when duration
 * runs out or target is gone.
 */
using System.Collections;
using UnityEngine;

public class FxShield : MonoBehaviour {
    public AnimationCurve blinkCurve;
    float duration;
    Transform target;
    Vector3 offset;
    float size;
    public static void Show(bool isLocal, Transform target, Vector3 offset, float duration, float size) {
        var fxShield = Instantiate(Resources.Load<FxShield>("fxs/shield"));
        if (isLocal) {
            fxShield.GetComponent<Renderer>().enabled = false;
            Destroy(fxShield.gameObject, duration);
            return;
        }

        fxShield.target = target;
        fxShield.offset = offset;
        fxShield.duration = duration;
        fxShield.size = size;
        fxShield.StartCoroutine("IEnum_show");
    }

    IEnumerator IEnum_show() {
        var tr = transform;
        // The scale is multiplied, so size is relative to the prefab's own scale.
        tr.localScale *= size;
        float t = 0f;
        float t_blink = 0f;
        float angZ = 0f;
        var mat = GetComponent<Renderer>().material;
        int nameId = Shader.PropertyToID("_TintColor");
        var matColor = mat.GetColor(nameId);
        while (t < duration) {
            if (target == null)
                break;
            // Time advances in fixed steps because each pass of the loop yields
            // WaitForFixedUpdate.
            t += Time.fixedDeltaTime;
            t_blink += Time.fixedDeltaTime * 1f;
            if (t_blink >= 1f)
                t_blink = 0f;
            tr.position = target.transform.position + offset;
            angZ -= 100f * Time.fixedDeltaTime;
            tr.rotation = Quaternion.Euler(-90, 0, angZ);
            // The alpha fades over the last second of duration: with duration 5 and t at 4.5, the
            // factor is 0.5.
            float alphaFactor = Mathf.Min(1f, duration - t);
            mat.SetColor(nameId, new Color(matColor.r, matColor.g, matColor.b, blinkCurve.Evaluate(t_blink) * alphaFactor));

            yield return new WaitForFixedUpdate();
        }
        Destroy(gameObject);
    }
}
