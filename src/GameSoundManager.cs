/*
 * Keeps the last-awoken instance in a static and picks a random shell-casing sound from its clips.
 */
using UnityEngine;

//게임 효과음
public class GameSoundManager : MonoBehaviour {
    public static GameSoundManager ins;
    [SerializeField] AudioClip[] aClips_shell;

    void Awake() {
        ins = this;
    }

    public AudioClip GetRandomAClip_shell() {
        return aClips_shell[Random.Range(0, aClips_shell.Length)];
    }
}
