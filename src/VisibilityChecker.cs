/*
 * Turns Unity's renderer visibility messages into inspector-set events for the visible and
 * invisible changes.
 */
using UnityEngine;
using UnityEngine.Events;

public class VisibilityChecker : MonoBehaviour
{
    [SerializeField]
    UnityEvent eBecameVisible, eBecameInvisible;

    private void OnBecameVisible()
    {
        eBecameVisible.Invoke();
    }

    private void OnBecameInvisible()
    {
        eBecameInvisible.Invoke();
    }
}
