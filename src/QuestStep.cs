using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class QuestS {

    /// <summary>
    /// Kept out of serialization so the saved JSON holds only the id; LinkPrefab sets it again
    /// after loading, and it stays null until then.
    /// </summary>
    [NonSerialized]
    public Quest p;              //json저장을 위해... 게임 중에만 유효
    public int id;
    public bool isCompleted;
    public int clearCnt;
    public int stepIdx;          //0 또는 > 0
    public int stepDataIdx;      //무조건 0부터

    /// <summary>
    /// Not created here: null until assigned, so check before reading or adding counts.
    /// </summary>
    public Dictionary<string, int> cnts;  //각 퀘스트 스텝에서 진행하는 진행 카운트 - e.g.) 1/10

}


/// <summary>
/// Abstract base for one progress stage; each nested subclass is one goal type and holds its own
/// list of Data targets.
/// </summary>
public abstract class QuestStep {

    //단계별 퀘스트_공통
    public JLang.Data title;

    public JLang.LongData description;

    public List<JLang.LongData> dials;  //어떤 스텝에는 2마디 이상 해야하는 스텝도 있을테니 배열로 선언


    //어떤 단계에서 몬스터를 n마리 잡아야하는 퀘스트 구현_#협동
    public class Kill : QuestStep {
        public List<Data> datas;

        public class Data {
            public Actor actor;

            public int minLv;
            public int targetCnt;

            public bool isShowMark;
        }
    }

    //어떤 단계에서 아이템을 일정 수만큼 모아야 하는 퀘스트 구현
    public class Gather : QuestStep {
        public List<Data> datas;


        public class Data {
            public Thing thing;

            public int minLv;
            public int targetCnt;
        }
    }

    //어떤 스테이지로 이주해야하는 퀘스트 구현
    public class MoveTo : QuestStep {
        public List<Data> datas;

        public class Data {
            public Stage stage;
            public Transform tr;
            public float radius;

            public bool showPosMark;
        }
    }

    //어떤 npc를 찾아가서 말을 걸어야하는 퀘스트를 구현
    public class TalkTo : QuestStep {
        public List<Data> datas;

        public class Data {
            public Stage stage;

            public string actorName;

            public List<JLang.LongData> dials;
        }
    }


    //wiz_help의 경우 누구에게 어떤 아이템을 드리고 오세요...
    public class SendTo : QuestStep {
        public List<Data> datas;

        public class Data {
            public Stage stage;

            public string to;

            public Thing thing;

            public int minLv;
            public int targetCnt;
        }
    }
}
