/*
 * Shared static helpers: geometric sequences, tagging and parenting transforms, capsule sizing,
 * depth-first child search, time and color formatting, and a null test that also catches destroyed
 * Unity objects. Several are extension methods on GameObject, List, Color32 and object.
 */
using System.Collections.Generic;
using UnityEngine;

//여러 곳에서 쓰는 도우미 함수들
public static class JMethod {

    //등비수열의 n번째 항 (n은 1부터)
    public static float GetGeometricSequence(float a, float r, int n) {
        // Example: a=2, r=3, n=3 gives 2·3² = 18.
        return a * Mathf.Pow(r, n - 1);
    }

    //등비수열의 1~n번째 항의 합
    public static float GetGeometricSequenceSum(float a, float r, int n) {
        // r of 1 would divide by zero below, so the sum is n copies of a; otherwise e.g. a=2, r=3,
        // n=3 gives 2·(27−1)/2 = 26.
        if (r == 1) {
            return a * n;
        }
        return a * (Mathf.Pow(r, n) - 1) / (r - 1);
    }

    public static void ChangeTagsRecursively(Transform root, string tag) {
        root.tag = tag;
        foreach (Transform t in root) {
            ChangeTagsRecursively(t, tag);
        }
    }

    //발밑이 피봇인 캡슐 (서기, 웅크리기, 수영)
    public static void SetSize(CapsuleCollider c, float height, float radius) {
        c.height = height;
        c.radius = radius;
        // Centers at half height so the bottom of the capsule sits on the pivot.
        c.center = new Vector3(0, height * 0.5f, 0);
    }

    public static Transform AttachTo(this GameObject go, Transform parent, Vector2 anchoredPos = default) {
        Transform tr = go.transform;
        tr.SetParent(parent);
        tr.localScale = Vector3.one;
        tr.localRotation = Quaternion.identity;
        // A RectTransform gets the 2D anchored position; any other transform takes it as a local
        // position with z of 0.
        if (tr is RectTransform) {
            ((RectTransform)tr).anchoredPosition = anchoredPos;
        } else {
            tr.localPosition = anchoredPos;
        }
        return tr;
    }

    public static Transform AttachTo(this GameObject go, Transform parent, Vector3 lPos, Vector3 lEuler, Vector3 lScale) {
        Transform tr = go.transform;
        tr.SetParent(parent);
        tr.localPosition = lPos;
        tr.localEulerAngles = lEuler;
        tr.localScale = lScale;
        return tr;
    }

    //각 항목의 게임오브젝트를 지우고 리스트를 비운다
    public static void DestroyAndClear<T>(this List<T> l) where T : Object {
        for (int i = 0; i < l.Count; i++) {
            if (l[i] == null) {
                continue;
            }
            // For a component, its whole GameObject is destroyed, not just the component.
            Object.Destroy(l[i] is Component ? ((Component)(Object)l[i]).gameObject : l[i]);
        }
        l.Clear();
    }

    //자식들 중 이름으로 찾기 (깊이 우선)
    public static Transform Search(Transform root, string name) {
        foreach (Transform t in root) {
            if (t.name == name) {
                return t;
            }
            Transform found = Search(t, name);
            if (found != null) {
                return found;
            }
        }
        return null;
    }

    public static string ToMinuteAndSecond(float seconds) {
        // Negative input clamps to 0; e.g. 125.7 floors to 125 and gives 02:05.
        int s = Mathf.Max(0, Mathf.FloorToInt(seconds));
        return (s / 60).ToString("00") + ":" + (s % 60).ToString("00");
    }

    public static FactionInfo GetInfo(Faction f) {
        return FactionManager.ins.GetFactionInfo(f);
    }

    //#없이 RRGGBB
    public static string ToHex(this Color32 c) {
        return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
    }

    //null이거나 파괴된 UnityEngine.Object면 false
    public static bool isNotNull(this object o) {
        if (o is Object) {
            // Unity's bool conversion is false for destroyed objects, which a plain null check
            // would miss.
            return (Object)o;
        }
        return o != null;
    }
}
