/*
 * Drives the visual effects and moving parts of a flying body from values supplied each frame.
 * Awake records each part's starting local rotation, each boost's emission module and base
 * emission rate, and each trail's starting gradient. UpdateFxs and UpdateMovingParts then compute
 * results from those recorded values instead of the current ones, so repeated calls do not build
 * on each other. Toggle shows or hides the effect objects, and SetBoostColor recolours the trails
 * while keeping their alpha.
 */
using UnityEngine;

public class BodyFlight : Body
{
    /// <summary>
    /// A pivot turned by movement input. inputMag gives the degrees per unit of x and y input, and
    /// rotateAxis is the local axis of rotation.
    /// </summary>
    [System.Serializable]
    public class Part
    {
        public Transform tr;
        public Vector2 inputMag;
        public Vector3 rotateAxis;

        [HideInInspector]
        public Quaternion initLocRot;
    }

    /// <summary>
    /// A particle system whose emission rate is scaled by intensity. Awake fills in the cached
    /// emission module and its base constant rate.
    /// </summary>
    [System.Serializable]
    public class Boost
    {
        public ParticleSystem ptc;

        [HideInInspector]
        public ParticleSystem.EmissionModule emission;

        [HideInInspector]
        public float emissionRate;
    }

    /// <summary>
    /// A trail whose alpha is scaled by intensity. gradient holds the colour gradient recorded in
    /// Awake, used as the unscaled reference.
    /// </summary>
    [System.Serializable]
    public class Trail
    {
        public TrailRenderer trail;

        [HideInInspector]
        public Gradient gradient;
    }

    [SerializeField]
    public Part[] parts;

    [SerializeField]
    public Boost[] boosts;

    [SerializeField]
    public Trail[] trails;

    [SerializeField]
    private AudioSource as_engine;

    [SerializeField]
    private AudioSource as_wind;

    /// <summary>
    /// The recorded values must exist before UpdateFxs or UpdateMovingParts is called; those
    /// methods read them without checking.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].initLocRot = (parts[i].tr.localRotation);
        }

        for (int i = 0; i < boosts.Length; i++)
        {
            boosts[i].emission = boosts[i].ptc.emission;
            boosts[i].emissionRate = boosts[i].emission.rateOverTime.constant;
        }

        for(int i = 0; i < trails.Length; i++)
        {
            trails[i].gradient = trails[i].trail.colorGradient;
        }
    }

    /// <summary>
    /// Turns the GameObjects of all boost particle systems and trails on or off together.
    /// </summary>
    public void Toggle(bool _isOn)
    {
        for(int i = 0; i < boosts.Length; i++)
        {
            boosts[i].ptc.gameObject.SetActive(_isOn);
        }

        for(int i = 0; i < trails.Length; i++)
        {
            trails[i].trail.gameObject.SetActive(_isOn);
        }
    }

    /// <summary>
    /// Scales boost emission and trail alpha by _intensity, measured against the values recorded in
    /// Awake.
    /// </summary>
    public void UpdateFxs(float _intensity)
    {
        for(int i = 0; i < boosts.Length; i++)
        {
            // The rate is the base rate times intensity, so 20 particles/s at intensity 0.5 gives
            // 10. Writing through the cached EmissionModule changes the particle system itself.
            boosts[i].emission.rateOverTime = new ParticleSystem.MinMaxCurve(boosts[i].emissionRate * _intensity);
        }

        for(int i = 0; i < trails.Length; i++)
        {
            // The key count comes from the trail's current gradient but is used to index the
            // recorded gradient, so the recorded gradient needs at least that many alpha keys.
            var trailAlphaKeys = new GradientAlphaKey[trails[i].trail.colorGradient.alphaKeys.Length];
            var gradient = new Gradient();

            for (int k = 0; k < trailAlphaKeys.Length; k++)
            {
                // A recorded alpha of 1 at intensity 0.5 becomes 1 × 0.5 × 0.6 = 0.3. Even full
                // intensity reaches only 60% of the recorded alpha.
                trailAlphaKeys[k].alpha = trails[i].gradient.alphaKeys[k].alpha * _intensity * 0.6f;
                trailAlphaKeys[k].time = trails[i].gradient.alphaKeys[k].time;
            }

            gradient.alphaKeys = trailAlphaKeys;
            // Colour keys come from the trail's current gradient, so colours set elsewhere survive
            // while only the alpha is rebuilt.
            gradient.colorKeys = trails[i].trail.colorGradient.colorKeys;
            trails[i].trail.colorGradient = gradient;
        }
    }

    /// <summary>
    /// Replaces the RGB of each trail's start and end colours and keeps the existing alpha, so any
    /// fade set by UpdateFxs stays in place.
    /// </summary>
    public void SetBoostColor(Color _startColor, Color _endColor)
    {
        for(int i = 0; i < trails.Length; i++)
        {
            trails[i].trail.startColor = new Color(_startColor.r, _startColor.g, _startColor.b, trails[i].trail.startColor.a);
            trails[i].trail.endColor = new Color(_endColor.r, _endColor.g, _endColor.b, trails[i].trail.endColor.a);
        }
    }

    public void UpdateMovingParts(float _delT, Vector2 _moveInput)
    {
        for(int i = 0; i < parts.Length; i++)
        {
            var part = parts[i];

            var toRotDegree = _moveInput.x * part.inputMag.x + _moveInput.y * part.inputMag.y;
            // The rotation is absolute, not cumulative. Input (1, 0.5) with inputMag (20, 10)
            // gives 25 degrees about rotateAxis, applied on top of the starting rotation.
            part.tr.localRotation = part.initLocRot * Quaternion.AngleAxis(toRotDegree, part.rotateAxis);
        }
    }
}
