/*
 * Shows the user's nickname and level from the shared user data.
 */
using UnityEngine;
using UnityEngine.UI;

//프로필 (닉네임, 레벨)
public class UiUserProfile : MonoBehaviour {
    public static UiUserProfile ins;
    [SerializeField] Text txt_nick;
    [SerializeField] Text txt_lv;

    void Awake() {
        ins = this;
    }

    public void UpdateUi() {
        txt_nick.text = User.ins.csd.nick;
        txt_lv.text = "Lv." + User.ins.csd.lv;
    }
}
