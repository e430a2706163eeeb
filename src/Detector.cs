/*
 * Base for target detectors that are plain serialized objects and run their loops as coroutines on
 * the caller MonoBehaviour. ToggleUpdate(true) starts a loop that calls TryFindTarget every
 * updateInterval seconds while isOnUpdateTryFindTarget is true. Subclasses clear that flag on
 * detection and can start a second loop that calls CheckTargetValidity until target is null.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
#pragma warning disable 618

public abstract class Detector
{
    [HideInInspector]
    public Actor target;

    [SerializeField]
    protected LayerMask lMask;

    [SerializeField]
    protected Transform tr;

    [SerializeField]
    protected MonoBehaviour caller;

    [SerializeField]
    protected UnityEvent<Actor> e_detected;

    [SerializeField]
    protected UnityEvent<Actor> e_detectionLost;

    protected Coroutine routine;

    protected Actor lastDetectedActor;
    protected float t0_detecionLost;

    public bool isOnUpdateTryFindTarget;



    [SerializeField]
    protected float updateInterval = 1;

    [SerializeField]
    protected float t_detecionLost = 3;

    private WaitForSeconds wait;

    public virtual void ToggleUpdate(bool _isOn)
    {
        if (_isOn)
        {
            // The wait is rebuilt on each start so a changed updateInterval applies. Both loops
            // share it, so it must be set before either runs.
            wait = new WaitForSeconds(updateInterval);

            if (routine != null)
                caller.StopCoroutine(routine);

            routine = caller.StartCoroutine(IEnum_tryFindTarget());
        }
        else
        {
            isOnUpdateTryFindTarget = false;

            if (routine != null)
                caller.StopCoroutine(routine);
        }
    }

    public virtual void TryFindTarget() { }

    public virtual void CheckTargetValidity() { }

    protected IEnumerator IEnum_tryFindTarget()
    {
        isOnUpdateTryFindTarget = true;

        // The detection-lost countdown restarts with each search loop.
        t0_detecionLost = t_detecionLost;

        while (isOnUpdateTryFindTarget)
        {
            TryFindTarget();

            yield return wait;
        }
    }

    protected IEnumerator IEnum_checkTargetValidity()
    {
        while (target != null)
        {
            CheckTargetValidity();

            yield return wait;
        }
    }
}
