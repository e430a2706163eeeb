/*
 * Keeps the player's saved data in one singleton that survives scene loads. Level, nickname, gold
 * and stats are stored as JSON in PlayerPrefs under "csd", and preferences and pawns under
 * "userS".
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;

public class User : Sirenix.OdinInspector.SerializedMonoBehaviour {

    [System.Serializable]
    public class CloudSaveData {
        public int lv;
        public string nick;

        public float gold;
        public float exp;

        public int kills;
        public int deaths;

        //기획전 클라우드 세이브 방식을 정하지 않으며 전부 string형으로 변환
        public int supportPoint;


        public string data;


    }

    [System.Serializable]
    public class S {

        public Dictionary<Preference.Type, float> preferences;

        public List<PawnS> pawnSs;
    }

    public Locale locale;
    public CloudSaveData csd;
    public S s;

    public static User ins;

    [HideInInspector]
    public Pawn pawn;  //현재 조종중인 폰

    [HideInInspector]
    public Ride ride;

    void Awake() {

        // Later copies return before Load, so only the first instance reads PlayerPrefs and
        // becomes ins.
        if (ins) {
            return;
        }

        Load();

        ins = this;

        DontDestroyOnLoad(gameObject);
    }

    public void AddGold(float _amount) {
        // Only refreshes the display; SaveCsd must run for the new total to persist.
        csd.gold += _amount;

        if (UiGold.ins) {
            UiGold.ins.UpdateUI(csd.gold);
        }
    }



    //csd = default, 주로 골드 레벨
    public void SaveCsd() {
        PlayerPrefs.SetString("csd", JsonConvert.SerializeObject(csd));
    }

    public void SaveAndSncyCsd() {
        SaveCsd();
        print("구글 클라우드와 싱크...");
    }

    //csd + s + others. Without cloud save.
    public void SaveAllAndSync() {

        PlayerPrefs.SetString("csd", JsonConvert.SerializeObject(csd));
        PlayerPrefs.SetString("userS", JsonConvert.SerializeObject(s));
    }

    public void Load() {

        // Without a saved key, the existing field value is kept.
        if (PlayerPrefs.HasKey("csd")) {
            csd = JsonConvert.DeserializeObject<CloudSaveData>(PlayerPrefs.GetString("csd"));
        }

        if (PlayerPrefs.HasKey("userS")) {
            s = JsonConvert.DeserializeObject<S>(PlayerPrefs.GetString("userS"));
        }

    }

}
