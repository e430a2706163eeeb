/*
 * Holds the BuffType-to-BuffR table and publishes the first instance to awaken through ins. Later
 * instances leave ins unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Sirenix.OdinInspector;

public class BuffManager : SerializedMonoBehaviour
{
    public static BuffManager ins;
    public Dictionary<BuffType, BuffR> buffRs;

    private void Awake()
    {
        if (ins)
        {
            return;
        }
        else
            ins = this;
    }
}
