/*
 * Serializable actions that an Interactable offers. Interactable.OnInteract lists them by GetName
 * and calls Start once the progress bar finishes, passing itself and the triggering controller.
 * The base Start records the Interactable. Each nested subclass does one job: showing dialogue,
 * opening a trade panel, offering a quest, picking up a Thing, boarding a ride over an RPC,
 * holding the object, or flipping GameObjects, behaviours or UnityEvents. The toggle subclasses
 * keep isOn on the instance, so each Start inverts the previous state.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon;

/// <summary>
/// Exec  : Interactable이 가지고 있는 interaction이 실행되는 형태으로
/// 이 때 Interactable이 UI 그림도 그리고 실질적으로 뭔가를 interact 해줌.
/// #Note
/// Interactable의 OnInteract에서 실행한다.
/// </summary>
[System.Serializable]
public abstract class Interaction
{
    // 성공 제한 시간
    public float requiredTime;
    // Interaction 시작하고 꺼지는 시간
    public float interctionT;

    /// <summary>
    /// When non-null, Investigate, Talk, Action and Take show this title instead of their default
    /// name.
    /// </summary>
    public JLang.Data overridedTitle;

    [HideInInspector]
    public Interactable interactable;

    public virtual void Start(Interactable _interactable, Controllable _ctrl)
    {
        interactable = _interactable;
    }

    public virtual string GetName()
    {
        // Subclasses without an override, such as Board or Hold, appear with an empty title in the
        // select popup.
        return string.Empty;
    }

    #region Common Interaction Classes

    public class Investigate : Interaction
    {
        public override string GetName()
        {
            return overridedTitle != null ? JLang.ToStr(overridedTitle) : JLang.Get("Investigate", "조사하기");
        }
    }

    public class Talk : Interaction
    {
        public List<JLang.LongData> dials;
        /// <summary>
        /// Passed to IEnum_showDialog as the callback for when the dialogue completes.
        /// </summary>
        public System.Action actOnCoplete;

        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            base.Start(_interactable, _ctrl);
            Debug.Log("aaaaa?????" + _interactable.name + "/" + dials.Count);
            // The coroutine runs on the Interactable because Interaction is not a MonoBehaviour
            // and cannot start one itself.
            _interactable.StartCoroutine(Jui.ins.IEnum_showDialog(dials, actOnCoplete, 10f));
        }

        public override string GetName()
        {
            return overridedTitle != null ? JLang.ToStr(overridedTitle) : JLang.Get("Talk", "대화하기");
        }
    }

    public class TalkRandom : Interaction
    {
        public List<JLang.LongData> dials;

        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            base.Start(_interactable, _ctrl);
            List<JLang.LongData> ds = new List<JLang.LongData>();
            // The int overload of Random.Range excludes the maximum, so r covers every index;
            // three dialogues give 0, 1 or 2. An empty list gives r = 0, and the indexing below
            // throws.
            int r = Random.Range(0, dials.Count);
            ds.Add(dials[r]);

            _interactable.StartCoroutine(Jui.ins.IEnum_showDialog(ds, null, 10f));
        }

        public override string GetName()
        {
            return JLang.Get("Talk", "대화하기");
        }
    }

    /// <summary>
    /// 거래
    /// </summary>
    public class Transaction : Interaction
    {
        public UiPlayer.Type type;

        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            base.Start(_interactable, _ctrl);
            // Falls back to the nearest Container up the hierarchy when the actor is null or does
            // not implement ITransactable.
            UiPlayer.ins.ToggleOn(type, _interactable.actor as ITransactable ?? _interactable.GetComponentInParent<Container>());
        }

        public override string GetName()
        {
            return JLang.Get("Transaction", "거래하기");
        }
    }

    public class Quest : Interaction
    {
        public global::Quest quest;

        public int stepIdx, stepElementIdx;
        public bool isIng;

        [HideInInspector]
        public UiMark uiMark;

        /// <summary>
        /// Built in code rather than in the inspector. isIng chooses whether Start plays the
        /// in-progress dialogue or the offer dialogue.
        /// </summary>
        public Quest(global::Quest _quest, int _stepIdx, int _stepElementIdx, bool _isIng, UiMark _uiMark)
        {
            quest = _quest;

            stepIdx = _stepIdx;
            stepElementIdx = _stepElementIdx;

            isIng = _isIng;
            uiMark = _uiMark;
        }

        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            base.Start(_interactable, _ctrl);
            var pn = (Pawn)_ctrl;

            // While a quest is in progress only dials_onIng play. Otherwise the offer dialogue
            // plays, and the Receive popup opens from its completion callback.
            if (isIng)
            {
                _interactable.StartCoroutine(Jui.ins.IEnum_showDialog(quest.info.dials_onIng, null, 10f));
            }
            else
            {
                _interactable.StartCoroutine(Jui.ins.IEnum_showDialog(quest.info.dials, () =>
                {
                    UiQuest.ins.ShowQuestPopup(UiQuest.QuestPopupMode.Receive, this, pn, quest);
                }, 10f));
            }
        }

        public override string GetName()
        {
            return JLang.Get("Quest (" + quest.info.title.en + ")", "퀘스트 (" + quest.info.title.ko + ")");
        }
    }

    public class Take : Interaction
    {
        [SerializeField]
        Thing thing;
        public List<SlotItemS> thingSs;

        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            base.Start(_interactable, _ctrl);

            // The controller receives a duplicate of the Thing's item data, with its prefab
            // reloaded from the path, the owner set and uiSlotIdx set to 1000, so the scene Thing
            // can be destroyed afterwards.
            var dupS = thing.s.Duplicate();
            dupS.p = Resources.Load<SlotItem>(dupS.path);
            dupS.owner = _ctrl;
            dupS.uiSlotIdx = 1000;

            // The Thing is destroyed and quest progress reported only when AddSiS accepts the
            // item. If it refuses, the Thing stays in the scene.
            if (_ctrl.AddSiS(dupS))
            {
                Object.Destroy(thing.gameObject);
                QuestManager.ins.OnThingGathered(dupS, dupS.GetQuantity(), _ctrl);
            }
            else
            {
                Debug.Log("취득 실패...");
                return;
            }
        }

        public override string GetName()
        {
            string n = string.Empty;
            if (overridedTitle != null)
                n = JLang.ToStr(overridedTitle);
            // Covers both an overridedTitle that converts to null or empty and having no override
            // at all.
            if (n == null || n == string.Empty)
                n = JLang.Get("Take", "인벤토리에 담기");

            return n;
        }
    }

    public class Board : Interaction
    {
        [SerializeField]
        Ride ride;

        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            // The highlight is switched off on every client, but only the local owner sends the
            // boarding RPC. PhotonTargets.All makes it run on every client with the ride's view
            // ID.
            _interactable.Toggle(false);

            if (_ctrl.isLocal)
            {
                _ctrl.pView.RPC("Rpc_rideIn", PhotonTargets.All, new object[] { ride.pView.viewID });
            }
        }
    }

    public class Hold : Interaction
    {
        // 무엇을 바라보고 있을 때 일정 offset 만큼 중간에 가진다.
        public float offsetFromCam = 3f;

        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            base.Start(_interactable, _ctrl);

            _ctrl.Hold(_interactable, this);
        }
    }

    public class Action : Interaction
    {
        // Controllable 을 다른 클래스에서 send하기.
        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            // SendMessageUpwards calls OnAction on this GameObject and its ancestors.
            // DontRequireReceiver stops it from logging an error when no receiver exists.
            _interactable.SendMessageUpwards("OnAction", options: SendMessageOptions.DontRequireReceiver);
        }

        public override string GetName()
        {
            return overridedTitle != null ? JLang.ToStr(overridedTitle) : JLang.Get("Action", "액션");
        }
    }

    // 시나리오 트리거 Info만 온 오프
    public class ToggleGameobjects : Interaction
    {
        // interactable에 non 조건부
        public GameObject[] gos;
        public bool isOn;

        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            base.Start(_interactable, _ctrl);
            // isOn is flipped before use, so with isOn false in the inspector the first
            // interaction activates the objects and the second deactivates them.
            isOn = !isOn;
            for (int i = 0; i < gos.Length; i++)
            {
                gos[i].SetActive(isOn);
            }
        }
    }

    public class ToggleMonobehaviors : Interaction
    {
        // interactable에 non 조건부
        public MonoBehaviour[] mbs;
        public bool isOn;

        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            base.Start(_interactable, _ctrl);
            // 이게 true로 되기때문에 enabled로 하면 된다.
            isOn = !isOn;
            // The same flip-then-apply rule as ToggleGameobjects, applied to each behaviour's
            // enabled flag.
            for (int i = 0; i < mbs.Length; i++)
            {
                mbs[i].enabled = isOn;
            }
        }
    }

    public class ToggleUnityEvent : Interaction
    {
        public bool isOn;

        public UnityEngine.Events.UnityEvent<Interactable> e_onOn, e_onOff;

        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            // e_onOn and e_onOff alternate from call to call. Both receive the Interactable, so
            // listeners can tell which one fired.
            isOn = !isOn;

            if (isOn)
            {
                e_onOn.Invoke(_interactable);
            }
            else
            {
                e_onOff.Invoke(_interactable);
            }
        }
    }

    // 연속으로 실행이 되는 Interaction
    public class Serise : Interaction
    {
        public Interaction[] itrs;

        public override void Start(Interactable _interactable, Controllable _ctrl)
        {
            base.Start(_interactable, _ctrl);

            Debug.Log("스팀끄기..");
        }
    }

    #endregion
}
