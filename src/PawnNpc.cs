/*
 * Drives an NPC's animator by hand on a throttled tick and, when message groups are set, posts
 * scripted lines to chat under the actor's name. One group of lines is sent per cycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PawnNpc : Sirenix.OdinInspector.SerializedMonoBehaviour
{
    [SerializeField] float interval = 10f;
    [SerializeField] JLang.Data fullName;
    [SerializeField] string initAniName;
    [SerializeField] ChatType chatType;
    /// <summary>
    /// Each inner list is one conversation posted line by line; with several groups, a different
    /// one is drawn each cycle.
    /// </summary>
    [SerializeField] List<List<JLang.Data>> msgss;

    string fullNameStr;
    int lastRand;
    Animator anim;
    Actor actor;

    float t;

    protected void Awake()
    {
        actor = GetComponent<Actor>();
        anim = GetComponentInChildren<Animator>();

    }

    private void Start()
    {
        if (anim)
        {
            anim.Play(initAniName);
        }
        if (actor != null)
        {
            fullName = actor.fullName;
        }
        fullNameStr = JLang.ToStr(fullName);

        if (anim == null)
        {
            // Without an animator, Update is disabled, but chat can still start below.
            enabled = false;
        }

        if (msgss != null && msgss.Count > 0)
        {
            StartCoroutine("IEnum_updateChat");
        }
    }

    public void ToggleEnable(bool _isOn)
    {
        enabled = _isOn;
    }

    private void Update()
    {
        t += Time.deltaTime;
        if (t < 0.13f)
        {
            return;
        }
        t = 0f;
        // The animator is advanced by the fixed 0.13 s step whenever that much time has
        // accumulated.
        anim.Update(0.13f);
    }

    private IEnumerator IEnum_updateChat()
    {
        yield return new WaitForSeconds(5f + UnityEngine.Random.Range(0f, 10f));
        List<JLang.Data> msgs = msgss[0];
        while (true)
        {
            if (msgss.Count > 1)
            {
                int rand = UnityEngine.Random.Range(0, msgss.Count);
                // Redraws until the group differs from the previous cycle; with exactly two groups
                // they alternate.
                while (rand == lastRand)
                {
                    rand = UnityEngine.Random.Range(0, msgss.Count);
                    yield return null;
                }
                lastRand = rand;
                msgs = msgss[rand];
            }

            for (int i = 0; i < msgs.Count; i++)
            {
                string msg = JLang.Get(msgs[i]);
                ChatManager.ins.AddMsg(fullNameStr, msg, chatType);
                // Reading time grows with message length: a 20-character line holds 7 s before the
                // next line is posted.
                yield return new WaitForSeconds(msg.Length * 0.35f);
            }

            yield return new WaitForSeconds(interval + UnityEngine.Random.Range(-1f, 1f));
        }
    }
}
