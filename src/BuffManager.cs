using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Sirenix.OdinInspector;

public class BuffManager : MonoBehaviour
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
