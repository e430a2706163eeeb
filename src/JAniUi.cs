/*
 * Tween helpers for UI elements, adding a CanvasGroup when needed for alpha. PopIn resets the
 * element and scales it up elastically, while FadeOut moves and fades it together and then fires a
 * callback.
 */
using UnityEngine;

/// <summary>
/// UI 연출 (LeanTween). delay 뒤에 시작.
/// </summary>
public static class JAniUi
{
    // pos에서 0 크기부터 튀어나오며 등장
    public static void PopIn(RectTransform rt, Vector2 pos, float duration, float delay)
    {
        // Stops earlier tweens on this object so a pop or fade still running can't fight the new
        // one.
        LeanTween.cancel(rt.gameObject);
        rt.anchoredPosition = pos;
        rt.localScale = Vector3.zero;
        GetCanvasGroup(rt).alpha = 1;
        LeanTween.scale(rt.gameObject, Vector3.one, duration).setDelay(delay).setEase(LeanTweenType.easeOutElastic);
    }

    // pos로 가면서 투명해지고, 끝나면 onComplete
    public static void FadeOut(RectTransform rt, Vector2 pos, float duration, float delay, System.Action onComplete)
    {
        var cg = GetCanvasGroup(rt);
        Vector2 from = rt.anchoredPosition;
        LeanTween.value(rt.gameObject, t =>
        {
            cg.alpha = 1 - t;
            rt.anchoredPosition = Vector2.Lerp(from, pos, t);
        }, 0, 1, duration).setDelay(delay);
        // A separate call, timed to delay plus duration, runs onComplete when the fade ends.
        LeanTween.delayedCall(rt.gameObject, delay + duration, () =>
        {
            if (onComplete != null)
                onComplete();
        });
    }

    static CanvasGroup GetCanvasGroup(RectTransform rt)
    {
        var cg = rt.GetComponent<CanvasGroup>();
        return cg ? cg : rt.gameObject.AddComponent<CanvasGroup>();
    }
}
