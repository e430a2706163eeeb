/*
 * Gives the attached AudioSource a random clip, volume and pitch once, at start.
 */
using UnityEngine;

public class AudioRandomize : MonoBehaviour
{
    public AudioClip[] aClips;

    public float minVol = 0.9f;
    public float maxVol = 1.0f;
    public float minPitch = 0.9f;
    public float maxPitch = 1.0f;
    
    void Start()
    {
        // The integer Range excludes its maximum, so any index from 0 to Length-1 can be picked.
        GetComponent<AudioSource>().clip = aClips[Random.Range(0, aClips.Length)];

        GetComponent<AudioSource>().volume = Random.Range(minVol, maxVol);
        GetComponent<AudioSource>().pitch = Random.Range(minPitch, maxPitch);
    }
}
