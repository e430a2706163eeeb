/*
 * Drives the quest UI: a popup for accepting or completing a quest, an animated banner that
 * introduces each step, and a list of the pawn's quests. ShowQuestPopup stores the mode,
 * interaction, receiver and quest in fields, and OnClick_recieveQuest reads them later, so the
 * popup must be shown before its button is handled. Accepting a quest creates or resets its QuestS
 * record and makes it QuestManager's current one. After 0.3 s it calls Show_questState for step 0.
 * That starts the QuestManager check for the step's type and runs IEnum_showStepIntro, which may
 * start the step's dialog when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using EmeraldAI;
using EmeraldAI.CameraSystem;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using CivilizationBuildingSystem;
using System;
using JetBrains.Annotations;

public class UiQuest : MonoBehaviour
{
    /// <summary>
    /// All scene references are grouped in the serialized R class, so they are assigned in the
    /// inspector rather than looked up.
    /// </summary>
    [SerializeField]
    private R r;
    /// <summary>
    /// Assigned in Awake, so if several instances exist, the last one to wake is the one reached
    /// through ins.
    /// </summary>
    public static UiQuest ins;

    [SerializeField]
    private GameObject p_uiQuestLi;

    [SerializeField]
    private Transform uiQuestLiRoot;

    /// <summary>
    /// Holds the last non-null quest passed in. Show_questState and ShowQuestPopup keep this value
    /// when given null, so a null argument only works after an earlier call supplied a quest.
    /// </summary>
    private Quest quest;
    private Pawn questReceiver;
    private Interaction.Quest interactionQuest;

    /// <summary>
    /// Rows created by SetUiQuestLis are appended here.
    /// </summary>
    private List<GameObject> i_uiQuestLis = new List<GameObject>();

    private QuestPopupMode questPopupMode;

    private void Awake()
    {
        // The receive popup starts hidden and appears only when ShowQuestPopup activates it.
        r.rtr_questReceivePopup.gameObject.SetActive(false);
        ins = this;
    }

    /// <summary>
    /// Starts tracking one step and shows its intro banner. _stepIdx indexes quest.steps, and only
    /// TalkTo steps use _stepDataIdx, to pick an entry from their datas. The branch is chosen by
    /// the step's runtime type, so a step matching none of the five types does nothing.
    /// </summary>
    public void Show_questState(Quest _quest, int _stepIdx, int _stepDataIdx, Pawn _pawn)
    {
        if (_quest != null)
        {
            quest = _quest;
        }

        var step = quest.steps[_stepIdx];

        if (step is QuestStep.MoveTo)
        {
            var step_moveTo = (QuestStep.MoveTo)step;

            QuestManager.ins.StartCheckQuestMoveTo(step_moveTo, _pawn);

            string desc = step.description.ToStr();
            // An empty step description falls back to a default line, with the English and Korean
            // texts both passed to JLang.Get.
            if (desc == string.Empty) desc = JLang.Get("Move to the objective.", "목적지까지 이동하세요.");
            // Any running dialog is stopped before the banner. The step's dials start only in the
            // callback, after the banner finishes.
            Jui.ins.Stop_dialog();
            StartCoroutine(IEnum_showStepIntro(_pawn, step.title.ToStr(), desc, () =>
            {
                StartCoroutine(Jui.ins.IEnum_showDialog(step_moveTo.dials,null,10));
            }));
        }
        else if (step is QuestStep.TalkTo)
        {
            var step_talkTo = (QuestStep.TalkTo)step;
            print(_stepDataIdx);
            var talkToData = step_talkTo.datas[_stepDataIdx];
            // TalkTo data without a stage falls back to the Stage on QuestManager's object. The
            // assignment is written into the data itself, so later calls reuse that stage.
            if (talkToData.stage == null)
                talkToData.stage = QuestManager.ins.GetComponent<Stage>();
            
            // The actor is found by matching an interactable's name against actorName. If nothing
            // matches, Find yields null and that null is passed to StartCheckQuestTalkTo.
            Interactable interactable = talkToData.stage.interactables.Find(x => x.name == talkToData.actorName);
            QuestManager.ins.StartCheckQuestTalkTo(step_talkTo, interactable , _pawn);
            // The TalkTo banner uses a fixed Korean description and no completion callback, so no
            // step dialog is started here.
            StartCoroutine(IEnum_showStepIntro(_pawn, quest.steps[_stepIdx].title.ToStr(), "~와 대화하세요.",null));
        }
        else if (step is QuestStep.Gather)
        {
            var step_gather = (QuestStep.Gather)step;
            QuestManager.ins.StartCheckQuestGather(step_gather, _pawn);

            // The gather description is fetched only after StartCheckQuestGather has been called
            // for this pawn.
            var desc = QuestManager.ins.GetGatherDescription(_pawn);
            Jui.ins.Stop_dialog();
            StartCoroutine(IEnum_showStepIntro(_pawn, quest.steps[_stepIdx].title.ToStr(), desc, () =>
            {
                StartCoroutine(Jui.ins.IEnum_showDialog(step_gather.dials, null, 10));
            }));
        }
        else if (step is QuestStep.Kill)
        {
            var step_kill= (QuestStep.Kill)step;
            QuestManager.ins.StartCheckQuestKill(step_kill, _pawn);

            var desc = QuestManager.ins.GetKillDescription(_pawn);
            // Unlike the MoveTo and Gather branches, this one does not stop a running dialog
            // before the banner.
            StartCoroutine(IEnum_showStepIntro(_pawn, quest.steps[_stepIdx].title.ToStr(), desc, () =>
            {
                StartCoroutine(Jui.ins.IEnum_showDialog(step_kill.dials, null, 10));
            }));
        }
        else if (step is QuestStep.SendTo)
        {
            var step_sendTo = (QuestStep.SendTo)step;
            // Only the first SendTo data entry is used. It gets the same stage fallback as TalkTo,
            // and its target is matched by name against datas[0].to.
            if (step_sendTo.datas[0].stage == null)
                step_sendTo.datas[0].stage = QuestManager.ins.GetComponent<Stage>();
            Interactable interactable = step_sendTo.datas[0].stage.interactables.Find(x => x.name == step_sendTo.datas[0].to);
            // Unlike the other checks, the SendTo check also receives the quest itself.
            QuestManager.ins.StartCheckQuestSendTo(quest, step_sendTo, interactable, _pawn);
            StartCoroutine(IEnum_showStepIntro(_pawn, quest.steps[_stepIdx].title.ToStr(), "에게 전달해라.", null));
        }
    }

    /// <summary>
    /// Replaces only the step description text. The title stays as the last intro set it.
    /// </summary>
    public void Update_questState(string _description)
    {
        r.txt_stepDescription.text = _description;
    }

    /// <summary>
    /// Runs for about 2.5 s in total. The info group fades in over 0.3 s and the banner holds until
    /// 1.5 s. Over the next 0.7 s it moves from (-290,75) to (-455,255), shrinks from 700x300 to
    /// 230x90 and fades its background out. After a 1 s wait the background is disabled and
    /// _actOnComplete is called.
    /// </summary>
    IEnumerator IEnum_showStepIntro(Pawn _questReciever, string _title, string _description, Action _actOnComplete = null)
    {
        var rtr = r.img_stepBg.GetComponent<RectTransform>();
        var titleTr = r.txt_stepTitle.GetComponent<RectTransform>();
        r.txt_stepTitle.text = _title;
        r.txt_stepDescription.text = _description;

        r.img_stepBg.gameObject.SetActive(true);

        // The title sits at an offset of (25,-25) from the background at the start and (3,-3) at
        // the end. Both offsets are lerped along with the background.
        Vector2 refPosStart = new Vector2(-290, 75);
        Vector2 refPosEnd = new Vector2(-455, 255);
        rtr.anchoredPosition = refPosStart;
        titleTr.anchoredPosition = refPosStart + new Vector2(25, -25);
        titleTr.sizeDelta = new Vector2(655, 50);

        rtr.sizeDelta = new Vector2(700, 300);
        r.txt_stepDescription.fontSize = 33;

        // Every intro resets the group to invisible and the background to opaque, so a repeated
        // intro starts from the same state as the first.
        r.cg_questInfo.alpha = 0;
        r.img_stepBg.canvasRenderer.SetAlpha(1);

        LeanTween.value(r.cg_questInfo.gameObject, t =>
        {
            r.cg_questInfo.alpha = t;
        }, 0, 1, 0.3f).setEase(LeanTweenType.easeOutCubic);

        // This wait begins as the fade starts, so the 0.3 s fade is counted inside the 1.5 s.
        yield return new WaitForSeconds(1.5f);


        

        LeanTween.value(r.cg_questInfo.gameObject, t =>
        {
            rtr.anchoredPosition = Vector2.Lerp(refPosStart, refPosEnd, t);
            titleTr.anchoredPosition = Vector2.Lerp(refPosStart + new Vector2(25, -25), refPosEnd + new Vector2(3, -3), t);
            rtr.sizeDelta = Vector2.Lerp(new Vector2(700, 300), new Vector2(230, 90), t);
            titleTr.sizeDelta = Vector2.Lerp(new Vector2(655, 50), new Vector2(220,23), t);

            // The font size is rounded to a whole number. For example, at t=0.5 Lerp gives 25.5,
            // which RoundToInt turns into 26.
            r.txt_stepDescription.fontSize = Mathf.RoundToInt(Mathf.Lerp(33, 18, t));

            r.img_stepBg.canvasRenderer.SetAlpha(Mathf.Lerp(1, 0, t));
        }, 0, 1, 0.7f).setEase(LeanTweenType.easeInOutSine);

        // The 1 s wait covers the 0.7 s shrink tween before the background is disabled.
        yield return new WaitForSeconds(1);
        // Only the background object is deactivated. cg_questInfo's alpha stays at 1.
        r.img_stepBg.gameObject.SetActive(false);

        if (_actOnComplete != null)
            _actOnComplete();
    }

    /// <summary>
    /// Fills and shows the popup. In Complete mode the rewards are granted as soon as the popup is
    /// shown, before any button is clicked.
    /// </summary>
    public void ShowQuestPopup(QuestPopupMode _mode, Interaction.Quest _interactionQuest, Pawn _questReceiver, Quest _quest)
    {
        this.questPopupMode = _mode;
        this.interactionQuest = _interactionQuest;
        this.questReceiver = _questReceiver;
        if (_quest != null)
        {
            this.quest = _quest;
        }
        r.rtr_questReceivePopup.gameObject.SetActive(true);

        var reward = quest.info.reward;
        // The reward section is hidden only when there is no gold, no exp and no reward things.
        if (reward.gold <= 0 && reward.exp <= 0 && reward.thingInfos.Count <= 0)
        {
            r.root_rewards.gameObject.SetActive(false);
        }
        else
        {
            r.root_rewards.gameObject.SetActive(true);

            if (reward.gold > 0)
            {
                r.iconTr_gold.gameObject.SetActive(true);
                r.iconTr_gold.Find("img_icon").GetComponent<Image>().sprite = App.ins.gold.icon;
                // For example, 150 gold is shown as "150G".
                r.iconTr_gold.Find("txt_quantity").GetComponent<Text>().text = reward.gold + "G";
            }
            else
            {
                r.iconTr_gold.gameObject.SetActive(false);
            }

            if (reward.exp > 0)
            {
                r.iconTr_exp.gameObject.SetActive(true);
                r.iconTr_exp.Find("img_icon").GetComponent<Image>().sprite = App.ins.exp.icon;
                r.iconTr_exp.Find("txt_quantity").GetComponent<Text>().text = reward.exp.ToString();
            }
            else
            {
                r.iconTr_exp.gameObject.SetActive(false);
            }

            // The number of visible reward items is capped by the length of iconTr_things, and
            // unused icons are hidden. Complete mode still grants every entry in thingInfos,
            // including ones that have no icon.
            for (int i = 0; i < r.iconTr_things.Length; i++)
            {
                if (i < reward.thingInfos.Count)
                {
                    var iconTr = r.iconTr_things[i];
                    iconTr.gameObject.SetActive(true);
                    iconTr.Find("img_icon").GetComponent<Image>().sprite = reward.thingInfos[i].thing.icon;
                    iconTr.Find("txt_lv").GetComponent<Text>().text = reward.thingInfos[i].lv.ToString();
                    iconTr.Find("txt_name").GetComponent<Text>().text = reward.thingInfos[i].thing.fullName.ToStr();
                    iconTr.Find("txt_quantity").GetComponent<Text>().text = "X" + reward.thingInfos[i].quantity;
                }
                else
                {
                    r.iconTr_things[i].gameObject.SetActive(false);
                }
            }
        }

        switch (_mode)
        {
            case QuestPopupMode.Receive:
                r.txt_questTitle.text = quest.info.title.ToStr();
                r.txt_questDescription.text = quest.info.description.ToStr();
                // A stage quest cannot be declined, so its cancel button is hidden.
                if (quest.isStageQuest)
                {
                    r.btn_questRecieveCancel.gameObject.SetActive(false);
                }
                else
                {
                    r.btn_questRecieveCancel.gameObject.SetActive(true);
                }
                break;
            case QuestPopupMode.Complete:
                r.txt_questTitle.text = quest.info.resultTitle.ToStr();
                r.txt_questDescription.text = quest.info.resultDescription.ToStr();

                r.btn_questRecieveCancel.gameObject.SetActive(false);

                // Gold is added straight to the pawn's state, while exp goes through AddExp.
                _questReceiver.s.gold += reward.gold;
                _questReceiver.AddExp(reward.exp);

                for (int i = 0; i < reward.thingInfos.Count; i++)
                {
                    // Each reward item is a Duplicate of the thing's template state, linked back
                    // through p. Its Quantity data is set to the reward quantity when present;
                    // without Quantity data, the copy is added unchanged.
                    SlotItemS s = reward.thingInfos[i].thing.s.Duplicate();
                    s.p = reward.thingInfos[i].thing;
                    if (ActorStatic.Get(s.datas, ActorData.Type.Quantity) != null)
                    {
                        ActorStatic.Get(s.datas, ActorData.Type.Quantity).val = reward.thingInfos[i].quantity;
                    }
                    _questReceiver.AddSiS(s);
                }

                // stageIdx is raised to at least the current stage plus one and is never lowered.
                // For example, stored 2 with Stage idx 4 gives 5, while stored 7 stays 7.
                _questReceiver.s.stageIdx = Mathf.Max(_questReceiver.s.stageIdx, Stage.ins.idx + 1);

                // Only quests that are not stage quests are saved and synced here.
                if (!quest.isStageQuest)
                {
                    User.ins.SaveAllAndSync();
                }
                break;
        }
    }

    /// <summary>
    /// Acts on the mode, quest, receiver and interaction stored by the last ShowQuestPopup call.
    /// </summary>
    public void OnClick_recieveQuest()
    {
        switch (questPopupMode)
        {
            case QuestPopupMode.Receive:
                // The pawn's quest list is created the first time it is needed.
                if (questReceiver.s.questSs == null)
                    questReceiver.s.questSs = new List<QuestS>();
                var q = questReceiver.s.questSs.Find(x=>x.id == quest.id);
                // A quest the pawn already holds is reset to step 0 and marked not completed, then
                // moved to the front of the list. Its cnts dictionary is kept as is, and this
                // branch neither saves nor changes the quest giver's interactions.
                if (q != null)
                {
                    print("이미 가지고 있는 퀘스트임.. 반복퀘스트인 경우");
                    q.stepIdx = 0;
                    q.stepDataIdx = 0;
                    q.isCompleted = false;
                    questReceiver.s.questSs.Remove(q);
                    questReceiver.s.questSs.Insert(0, q);
                    QuestManager.ins.questS = q;
                }
                else
                {
                    // A new record starts at step 0 with an empty counter dictionary.
                    QuestS s = new QuestS();
                    s.p = quest;
                    s.id = quest.id;
                    s.stepIdx = 0;
                    s.stepDataIdx = 0;
                    s.isCompleted = false;
                    s.cnts = new Dictionary<string, int>();
                    QuestManager.ins.questS = s;

                    // A stage quest becomes QuestManager's current questS but is not added to the
                    // pawn's list or saved.
                    if (!quest.isStageQuest)
                    {
                        questReceiver.s.questSs.Insert(0, s);

                        User.ins.SaveAllAndSync();
                    }

                    // Remove Quest Receive Interaction & Add Talk Interaction
                    if (QuestManager.ins.questCaster != null)
                    {

                        // The receive interaction is replaced by a Talk interaction that plays the
                        // quest's in-progress dials.
                        QuestManager.ins.questCaster.interactions.Remove(QuestManager.ins.questInteraction);

                        Interaction.Talk talk = new Interaction.Talk();
                        talk.dials = quest.info.dials_onIng;
                        // The same Korean title is passed for both languages.
                        talk.overridedTitle = new JLang.Data("퀘스트 진행중", "퀘스트 진행중");
                        QuestManager.ins.questCaster.interactions.Add(talk);


                        // A QuestStarted mark is created on the same mark controller, the old
                        // mark's object is destroyed, and interactionQuest is pointed at the new
                        // mark. This needs the interactionQuest stored by ShowQuestPopup.
                        var i_uiMark = UiMarkManager.ins.AddUiMark(interactionQuest.uiMark.uiMarkCtrl, UiMark.Type.QuestStarted);
                        Destroy(interactionQuest.uiMark.gameObject);
                        interactionQuest.uiMark = i_uiMark;
                    }
                }

                r.rtr_questReceivePopup.gameObject.SetActive(false);
                // The popup is hidden first. Step 0 is shown 0.3 s later through a LeanTween
                // delayed call bound to this gameObject.
                LeanTween.delayedCall(gameObject, 0.3f, () =>
                {
                    Show_questState(quest, 0, 0, questReceiver);
                });
                break;
            case QuestPopupMode.Complete:
                print("와우 퀘스트 컴프리트~~~");
                r.rtr_questReceivePopup.gameObject.SetActive(false);
                // Completing a stage quest disconnects from Photon.
                if (quest.isStageQuest)
                {
                    PhotonNetwork.Disconnect();
                }
                break;
        }
    }

    /// <summary>
    /// Cancelling only hides the popup, and the stored fields remain set.
    /// </summary>
    public void OnClick_cancleQuest()
    {
        r.rtr_questReceivePopup.gameObject.SetActive(false);
    }



    /// <summary>
    /// Adds one row under uiQuestLiRoot for each of the pawn's quest records; rows from earlier
    /// calls are left in place. A completed quest gets a localized suffix, as in "Title(Complete)".
    /// </summary>
    public void SetUiQuestLis(Pawn pawn)
    {
        for (int i = 0; i < pawn.s.questSs.Count; i++)
        {
            var questS = pawn.s.questSs[i];
            GameObject go = Instantiate(p_uiQuestLi);
            i_uiQuestLis.Add(go);
            Transform tr = go.AttachTo(uiQuestLiRoot, Vector2.zero);
            Text txt = tr.Find("txt_quest").GetComponent<Text>();
            txt.text = questS.p.info.title.ToStr();

            if (questS.isCompleted)
            {
                txt.text = txt.text + "(" + JLang.Get("Complete", "완료됨") +")";
            }

            Button btn = tr.GetComponentInChildren<Button>();
            // questS is declared inside the loop, so each button captures its own record. It reads
            // stepIdx when clicked, showing the description followed by the current step's title.
            btn.onClick.AddListener(() =>
            {
                string desc = questS.p.info.description.ToStr();
                desc += ("\n" + questS.p.steps[questS.stepIdx].title.ToStr());
                Jui.ins.Show_popupOk(desc);
            });
        }
    }

   



    /// <summary>
    /// Receive fills the popup from the quest info. Complete fills it from the result texts and
    /// grants the rewards.
    /// </summary>
    public enum QuestPopupMode
    {
        Receive,
        Complete,
    }

    /// <summary>
    /// Groups the popup, banner and reward-icon references under one serialized field.
    /// </summary>
    [Serializable]
    public class R
    {
        public RectTransform rtr_questReceivePopup;

        public Text txt_questTitle;
        public Text txt_questDescription;

        public Transform root_rewards;

        public Image img_stepBg;
        public Text txt_stepTitle;
        public Text txt_stepDescription;

        public Button btn_questRecieveCancel;

        public CanvasGroup cg_questInfo;

        public Transform iconTr_gold;
        public Transform iconTr_exp;
        public Transform[] iconTr_things;
    }
}
