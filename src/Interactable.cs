/*
 * Base for scene objects that a controllable can interact with. Awake caches the transform,
 * rigidbody and parent Actor, and it prepares the menu lists only when Interactions are
 * configured. OnInteract lets an e_onInteractStart subscriber veto the call, or otherwise refuses
 * while isOnInteracting is set. A single Interaction then runs straight away behind a progress
 * bar, while several are offered in a select popup whose buttons start the chosen one in the same
 * way. Toggle highlights the renderers by their emission colour, and IEnum_hold keeps a held
 * object turned with the stored controller.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Collections;
using Photon;
using Sirenix.OdinInspector;

public class Interactable : SerializedMonoBehaviour
{
    // 대화를 할 때 플레이어의 가능여부를 체크하려고 하는데
    public bool isOnInteracting;

    // 각 Interactable마다의 Interactions들....
    public List<Interaction> interactions;

    /// <summary>
    /// Parallel lists rebuilt on each multi-choice OnInteract: entry i of each holds the title,
    /// enabled flag and click action for interactions[i].
    /// </summary>
    List<string> titles;
    List<bool> isEnableds;
    List<UnityAction> acts;

    /// <summary>
    /// Handlers return false to cancel the interaction. With several handlers attached, invoking
    /// the event returns only the last handler's result.
    /// </summary>
    public delegate bool del_onInteractStar();
    public event del_onInteractStar e_onInteractStart;

    [HideInInspector]
    public Actor actor;
    [HideInInspector]
    public Transform tr;
    Rigidbody rg;

    Controllable ctrl;

    public List<Renderer> renderers = new List<Renderer>();

    protected virtual void Awake()
    {
        tr = transform;
        rg = GetComponent<Rigidbody>();

        actor = GetComponentInParent<Actor>();

        // The menu lists are created only here, so they exist only when Awake saw at least one
        // Interaction.
        if (interactions != null && interactions.Count > 0)
        {
            // 기본 rederer 넣기
            var r = GetComponent<Renderer>();
            // Adds the object's own Renderer so the highlight covers it even when none were
            // assigned in the inspector. Contains prevents it from being listed twice.
            if (r && !renderers.Contains(r))
            {
                renderers.Add(r);
            }

            titles = new List<string>();
            isEnableds = new List<bool>();
            acts = new List<UnityAction>();
        }
    }

    public virtual void Toggle(bool isOn)
    {
        if (interactions == null)
        {
            print("interaction is null");
            return;
        } else if (interactions.Count <= 0)
        {
            return;
        }

        // Reading .material gives each renderer its own material instance, so the emission change
        // affects only this object.
        if (isOn)
        {
            for (int i = 0; i < renderers.Count; i++)
            {
                renderers[i].material.SetColor("_EmissionColor", new Color(0.1f, 0.2f, 0));
            }
        }
        else
        {
            for (int i = 0; i < renderers.Count; i++)
            {
                renderers[i].material.SetColor("_EmissionColor", Color.black);
            }
        }
    }

    // 어떠한 Interactable이 실행이 되었다
    public virtual void OnInteract(Controllable _ctrl)
    {
        // Stored before the empty checks so that IEnum_hold can follow this controller even when
        // there is nothing to run.
        ctrl = _ctrl;       // IEnum_hold가 따라 도는 것
        if (interactions == null)
        {
            return;
        }
        else if (interactions.Count <= 0)
        {
            return;
        }

        // A subscribed e_onInteractStart replaces the isOnInteracting check entirely. The busy
        // toast is reached only when nobody is subscribed.
        if (e_onInteractStart != null)
        {
            bool isOk = e_onInteractStart();
            if (!isOk)
                return;
        }
        else if (isOnInteracting)
        {
            // Only the local player sees the toast, so a remote controller is refused silently.
            if (_ctrl.isLocal)
                Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("It's now on use. Please try again later.", "사용 중입니다. 잠시후 다시 시도하세요"));

            return;
        }


        titles.Clear();
        isEnableds.Clear();
        acts.Clear();
        // The interact button is hidden while the single interaction runs or the popup is open.
        UiControl.ins.r.btn_interact.SetActive(false);

        // 한개 있으면 
        bool b = interactions.Count == 1;
        // With exactly one Interaction the loop runs once and returns inside it. With two or more,
        // each pass only queues a title, an enabled flag and a click action.
        for (int i = 0; i < interactions.Count; i++)
        {
            var itr = interactions[i];

            if (b)
            {
                // 실행이 끝나면 다시 레이어를 바꾸기.
                // 다른 거 못하게 하기 위해서
                gameObject.layer = 0;
                // The delayed call restores layer 20 after interctionT seconds whether or not the
                // interaction has finished. For example, interctionT 2 keeps the object on layer 0
                // for two seconds.
                LeanTween.delayedCall(itr.interctionT, () =>
                {
                    gameObject.layer = 20;
                });

                // itr.Start is called only from the progress callback, after requiredTime has run.
                StartCoroutine(Jui.ins.IEnum_showProgress(JLang.Get("Processing", "진행중"), itr.requiredTime, true, () =>
                {
                    itr.Start(this, _ctrl);
                }));

                return;
            }
            else
            {
                titles.Add(itr.GetName());

                // itr is declared inside the loop, so each lambda captures its own Interaction
                // rather than the last one.
                acts.Add(() =>
                {
                    StartCoroutine(Jui.ins.IEnum_showProgress(JLang.Get("Processing", "진행중"), itr.requiredTime, true, () =>
                    {
                        itr.Start(this, _ctrl);
                    }));
                });
            }

            if (!b)
                isEnableds.Add(true);
        }

        if (!b)
        {
            // Titles, flags and actions line up by index, which the popup relies on to run the
            // chosen entry.
            Jui.ins.Show_selectPopup("???", titles, isEnableds, acts);
        }
    }

    public virtual IEnumerator IEnum_hold()
    {
        rg.isKinematic = true;
        GetComponent<Collider>().isTrigger = true;

        float t = 0f;
        bool canBePlaced = false;
        bool isSetAsCanBePlaced = true;
        bool isSetAsCanBePlacedNot = true;
        while (true)
        {
            if (Input.GetKey(KeyCode.I) && canBePlaced)
            {
                break;
            }
            else
            {
                // 가지의 forward로 이동
                tr.rotation = ctrl.tr.rotation;
                t += Time.deltaTime;

                // Placement is rechecked at most every 0.1 seconds. The two flags make
                // ToggleCanbePlacedShader fire only when the state changes, not on every check.
                if (t > 0.1f)
                {
                    t = 0f;

                    #region 콜라이더로 리스너 체크
                    canBePlaced = true;
                    if (canBePlaced)
                    {
                        isSetAsCanBePlaced = true;
                        if (isSetAsCanBePlacedNot)
                        {
                            isSetAsCanBePlacedNot = false;
                            ToggleCanbePlacedShader(true);
                        }
                    }
                    else
                    {
                        isSetAsCanBePlacedNot = true;
                        if (isSetAsCanBePlaced)
                        {
                            isSetAsCanBePlaced = false;
                            ToggleCanbePlacedShader(false);
                        }
                    }
                    #endregion
                }

                yield return null;
            }
        }
    }

    void ToggleCanbePlacedShader(bool canBePlaced)
    {
    }
}
