/*
 * Holds the shared line material that JLine.MakeLr reads through ins.
 */
using UnityEngine;

public class JLineManager : MonoBehaviour
{
    public static JLineManager ins;

    public Material mat_line;

    private void Awake()
    {
        ins = this;
    }
}
