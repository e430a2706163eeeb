/*
 * Tells any 2D collider that enters or leaves the trigger about this ladder, passing itself so the
 * receiver can read the down and up points.
 */
using UnityEngine;

public class Ladder2D : MonoBehaviour
{
    public Transform downPoint;
    public Transform upPoint;

    /// <summary>
    /// SendMessage with DontRequireReceiver, so objects without OnLadderEnter are skipped without
    /// an error.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        collision.SendMessage("OnLadderEnter", this, SendMessageOptions.DontRequireReceiver);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        collision.SendMessage("OnLadderExit", this, SendMessageOptions.DontRequireReceiver);
    }
}
