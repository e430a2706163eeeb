/*
 * Defines buff effects that act on a Controllable target, each keyed by the BuffR it is applied
 * with. Apply stores that BuffR and returns the buff, or returns null when the target already
 * holds a buff with the same BuffR or, for MultiplyStat, has no matching stat. Applied buffs enter
 * the target's buffs list, which is the list the duplicate check searches. StatValChangeOnPeriod
 * changes a stat on a timer through a coroutine on the target. MultiplyStat changes a stat once
 * and reverses it in Cancle. Clone gives a shallow copy, so references such as buffR stay shared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;


public abstract class Buff : System.ICloneable
{
    /// <summary>
    /// Set by Apply and compared by reference against the target's buffs to reject a second buff
    /// with the same BuffR.
    /// </summary>
    [HideInInspector] public BuffR buffR;

    protected UiBuffIcon icon;

    protected Buff() { }

    public virtual Buff Apply(
        PhotonPlayer _from,
        Controllable _to,
        BuffR _buffR,
        int _lv
    )
    {
        buffR = _buffR;
        return this;
    }

    public virtual void Cancle() { }


    /// <summary>
    /// MemberwiseClone copies every field, including mutable ones like lCnt, so a copy starts from
    /// the values the source holds at that moment.
    /// </summary>
    public object Clone()
    {
        return this.MemberwiseClone();
    }
    #region stat
    public class StatValChange : Buff
    {
        public StatType statType;
        [SerializeField] private float delV;

        public StatValChange() { }

        public override Buff Apply(PhotonPlayer _from, Controllable _to, BuffR _buffR, int _lv)
        {
            return this;
        }
    }

    public class StatValChangeOnPeriod : Buff
    {
        public StatType statType;
        [SerializeField] private float delV;
        [SerializeField] private float interval;
        [SerializeField] private int lCnt;

        public StatValChangeOnPeriod() { }


        public override Buff Apply(PhotonPlayer _from, Controllable _to, BuffR _buffR, int _lv)
        {
            buffR = _buffR;

            // The coroutine runs up to its first yield inside StartCoroutine, so this buff is in
            // _to.buffs before Apply returns and a repeat Apply in the same frame returns null.
            if (_to.buffs.Exists(x => x.buffR == buffR))
            {
                return null;
            }
            else
                _to.StartCoroutine(IEnum_applyTo(_from, _to));

            return this;
        }



        /// <summary>
        /// Runs lCnt ticks of interval seconds. Each tick adds delV to the stat, but only on the
        /// client whose pView is mine. It decrements this instance's own lCnt, so this object ends
        /// with lCnt at 0.
        /// </summary>
        IEnumerator IEnum_applyTo(PhotonPlayer _from, Controllable _to)
        {
            _to.buffs.Add(this);

            Transform effectTr = null;
            Transform initEffectTrRoot = null;

            if (buffR.p_effect != null)
            {
                effectTr = PoolManager.ins.GetObjectFromPool(buffR.p_effect, _to.tr.position + _to.centerOffset, _to.tr.rotation);
                // The pooled effect's original parent is kept so it can be put back under that
                // parent after the buff ends.
                initEffectTrRoot = effectTr.parent;
                effectTr.SetParent(_to.tr);
            }


            // The cast throws if the target is not a Pawn.
            var targetStatS = StatStatic.Get(((Pawn)_to).s.statSs, statType);
            // Damage feedback applies only to the local pawn when the stat is Hp and delV is
            // negative, for example delV -5 on Hp.
            var isDmgBuff = _to.isLocal && targetStatS.t == StatType.Hp && delV < 0;

            // The icon lasts the whole run, for example interval 0.5 and lCnt 6 give 3 seconds.
            float lTime = interval * lCnt;
            if (_to.isLocal)
                UiBuffManager.ins.AddBuffIcon(buffR, lTime);


            while (lCnt > 0)
            {
                lCnt--;

                if (_to.pView.isMine)
                {
                    targetStatS.c += delV;
                    if (_to.isLocal)
                    {
                        UiControl.ins.ApplyBuffEffect(buffR.color, 0.5f);
                        if (isDmgBuff)
                        {
                            CamEffect.ins.DoHitShake(10f, 0.05f, 0.5f, 0.02f, 30f);
                            if (_to.hp.c <= 0f)
                            {
                                // After a death, break skips the remaining waits and goes straight
                                // to the effect cleanup and buff removal below.
                                _to.OnDie(Die.Type.OnAttacked, _from, Vector3.zero);
                                UiControl.ins.StopBuffEffect();
                                break;
                            }
                        }

                    }
                }
                yield return new WaitForSeconds(interval);
            }

            if (effectTr)
            {
                PoolManager.ins.ReturnObjToPool(effectTr);
                effectTr.SetParent(initEffectTrRoot);
            }

            _to.buffs.Remove(this);
        }
    }

    public class MultiplyStat : Buff
    {
        public StatType statType;

        [SerializeField] Type type;
        private StatS targetStatS;

        public float val = 1.05f;
        public float duration = 3f;
        private Controllable to;
        Coroutine cor = null;

        [SerializeField] bool isCancleManually = true;


        public MultiplyStat() { }

        /// <summary>
        /// to and buffR are stored before the duplicate check, so a rejected Apply still overwrites
        /// them on this instance.
        /// </summary>
        public override Buff Apply(PhotonPlayer _from, Controllable _to, BuffR _buffR, int _lv)
        {
            to = _to;
            buffR = _buffR;

            if (_to.buffs.Exists(x => x.buffR == _buffR))
            {
                return null;
            }
            // If the pawn has no stat of statType, nothing changes, the buff is not registered and
            // Apply returns null.
            targetStatS = ((Pawn)_to).s.statSs.Find(x => x.t == statType);

            if (targetStatS != null)
            {
                switch (type)
                {
                    case Type.Multiply:
                        // With c 100 and val 1.05, Multiply gives 105 and Cancle divides back to
                        // 100. Change adds 1.05 to give 101.05, and Cancle subtracts it.
                        targetStatS.c *= val;
                        break;
                    case Type.Change:
                        targetStatS.c += val;
                        break;
                }

                _to.buffs.Add(this);

                // With isCancleManually true, the change stays until a caller invokes Cancle.
                if (!isCancleManually)
                    cor = _to.StartCoroutine(IEnum_apply(_to));
                return this;
            }
            return null;
        }

        /// <summary>
        /// Relies on to and targetStatS from a successful Apply. It undoes the change with the
        /// inverse operation and unregisters the buff.
        /// </summary>
        public override void Cancle()
        {
            if (cor != null) to.StopCoroutine(cor);
            switch (type)
            {
                case Type.Multiply:
                    targetStatS.c /= val;
                    break;
                case Type.Change:
                    targetStatS.c -= val;
                    break;
            }

            to.buffs.Remove(this);
        }

        IEnumerator IEnum_apply(Controllable _to)
        {
            yield return new WaitForSeconds(duration);
            Cancle();
        }

        public enum Type
        {
            Multiply, //기존에서 곱연산
            Change,
        }
    }

    public class Stun : Buff
    {
        public float duration = 3f;

        public Stun() { }

        public override Buff Apply(PhotonPlayer _from, Controllable _to, BuffR _buffR, int _lv)
        {
            buffR = _buffR;

            if (_to.buffs.Exists(x => x.buffR == _buffR))
            {
                Debug.Log("aadfasdf");
                return null;
            }

            ((PawnSimple2D)_to).t_NoControl = duration;
            return this;
        }
    }
    #endregion
}
