/*
 * Creates a buff icon under the list root for each added buff.
 */
using UnityEngine;

//버프 아이콘 목록
public class UiBuffManager : MonoBehaviour {
    public static UiBuffManager ins;

    [SerializeField] UiBuffIcon p_icon;
    [SerializeField] Transform root;

    void Awake() {
        ins = this;
    }

    /// <summary>
    /// The icon is parented before Init. After that it manages its own lifetime.
    /// </summary>
    public void AddBuffIcon(BuffR _buffR, float _duration) {
        UiBuffIcon icon = Instantiate(p_icon);
        icon.gameObject.AttachTo(root);
        icon.Init(_buffR, _duration);
    }
}
