/*
 * Logs a message whenever a collision begins with the local player's controllable, which is looked
 * up through GameManager.
 */
using Photon;
using UnityEngine;

public class InteractableCollisionChecker:MonoBehaviour
{
    private void OnCollisionEnter(Collision col)
    {
        if(col.gameObject == GameManager.ins.localCtrl.gameObject)
        {
            print("OnCollisionEnter");
        }
    }
}
