/*
 * Keeps one loader alive across scene loads that holds the chosen stage and room name, drives the
 * small loading panel and fade screen, and exposes the bgm and ambient sources. Awake makes the
 * first instance the shared one and destroys any later copy. ChangeScene runs a coroutine on this
 * persistent object, so it survives the load it starts. isSceneLoadComplete is false from the call
 * until the frame after LoadScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//씬을 넘어 살아있는 씬 로더. 고른 스테이지와 룸을 넘겨주고, 로딩 UI와 bgm/ambient를 맡는다.
public class SceneControl : MonoBehaviour {

    [System.Serializable]
    public class StageInfo {
        public string path;
        public string name;
        public string sceneName;
        public Stage.Mode mode;
    }

    [System.Serializable]
    public class R {
        public AudioSource[] aSources_bgm;
        public AudioSource[] aSources_ambient;
        public GameObject go_fadeScreen;
        public GameObject go_loadingUiMini;
        public Text txt_loadingUiMini;
    }

    public static SceneControl ins;
    public R r;
    public List<StageInfo> stageInfos;
    [HideInInspector]
    public StageInfo stage;
    [HideInInspector]
    public string photonRoomName = string.Empty;
    [HideInInspector]
    public bool isSceneLoadComplete = true;

    // [0] = bgm, [1] = ambient
    public AudioSource[] aSources {
        // Builds a new two-element array on every read from the first bgm and first ambient
        // source, so both arrays must have at least one element.
        get { return new AudioSource[] { r.aSources_bgm[0], r.aSources_ambient[0] }; }
    }

    void Awake() {
        // A copy placed in a later scene finds ins already set and removes itself, so the fields
        // of the first instance stay in use.
        if (ins) {
            Destroy(gameObject);
            return;
        }
        ins = this;
        DontDestroyOnLoad(gameObject);
    }

    public void ToggleLodingUiMini(bool _on, string _msg) {
        r.go_loadingUiMini.SetActive(_on);
        r.txt_loadingUiMini.text = _msg;
    }

    public void ToggleFadeScreen(bool _on) {
        r.go_fadeScreen.SetActive(_on);
    }

    public void ChangeScene(string _sceneName) {
        StartCoroutine(IEnum_changeScene(_sceneName));
    }

    /// <summary>
    /// LoadScene swaps scenes on the next frame, so the flag is set back to true only after one
    /// yield.
    /// </summary>
    IEnumerator IEnum_changeScene(string _sceneName) {
        isSceneLoadComplete = false;
        SceneManager.LoadScene(_sceneName);
        yield return null;
        isSceneLoadComplete = true;
    }
}
