using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;


//퀘스트 클래스입니다. 스테이지별로 진행하는 Is Stage Quest는 퀘스트 스텝에 진행해야하는 목표를 인스펙터에서 기입하고
//트리거도 스테이지별로 스테이지 세팅 프리팹에 넣으시면 됩니다.
public class Quest : SerializedMonoBehaviour {


    /// <summary>
    /// Serializable so these fields are edited in the inspector and saved with the quest.
    /// </summary>
    [System.Serializable]
    public class Info {
        public string casterName;

        public JLang.Data title;

        public JLang.LongData description;

        public JLang.Data resultTitle;

        public JLang.LongData resultDescription;

        public List<JLang.LongData> dials;        //퀘스트 진행도에 따른 대화 스크립트

        public List<JLang.LongData> dials_onIng;  //퀘스트 진행 중 대기상태에 할말

        public Requirement condition;             //퀘스트 진행 조건
        public Reward reward;                     //퀘스트 보상
    }


    /// <summary>
    /// Matched against QuestS.id by LinkPrefab to reattach saved progress to this quest, so ids
    /// must be unique among the loaded quests.
    /// </summary>
    public int id;

    public bool isStageQuest;               //스테이지별로 진행하는 퀘스트는 이 값을 체크해주세요. 

    public Info info;

    public List<QuestStep> steps;           //퀘스트 단계 (진행도)

    public Reward GetRewardsTotal() {
        return null;
    }
}
