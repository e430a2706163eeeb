/*
 * Handles a humanoid body's skins, sounds and physics toggles for its parent PawnHuman. Awake
 * finds that pawn and an AudioSource in the parents, and the other methods use them. OnSkinChanged
 * builds a material set in which one head material is swapped for a first-person one, and
 * ToggleSkins reapplies that set for the local player. This means OnSkinChanged must run before a
 * local ToggleSkins(true). Hurt, death and footstep clips are picked at random from arrays, and
 * footsteps are rate-limited.
 */
using System;
using UnityEngine;

public class BodyHumanTps : Body
{
    [Serializable]
    public class Sound
    {
        public AudioSource aSourche_breath;
        public AudioClip underWater;
        public AudioClip swim;
        public AudioClip breathNormal;
        public AudioClip breathRun;
        public AudioClip breathExhaust;
        public AudioClip voiceSurprise;
        public AudioClip[] ac_hurts;
        public AudioClip[] ac_dies;
        public AudioClip[] ac_shouts;
    }

    public Sound sound;
    public AudioClip[] ac_footSteps;
    public AudioClip[] ac_footStepsOnWater;

    public Transform handL;
    public Transform handR;

    public Transform handLEquipRoot;
    public Transform handREquipRoot;

    AudioSource aSource;

    [SerializeField]
    private SkinnedMeshRenderer[] skins;
    [SerializeField]
    private int headMatIdx;
    [SerializeField]
    private Material headMatFps;

    PawnHuman human;

    [HideInInspector]
    public bool isSkinOn;

    Material[] matsForFps;

    /// <summary>
    /// The parent PawnHuman and AudioSource are found once here. Later methods use them without a
    /// null check.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        human = GetComponentInParent<PawnHuman>();
        aSource = GetComponentInParent<AudioSource>();
    }

    /// <summary>
    /// Copies the materials of skins[0] into matsForFps and puts headMatFps at headMatIdx. The
    /// result is applied right away only when the pawn is local. skins needs at least one element.
    /// </summary>
    public void OnSkinChanged()
    {
        matsForFps = new Material[skins[0].materials.Length];

        for (int i = 0; i < matsForFps.Length; i++)
        {
            if (i == headMatIdx)
            {
                matsForFps[i] = headMatFps;
            }
            else
            {
                matsForFps[i] = skins[0].materials[i];
            }
        }

        if(human.isLocal)
        {
            skins[0].materials = matsForFps;
        }
    }

    /// <summary>
    /// Enables or disables every skin renderer and records the state in isSkinOn. When both flags
    /// are true, the first-person materials built by OnSkinChanged are applied to skins[0].
    /// </summary>
    public void ToggleSkins(bool _isOn, bool _isLocal = false)
    {
        isSkinOn = _isOn;

        for(int i = 0; i < skins.Length; i++)
        {
            skins[i].enabled = _isOn;
        }

        if(_isLocal && _isOn)
        {
            skins[0].materials = matsForFps;
        }
    }

    /// <summary>
    /// Starts at index 1, so skins[0] is left as it is while the LODGroup and the other skins are
    /// switched.
    /// </summary>
    public override void ToggleLod(bool _isOn)
    {
        GetComponent<LODGroup>().enabled = _isOn;
        for(int i = 1; i < skins.Length; i++)
        {
            skins[i].enabled = _isOn;
        }
    }

    /// <summary>
    /// Plays through the pawn's own aSource at the given volume, unlike the hurt and death sounds,
    /// which use the AudioSource found in Awake.
    /// </summary>
    public void Shout(float _vol)
    {
        human.aSource.PlayOneShot(sound.ac_shouts[UnityEngine.Random.Range(0, sound.ac_shouts.Length)], _vol);
    }

    public void OnHit()
    {
        aSource.PlayOneShot(sound.ac_hurts[UnityEngine.Random.Range(0, sound.ac_hurts.Length)]);
    }

    public void OnDie()
    {
        aSource.PlayOneShot(sound.ac_dies[UnityEngine.Random.Range(0, sound.ac_dies.Length)]);
    }

    /// <summary>
    /// Time of the last footstep that played. It starts at 0, so the first step plays once
    /// Time.time passes 0.3.
    /// </summary>
    float t_lastStep;

    public void OnStep()
    {
        // Steps closer than 0.3 s apart are dropped. Events at 1.0 and 1.2 play once, and a
        // further event at 1.35 plays again.
        if (Time.time - t_lastStep > 0.3f)
        {
            // A water clip plays at full volume while the pawn has a water reference. Otherwise a
            // ground clip plays at 0.7.
            if (human.water.isNotNull())
            {
                aSource.PlayOneShot(ac_footStepsOnWater[UnityEngine.Random.Range(0, ac_footStepsOnWater.Length)]);
            }
            else
            {
                aSource.PlayOneShot(ac_footSteps[UnityEngine.Random.Range(0, ac_footSteps.Length)],0.7f);
            }

            t_lastStep = Time.time;
        }
    }

    public void ToggleGravity(int _isOn)
    {
    }

    /// <summary>
    /// 0 turns off kinematic mode on the pawn's Rigidbody. Any other value turns it on.
    /// </summary>
    public void ToggleKinematic(int _isOn)
    {
            if (_isOn == 0)
            {
                human.rg.isKinematic = false;
            }
            else
            {
                human.rg.isKinematic = true;
            }
    }
}
