/*
 * Holds typed float entries (ActorData) attached to items, extension helpers that read and write
 * them on SlotItemS, and the networked Actor base component. The helpers look entries up by
 * ActorData.Type and use the first match. Setters only change entries that already exist, while
 * getters fall back to defaults: -1 for button index, 1 for quantity and 0 for mass. Actor caches
 * its Transform, Rigidbody and PhotonView in Awake and spawns network scene copies of itself
 * through Instantiate, passing a random level and condition to each copy.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using UnityEngine;

#pragma warning disable 618

/// <summary>
/// One typed value; Clone is a shallow copy, which for these two value fields yields an independent
/// entry.
/// </summary>
[Serializable]
public class ActorData : System.ICloneable
{
    public enum Type
    {
        BtnIdx,
        Quantity,
        AmmoInMag,
        Keycode,
        MaxStageIdx,
        SkillPoint,
    }

    public Type type;
    public float val;

    public object Clone() { return base.MemberwiseClone(); }
}


public static class ActorStatic
{
    public static void Set(this List<ActorData> _datas, ActorData _data, float _val)
    {
        if (_datas == null)
            _datas = new List<ActorData>();

        // An existing entry of the same type gets _val; otherwise a clone of _data is appended, so
        // the list never holds the caller's instance.
        if (_datas.Exists(x => x.type == _data.type))
        {
            _datas.Get(_data.type).val = _val;
        }
        else
        {
            _datas.Add((ActorData)_data.Clone());
        }
    }

    public static ActorData Get(this List<ActorData> _datas, ActorData.Type _type)
    {
        if (_datas != null)
        {
            return _datas.Find(x => x.type == _type);
        }

        return null;
    }

    public static void SetBtnIdx(this SlotItemS _slotItemS, int _btnIdx)
    {
        if (_slotItemS.datas != null)
        {
            // Only updates an existing BtnIdx entry; nothing is added when it is missing.
            ActorData data = _slotItemS.datas.Find(x => x.type == ActorData.Type.BtnIdx);
            if (data != null)
                data.val = _btnIdx;
        }
    }

    public static void SetQuantity(this SlotItemS _slotItemS, int _quantity)
    {
        if (_slotItemS.datas != null)
        {
            ActorData data = _slotItemS.datas.Find(x => x.type == ActorData.Type.Quantity);
            if (data != null)
                data.val = _quantity;
        }
    }


    public static int GetBtnIdx(this SlotItemS _slotItemS)
    {
        if (_slotItemS.datas != null)
        {
            ActorData data = _slotItemS.datas.Find(x => x.type == ActorData.Type.BtnIdx);
            // The cast truncates the float toward zero; -1 signals a missing entry or a null list.
            if (data != null)
                return (int)data.val;
            else
            {
                Debug.Log(_slotItemS.p.fullName.en + " : does not have btnIdx data.");
                return -1;
            }
        }
        else
        {
            Debug.Log(_slotItemS.p.fullName.en + " : data is null.");
            return -1;
        }
    }

    public static float GetMass(this SlotItemS _slotItemS)
    {
        if (_slotItemS.stats != null)
        {
            StatS mass = _slotItemS.stats.Find(x => x.t == StatType.Mass);
            // Uses the current value c of the Mass stat per unit, so a mass of 2.5 with quantity 4
            // gives 10.
            if (mass != null)
                return mass.c * _slotItemS.GetQuantity();
            else
                return 0f;
        }
        else
        {
            return 0f;
        }
    }

    public static int GetQuantity(this SlotItemS _slotItemS)
    {
        if (_slotItemS.datas != null)
        {
            ActorData data = _slotItemS.datas.Find(x => x.type == ActorData.Type.Quantity);
            // An item without a Quantity entry counts as a single unit, so mass and stacking treat
            // it as 1.
            if (data != null)
                return (int)data.val;
            else
                return 1;
        }
        else
        {
            return 1;
        }
    }

    public static bool AddQuantity(this SlotItemS _slotItemS, int _delta)
    {
        if (_slotItemS.datas != null)
        {
            ActorData data = _slotItemS.datas.Find(x => x.type == ActorData.Type.Quantity);
            // There is no clamping, so a negative delta can drive the quantity to zero or below;
            // false means there is no Quantity entry to change.
            if (data != null)
            {
                data.val += _delta;
                return true;
            }
        }

        return false;
    }
}

public class Actor : SerializedMonoBehaviour
{
    [FoldoutGroup("Actor")]
    public Sprite icon;

    [FoldoutGroup("Actor")]
    public JLang.Data fullName;

    [FoldoutGroup("Actor")]
    public JLang.LongData description;

    [FoldoutGroup("Actor")]
    public int idx = 100;

    [HideInInspector]
    public string path;

    [FoldoutGroup("Actor")]
    public Vector3 centerOffset;

    [HideInInspector]
    public Transform tr;

    [HideInInspector]
    public Rigidbody rg;

    [HideInInspector]
    public PhotonView pView;

    protected Pawn attacker;

    /// <summary>
    /// Caches the components that other scripts read through tr, rg and pView; subclasses that
    /// override Awake call base.Awake first.
    /// </summary>
    protected virtual void Awake()
    {
        tr = transform;
        rg = GetComponent<Rigidbody>();
        pView = GetComponent<PhotonView>();
    }

    public virtual void OnDestroy()
    {
    }

    public virtual void OnGameStateChaged(GameManager.State _state)
    {
    }

    public virtual Actor Instantiate(Vector3 pos, Quaternion rot,
        int minLv, int maxLv, float minCon, float maxCon)
    {
        // The PhotonView is looked up again here rather than taken from Awake, so the call works
        // on an object whose Awake has not run. Without a PhotonView nothing is spawned and null
        // is returned.
        pView = GetComponent<PhotonView>();

        if (pView == null) return null;

        // The int overload of Random.Range excludes its maximum, hence maxLv + 1: minLv 1 and
        // maxLv 3 yield 1, 2 or 3. The float overload includes both ends.
        int lv = UnityEngine.Random.Range(minLv, maxLv + 1);
        float con = UnityEngine.Random.Range(minCon, maxCon);
        object[] data = new object[] { lv, con };

        // Destroyable copies receive the level and condition pair as instantiation data.
        if (this is Destroyable)
        {
            return PhotonNetwork.InstantiateSceneObject(path, pos, rot, 0, data).GetComponent<Actor>();
        }

        if (this is Pawn)
        {
            // Pawns instead send a single JSON string of a duplicated PawnS that carries the
            // rolled level; the condition is not part of this payload.
            PawnS s = ((Pawn)this).s.Duplicate();
            s.lv = lv;
            data = new object[] { JsonConvert.SerializeObject(s) };
        }

        // Any other Actor receives the plain level and condition pair.
        return PhotonNetwork.InstantiateSceneObject(path, pos, rot, 0, data).GetComponent<Actor>();
    }
}
