/*
 * Tracks the local pawn's progress through one quest on the stage this component is attached to.
 * CheckQuest, run when the local pawn spawns, offers the stage quest, resumes an unfinished saved
 * quest, or adds a quest-receiving interaction to the first eligible NPC on the stage. Each
 * StartCheckQuest method begins one kind of step through SetStep. Progress then comes from a
 * polling coroutine (MoveTo), talk interactions added to an Interactable (TalkTo, SendTo), or the
 * OnActorKilled and OnThingGathered callbacks, with counts kept in questS.cnts keyed by actor name
 * or thing path. CompleteStep blocks further checks and, after a delay, moves to the next step or
 * finishes the quest. questS must be set before any StartCheckQuest call, because SetStep reads
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 스테이지 오브젝트에 붙어서 로컬 폰의 퀘스트 진행도를 체크한다.
public class QuestManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last QuestManager to wake is the one that other code reaches.
    /// </summary>
    public static QuestManager ins;

    [System.NonSerialized]
    public QuestS questS;                       // 진행중인 퀘스트 (직렬화되면 빈 QuestS가 생겨 퀘스트를 못 받음)
    [HideInInspector]
    public Interactable questCaster;            // 퀘스트를 주는 npc
    [HideInInspector]
    public Interaction.Quest questInteraction;  // 그 npc의 퀘스트 받기 interaction

    QuestStep step;                             // 진행중인 스텝
    bool isStepCompleted;
    Pawn pawn;

    void Awake()
    {
        ins = this;
    }

    // 로컬 폰이 스폰되면 (GameManager.OnExposedCtrlSpawn)
    public void CheckQuest()
    {
        pawn = GameManager.ins.localCtrl as Pawn;
        // pawn is reassigned before this check, so a respawned pawn replaces the old reference
        // while an existing questS keeps its progress.
        if (pawn == null || questS != null) return;   // 리스폰이면 그대로 진행

        Stage stage = GetComponent<Stage>();

        // 스테이지 퀘스트는 바로 받는다
        if (stage.stageQuest != null)
        {
            UiQuest.ins.ShowQuestPopup(UiQuest.QuestPopupMode.Receive, null, pawn, stage.stageQuest);
            return;
        }

        // 진행중이던 퀘스트 이어하기
        QuestS ing = pawn.s.questSs == null ? null : pawn.s.questSs.Find(x => !x.isCompleted && x.p != null);
        if (ing != null)
        {
            questS = ing;
            UiQuest.ins.Show_questState(ing.p, ing.stepIdx, ing.stepDataIdx, pawn);
            return;
        }

        // 이 스테이지에 있는 npc(casterName)에게 퀘스트 받기를 붙인다
        if (ResourceManager.ins == null) return;
        foreach (Quest q in ResourceManager.ins.quests)
        {
            // Skips stage quests and quests this pawn has already completed.
            if (q.isStageQuest || (pawn.s.questSs != null && pawn.s.questSs.Exists(x => x.id == q.id && x.isCompleted))) continue;
            // The caster is matched by object name against info.casterName, and only the first
            // match is used.
            Interactable caster = stage.interactables.Find(x => x.name == q.info.casterName);
            Controllable casterCtrl = caster ? caster.actor as Controllable : null;
            if (casterCtrl == null || casterCtrl.uiMarkCtrl == null || caster.interactions == null) continue;

            questCaster = caster;
            // Because of the break below, at most one quest is offered per CheckQuest.
            questInteraction = new Interaction.Quest(q, 0, 0, false, UiMarkManager.ins.AddUiMark(casterCtrl.uiMarkCtrl, UiMark.Type.QuestStarted));
            caster.interactions.Add(questInteraction);
            break;
        }
    }

    public void StartCheckQuestMoveTo(QuestStep.MoveTo _step, Pawn _pawn)
    {
        SetStep(_step, _pawn);
        StartCoroutine(IEnum_checkMoveTo(_step));
    }

    public void StartCheckQuestTalkTo(QuestStep.TalkTo _step, Interactable _interactable, Pawn _pawn)
    {
        SetStep(_step, _pawn);
        if (_interactable == null) return;

        // stepDataIdx selects the current talk partner's data and must be within datas.
        QuestStep.TalkTo.Data data = _step.datas[questS.stepDataIdx];
        Interaction.Talk talk = new Interaction.Talk();
        talk.dials = data.dials ?? new List<JLang.LongData>();
        talk.overridedTitle = _step.title;
        // The talk removes itself so it cannot run twice. With 2 datas, finishing index 0 moves to
        // 1. At index 1, 1+1<2 is false, so the step completes.
        talk.actOnCoplete = () =>
        {
            _interactable.interactions.Remove(talk);

            // 다음 대화 상대, 없으면 다음 스텝
            if (questS.stepDataIdx + 1 < _step.datas.Count)
            {
                questS.stepDataIdx++;
                UiQuest.ins.Show_questState(null, questS.stepIdx, questS.stepDataIdx, pawn);
            }
            else
            {
                CompleteStep();
            }
        };
        _interactable.interactions.Add(talk);
    }

    public void StartCheckQuestGather(QuestStep.Gather _step, Pawn _pawn)
    {
        SetStep(_step, _pawn);
        UpdateGather();
    }

    public void StartCheckQuestKill(QuestStep.Kill _step, Pawn _pawn)
    {
        SetStep(_step, _pawn);
        for (int i = 0; i < _step.datas.Count; i++)
        {
            // Adds a zero entry for each target name so OnActorKilled and GetKillDescription can
            // index cnts. Counts that already exist, for example after a resume, are kept.
            if (!questS.cnts.ContainsKey(_step.datas[i].actor.name))
                questS.cnts.Add(_step.datas[i].actor.name, 0);
        }
    }

    public void StartCheckQuestSendTo(Quest _quest, QuestStep.SendTo _step, Interactable _interactable, Pawn _pawn)
    {
        SetStep(_step, _pawn);
        if (_interactable == null) return;

        QuestStep.SendTo.Data data = _step.datas[0];
        Interaction.Talk give = new Interaction.Talk();
        give.dials = _step.dials ?? new List<JLang.LongData>();
        give.overridedTitle = new JLang.Data("Deliver", "전달하기");
        give.actOnCoplete = () =>
        {
            // Only datas[0] is checked. The first stack with the same path, at least minLv, and at
            // least targetCnt items is used.
            SlotItemS siS = pawn.s.thingSs.Find(x => x.path == data.thing.s.path && x.lv >= data.minLv && x.GetQuantity() >= data.targetCnt);
            if (siS == null)
            {
                Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Not enough items.", "아이템이 부족합니다."));
                return;
            }

            // Example: with 5 bread and a target of 3, mass drops by mass/5*3 and the quantity
            // drops to 2. With exactly 3, the whole stack is removed.
            if (siS.GetQuantity() > data.targetCnt)
            {
                pawn.curThingsMass -= siS.GetMass() / siS.GetQuantity() * data.targetCnt;
                siS.AddQuantity(-data.targetCnt);
            }
            else
            {
                pawn.s.thingSs.Remove(siS);     // 건네줌 (DumpSiS는 땅에 떨어뜨린다)
                pawn.curThingsMass -= siS.GetMass();
            }

            _interactable.interactions.Remove(give);
            CompleteStep();
        };
        _interactable.interactions.Add(give);
    }

    public void OnActorKilled(Actor _killed, Controllable _killer)
    {
        QuestStep.Kill kill = step as QuestStep.Kill;
        // Counts only kills by the tracked pawn during an unfinished Kill step.
        if (kill == null || isStepCompleted || _killer == null || _killer != pawn) return;

        for (int i = 0; i < kill.datas.Count; i++)
        {
            var d = kill.datas[i];
            // Matches on a name prefix, so spawned instances whose names start with the target
            // name also count.
            if (!_killed.name.StartsWith(d.actor.name)) continue;
            if (_killed is Pawn && ((Pawn)_killed).s.lv < d.minLv) continue;

            // Clamped to the target, so with a target of 3 a fourth kill leaves the count at 3.
            questS.cnts[d.actor.name] = Mathf.Min(questS.cnts[d.actor.name] + 1, d.targetCnt);
        }

        UiQuest.ins.Update_questState(GetKillDescription(pawn));

        if (kill.datas.TrueForAll(d => questS.cnts[d.actor.name] >= d.targetCnt))
            CompleteStep();
    }

    // Transaction 에서 주고받을 때마다. 가진 수량을 다시 센다.
    public void OnThingGathered(SlotItemS _siS, int _quantity, Controllable _ctrl)
    {
        // The count is rebuilt from the inventory rather than adding _quantity, so giving items
        // away can lower it.
        if (step is QuestStep.Gather && !isStepCompleted && _ctrl == pawn)
            UpdateGather();
    }

    public string GetGatherDescription(Pawn _pawn)
    {
        QuestStep.Gather gather = step as QuestStep.Gather;
        if (gather == null) return string.Empty;

        string desc = string.Empty;
        for (int i = 0; i < gather.datas.Count; i++)
        {
            var d = gather.datas[i];
            if (i > 0) desc += "\n";
            desc += JLang.ToStr(d.thing.fullName) + " " + questS.cnts[d.thing.s.path] + "/" + d.targetCnt;
        }
        return desc;
    }

    public string GetKillDescription(Pawn _pawn)
    {
        QuestStep.Kill kill = step as QuestStep.Kill;
        if (kill == null) return string.Empty;

        string desc = string.Empty;
        for (int i = 0; i < kill.datas.Count; i++)
        {
            var d = kill.datas[i];
            if (i > 0) desc += "\n";
            desc += JLang.ToStr(d.actor.fullName) + " " + questS.cnts[d.actor.name] + "/" + d.targetCnt;
        }
        return desc;
    }

    void SetStep(QuestStep _step, Pawn _pawn)
    {
        // Cancels any coroutine on this component, including a running MoveTo poll and a pending
        // IEnum_nextStep wait.
        StopAllCoroutines();
        step = _step;
        isStepCompleted = false;
        pawn = _pawn;
        // Created only when missing, so counts restored from a save survive.
        if (questS.cnts == null) questS.cnts = new Dictionary<string, int>();
    }

    void UpdateGather()
    {
        QuestStep.Gather gather = (QuestStep.Gather)step;

        for (int i = 0; i < gather.datas.Count; i++)
        {
            var d = gather.datas[i];
            int cnt = 0;
            foreach (SlotItemS s in pawn.s.thingSs)
            {
                if (s.path == d.thing.s.path && s.lv >= d.minLv) cnt += s.GetQuantity();
            }
            questS.cnts[d.thing.s.path] = Mathf.Min(cnt, d.targetCnt);
        }

        UiQuest.ins.Update_questState(GetGatherDescription(pawn));

        if (gather.datas.TrueForAll(d => questS.cnts[d.thing.s.path] >= d.targetCnt))
            CompleteStep();
    }

    IEnumerator IEnum_checkMoveTo(QuestStep.MoveTo _step)
    {
        while (true)
        {
            for (int i = 0; i < _step.datas.Count; i++)
            {
                var d = _step.datas[i];
                // Compares squared distances to avoid a square root: a radius of 3 accepts any
                // squared distance up to 9. A destroyed target or pawn is skipped, and the check
                // repeats every 0.5 s.
                if (d.tr && pawn && (d.tr.position - pawn.tr.position).sqrMagnitude <= d.radius * d.radius)
                {
                    CompleteStep();
                    yield break;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    void CompleteStep()
    {
        isStepCompleted = true;     // 이후 들어오는 체크는 무시
        StartCoroutine(IEnum_nextStep());
    }

    IEnumerator IEnum_nextStep()
    {
        // 스텝 소개 연출(UiQuest.IEnum_showStepIntro)이 끝난 뒤
        yield return new WaitForSeconds(2.5f);

        // Moves to the next step, resetting its data index and clearing cnts so the new step
        // counts from zero.
        questS.stepIdx++;
        questS.stepDataIdx = 0;
        questS.cnts.Clear();

        // If there are no more steps, the quest is marked complete, clearCnt goes up, and the
        // completion popup is shown with the NPC's quest interaction.
        if (questS.stepIdx < questS.p.steps.Count)
        {
            UiQuest.ins.Show_questState(questS.p, questS.stepIdx, 0, pawn);
        }
        else
        {
            questS.isCompleted = true;
            questS.clearCnt++;
            UiQuest.ins.ShowQuestPopup(UiQuest.QuestPopupMode.Complete, questInteraction, pawn, questS.p);
        }
    }
}
