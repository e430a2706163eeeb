/*
 * Reports whether any of its listed renderers is visible, updated only when CheckVisivility is
 * called.
 */
using UnityEngine;

public class VisibilityCheck_lod : MonoBehaviour
{
    [SerializeField]
    Renderer[] renderers;
    public bool isVisible;

    /// <summary>
    /// Stops at the first visible renderer. An empty array gives false.
    /// </summary>
    public void CheckVisivility()
    {
        bool _isVisible = false;
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i].isVisible)
            {
                _isVisible = true;
                break;
            }
        }
        isVisible = _isVisible;
    }
}
