/*
 * Runs one match session from scene load through round reset. Start waits for the scene, swaps in
 * the stage prefab, then connects, joins or creates a Photon room. It also builds modePhotonTs,
 * the start time of each phase, from stateInfos. OnJoinedRoom spawns the scene actors and the
 * local character for the stage mode. In BattleRoyal it instead queues timed steps into
 * actsByPhotonT, which Update runs in order as the shared clock photonT passes them. The master
 * advances photonT, and other clients interpolate toward the value streamed in
 * OnPhotonSerializeView. Spawn, die and destroy callbacks keep exposedCtrls and aliveCtrls current
 * for the UI, rewards and the last-survivor shortcut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Debug = UnityEngine.Debug;
using System;
using Photon;
using PathologicalGames;
using UnityEngine.Advertisements;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Newtonsoft.Json;

public class GameManager : SerializedMonoBehaviour
{
    /// <summary>
    /// One scheduled step. Update checks only the entry at actIdx, so entries must be added in
    /// ascending t, and each act has to advance actIdx itself.
    /// </summary>
    public class ActByPhotonT
    {
        public float t;
        public System.Action act;
    }

    /// <summary>
    /// One phase of a stage mode and how long it lasts in seconds. Start turns a list of these into
    /// phase start times.
    /// </summary>
    [System.Serializable]
    public class StateInfo
    {
        public State state;
        public float duration;
    }

    /// <summary>
    /// Set in Awake, so it points at the most recently woken manager.
    /// </summary>
    public static GameManager ins;
    public enum CtrlType { humanFps, bike2D };
    public enum State { Waiting, Ready, Playing, Finish };
    /// <summary>
    /// Current phase. It is set by the scheduled acts and Rpc_startPlaying, and pushed to
    /// controllables and actors through OnGameStateChaged.
    /// </summary>
    public State state;
    /// <summary>
    /// Template actors. OnJoinedRoom replaces them with SceneBase's list when a SceneBase exists,
    /// network-instantiates copies on the master, then deactivates these templates on every client.
    /// </summary>
    [SerializeField]
    private Actor[] sceneActors;
    /// <summary>
    /// Shared match clock in seconds, -1 before a round starts. Starting at -1 means the master
    /// reaches the first act at t 0 about one second after the clock starts running.
    /// </summary>
    [HideInInspector]
    public float photonT = -1;
    /// <summary>
    /// Replaced wholesale by Rpc_syncRecord, so local edits last only until the next sync.
    /// </summary>
    [HideInInspector]
    public List<Record> records = new List<Record>();
   
    /// <summary>
    /// Assigned by SpawnLocalCtrl, and reused by the BattleRoyal Waiting step when it survives from
    /// an earlier round.
    /// </summary>
    [HideInInspector]
    public Controllable localCtrl;

    /// <summary>
    /// A per-player result, sent as JSON through Rpc_registRecord and Rpc_syncRecord.
    /// </summary>
    [System.Serializable]
    public class Record
    {
        public int ownerPId;
        public float record;
    }


    /// <summary>
    /// Dictionaries like this are serialized by the Odin SerializedMonoBehaviour base, so they can
    /// be filled in the inspector.
    /// </summary>
    public Dictionary<CtrlType,UiControl> uiCtrls;


    /// <summary>
    /// Ordered phase list per stage mode. The BattleRoyal schedule reads the Ready, Playing and
    /// Finish start times, so that mode's list needs all three. Each state may appear only once,
    /// because Dictionary.Add throws on a duplicate key.
    /// </summary>
    public Dictionary<Stage.Mode,List<StateInfo>> stateInfos;

    [HideInInspector]
    public PhotonView pView;
    /// <summary>
    /// Every controllable listed in the player list this round, alive or dead. Cleared by
    /// Rpc_resetRound.
    /// </summary>
    protected List<Controllable> exposedCtrls = new List<Controllable>();
    /// <summary>
    /// The subset of exposedCtrls still alive. Its Count drives the survivor messages, the rewards
    /// and the early finish.
    /// </summary>
    [SerializeField]
    protected List<Controllable> aliveCtrls = new List<Controllable>();
    /// <summary>
    /// Network copies of scene actors registered through OnSceneActorSpawn. They receive phase
    /// changes in small batches.
    /// </summary>
    protected List<Actor> sceneActorInss = new List<Actor>();
    /// <summary>
    /// BattleRoyal round schedule built once in OnJoinedRoom. Resetting actIdx to 0 replays it each
    /// round.
    /// </summary>
    protected List<ActByPhotonT> actsByPhotonT = new List<ActByPhotonT>();
    /// <summary>
    /// Pool of bot display names, copied into aiNames_ at the start of each round.
    /// </summary>
    protected List<string> aiNames = new List<string>()
    {
        "잠온다구",
        "Xn2834",
        "SleepyGuy",
        "DDCross",
        "HondaX",
        "EvilMind",
        "MadeInMe",
        "AI382",
        "솔져76",
        "PusanFoever",
        "강남오빠",
        "DGirl",
        "Droian",        
        "XXX",
        "deado",
        "WTF",
        "OxO",
        "China No1",
        "North wind",
        "棉花",
        "花火21",
        "토르비용",
    };
    /// <summary>
    /// Working copy of aiNames. SpawnAiCtrl removes each name it picks, so no two bots in a round
    /// share a name.
    /// </summary>
    protected List<string> aiNames_;

    /// <summary>
    /// Start time of each phase, measured on the photonT clock.
    /// </summary>
    protected Dictionary<State, float> modePhotonTs;
    /// <summary>
    /// The single per-second UI ticker. Each phase step stops the previous one before starting its
    /// own.
    /// </summary>
    protected Coroutine corUpdateAction;
    /// <summary>
    /// Index of the next act in actsByPhotonT to check.
    /// </summary>
    private int actIdx;

    /// <summary>
    /// Most recent clock value received from the stream writer.
    /// </summary>
    private float latestCorrectPhotonT;
    /// <summary>
    /// This client's clock at the moment that value arrived; it is where the interpolation starts.
    /// </summary>
    private float onUpdatePhotonT;
    /// <summary>
    /// Interpolation progress. It grows by 0.1 per frame, so the clock reaches the received value
    /// after 10 frames, and Mathf.Lerp clamps it there until the next packet.
    /// </summary>
    private float fraction;
    /// <summary>
    /// Seconds since the last schedule check. It starts at 1, so the first Update that adds any
    /// time runs a check.
    /// </summary>
    private float t = 1f;

    /// <summary>
    /// Caches the PhotonView and publishes the singleton before any Start runs.
    /// </summary>
    protected virtual void Awake()
    {       
        pView = GetComponent<PhotonView>();      
        ins = this;
    }

    protected virtual IEnumerator Start()
    {
        // Keeps Update off until OnJoinedRoom turns it back on at the end, so the clock and
        // schedule do not run before the room is set up.
        enabled = false;

        if(UiGold.ins)
        {
            UiGold.ins.UpdateUI(User.ins.csd.gold);
        }
        
        // Coming straight from the title (neither in the lobby nor offline), there is no scene
        // load to wait for. Otherwise the coroutine polls each frame until SceneControl reports
        // the load complete.
        bool isSceneLoadComplete_ = false;
        if(!PhotonNetwork.insideLobby && !PhotonNetwork.offlineMode)
        {
            isSceneLoadComplete_ = true;
        }


        while (!isSceneLoadComplete_ && !SceneControl.ins.isSceneLoadComplete)
        {
            yield return null;
        }

        // Replaces the scene's Stage with the prefab at the selected stage's Resources path. An
        // empty path keeps the Stage already in the scene.
        if (SceneControl.ins.stage != null) 
        {
            if (SceneControl.ins.stage.path != string.Empty)
            {
                if (Stage.ins)
                {
                    Destroy(Stage.ins.gameObject);
                }

                Instantiate(Resources.Load<GameObject>(SceneControl.ins.stage.path));
            }
        }

        yield return new WaitForSeconds(0.5f);

        // 로비에 들어갔을경우
        if (PhotonNetwork.insideLobby)
        {
            if (SceneControl.ins.photonRoomName == string.Empty)
            {
                SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Creating a game room", "게임룸을 생성중입니다."));
                // stage, mode (as int) and version are exposed to the lobby so IEnum_onJoinedLobby
                // can filter rooms on them.
                ExitGames.Client.Photon.Hashtable customRoomProperites = new ExitGames.Client.Photon.Hashtable() { { "stage", SceneControl.ins.stage.name }, { "mode", (int)SceneControl.ins.stage.mode }, {"version",App.ins.version } };

                RoomOptions roomOptions = new RoomOptions()
                {
                    MaxPlayers = (byte)Stage.ins.maxPlayerCnt,
                    CustomRoomProperties = customRoomProperites,
                    CustomRoomPropertiesForLobby = new string[3] { "stage", "mode", "version" },
                    IsVisible = true,
                    IsOpen = true
                };

                // The room name is a random number from 0 to 9999999 turned into a string.
                PhotonNetwork.CreateRoom(UnityEngine.Random.Range(0, 9999999f).ToString(), roomOptions, TypedLobby.Default);
            }
            else
            {
                PhotonNetwork.JoinRoom(SceneControl.ins.photonRoomName);
            }

        }           
        // 로비에 있지 않다. 메인 타이틀에서 시작한 경우다.
        else if(PhotonNetwork.offlineMode)
        {
            // off line 이다
            OnJoinedLobby();
            SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Connecting a game room (Offline mode)", "게임룸에 접속중입니다. (오프라인 모드)"));
        }
        else
        {
            // Makes the client enter the lobby after connecting, whose callback is OnJoinedLobby
            // below.
            PhotonNetwork.autoJoinLobby = true;

            // off line 이 아니다
            if(App.ins.isUsePhotonServerAsTest)
            {
                // The suffix is passed as the Photon game version, and PUN only matches players
                // with the same version, so test clients are kept apart.
                PhotonNetwork.ConnectUsingSettings(App.ins.gameName + "_test");
            }
            else
            {
                PhotonNetwork.ConnectUsingSettings(App.ins.gameName);
            }          

            SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Connecting a game room", "게임룸에 접속중입니다."));
        }

        // Source 0 plays the stage's background music, source 1 its ambient loop.
        SceneControl.ins.aSources[0].clip = Stage.ins.sound_bgm.aClip;
        SceneControl.ins.aSources[0].volume = Stage.ins.sound_bgm.vol;
        SceneControl.ins.aSources[0].Play();
        
        SceneControl.ins.aSources[1].clip = Stage.ins.sound_ambient.aClip;
        SceneControl.ins.aSources[1].volume = Stage.ins.sound_ambient.vol;
        SceneControl.ins.aSources[1].Play();

        // Start times are running sums of the earlier durations. For example, Waiting 30, Ready
        // 20, Playing 200, Finish 10 gives Waiting 0, Ready 30, Playing 50, Finish 250, and the
        // last duration is never used. Modes without an entry leave modePhotonTs null.
        if(stateInfos.ContainsKey(Stage.ins.mode))
        {
            List<StateInfo> infos = stateInfos[Stage.ins.mode];
            modePhotonTs = new Dictionary<State, float>();

            float progress = 0.0f;            
            
            for (int i = 0; i < infos.Count; i++)
            {
                // 첫번째 스테이트는 발타임 00으로 기록한다. 2번째 스테이트는 첫번째 스테이트의 듀레이션을 더한 값을 기록하여 저장한다.
                // 그 뒤 스테이트도 전 스테이트의 듀레이션을 더한값으로 저장한다.
                if(i == 0)
                {
                    modePhotonTs.Add(infos[i].state, 0);
                }
                else
                {
                    progress += infos[i - 1].duration;
                    modePhotonTs.Add(infos[i].state, progress);
                }                                
            }
        }        
    }

    protected virtual void Update()
    {
        // Online and not yet in a room there is nothing to run.
        if(!PhotonNetwork.offlineMode)
        {
            if(!PhotonNetwork.inRoom)
            {
                return;
            }
        }     

        #region ESC
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            UiPlayerList.ins.Toggle();
        }
        #endregion

        if(PhotonNetwork.isMasterClient)
        {
            if (!(UiWaiting.ins && UiWaiting.ins.enabled)) photonT += Time.deltaTime;   // 대기실에서는 UiWaiting이 초 단위로 센다
        }
        else
        {
            // Non-masters slide from the clock at the last packet toward the received value. For
            // example, from 10 toward 10.5, after 3 frames fraction is 0.3 and photonT is 10.15.
            // Once fraction reaches 1, the clock holds until the next packet.
            fraction += 0.1f;
            photonT = Mathf.Lerp(onUpdatePhotonT, latestCorrectPhotonT, fraction);
        }

        // The schedule is checked about once per second and only at actIdx. At most one act runs
        // per check, so several overdue acts run one per second in order.
        t += Time.deltaTime;

        if(t > 1.0f)
        {
            t = 0f;

            if (actsByPhotonT.Count > 0)
            {
                // The act advances actIdx itself. The reset act does not, and the index returns to
                // 0 only in Rpc_resetRound.
                if (photonT >= actsByPhotonT[actIdx].t)
                {
                    actsByPhotonT[actIdx].act();
                }
            }
        }        
    }

    /// <summary>
    /// 플레이어나 AI 등이 생성됐을때 플레이어 리스트에 표시되는 모든 객체는 여기를 타게된다.
    /// </summary>
    public virtual void OnExposedCtrlSpawn(Controllable _ctrl)
    {
        // The Contains checks make repeat calls harmless. Rpc_startPlaying calls this for every
        // listed controllable, including ones already registered.
        if (!aliveCtrls.Contains(_ctrl))
        {
            aliveCtrls.Add(_ctrl);
        }

        if (!exposedCtrls.Contains(_ctrl))
        {
            exposedCtrls.Add(_ctrl);
        }

        if (UiPlayerList.ins.enabled)
        {
            UiPlayerList.ins.Update_();
        }

        // Quests are rechecked only when the local player's character appears.
        if (_ctrl.isLocal)
        {
            FindObjectOfType<QuestManager>().CheckQuest();
        }

        // Brings a controllable that spawns mid-round into the current phase.
        _ctrl.OnGameStateChaged(state);

        OnCtrlsChanged(_ctrl);
    }

    public virtual void OnExposedCtrlDie(Controllable _ctrl)
    {
        // Only the local player's compass and alarm are hidden on death.
        if (_ctrl.isLocal)
        {
            if (UiCompass.ins)
            {
                UiCompass.ins.Toggle(false);
            }

            if (UiAlarm.ins)
            {
                UiAlarm.ins.Toggle(false);
            }
        }

        // A dead controllable stays in exposedCtrls, where SendRewardTo counts it as a casualty.
        aliveCtrls.Remove(_ctrl);
        OnCtrlsChanged(_ctrl);
        UiPlayerList.ins.Update_();
    }

    // 탈출하는 경우, AI는 마스터에서 호출하고, 플레이어는 로컬에서 호출함
    public virtual void OnExposedCtrlDestroyed(Controllable _ctrl)
    {
        // Leaving removes the controllable from both lists, unlike death, which keeps it listed.
        aliveCtrls.Remove(_ctrl);
        exposedCtrls.Remove(_ctrl);
        if (UiPlayerList.ins != null && UiPlayerList.ins.enabled)
        {
            UiPlayerList.ins.Update_();
        }
        OnCtrlsChanged(_ctrl);
    }

    protected virtual void OnCtrlsChanged(Controllable _ctrl)
    {
        // Only BattleRoyal during Playing reacts to roster changes.
        switch (Stage.ins.mode)
        {
            case Stage.Mode.BattleRoyal:
                switch (state)
                {
                    case State.Playing:                        
                        Jui.ins.UpdateMainMsg(JLang.Get("Survivor : " + aliveCtrls.Count, "생존자 : " + aliveCtrls.Count + "명"));
                        // Only the master moves the clock. Other clients follow through the
                        // streamed value.
                        if(PhotonNetwork.isMasterClient)
                        {
                            // 1명남으면 시간을 6초 남겨준다.
                            if(aliveCtrls.Count <= 1)
                            {
                                // With Finish at 250, the clock jumps to 244, the start time of
                                // the final countdown act. Any acts still pending before it then
                                // run one per second.
                                photonT = modePhotonTs[State.Finish] - 6;
                            }
                        }
                        
                        break;
                }
                break;
            case Stage.Mode.Tutorial:
                break;
        }
    }

    public virtual void OnSceneActorSpawn(Actor _actor)
    {        
        // There is no duplicate check, so each actor must register only once per instantiation.
        sceneActorInss.Add(_actor);
    }

    public virtual void OnSceneActorDestoryed(Actor _actor)
    {        
        sceneActorInss.Remove(_actor);
    }

    public virtual Reward SendRewardTo(Controllable _ctrl)
    {
        Reward reward = new Reward();

        // Survivors split 80 by the number alive, and the dead split 20 by the number dead. For
        // example, with 10 listed and 4 alive, a survivor gets 80 / 4 = 20 and a casualty gets 20
        // / 6 ≈ 3.33. The equation strings show this split in the UI.
        if (_ctrl.hp.c > 0)
        {
            // 살아있다면 생존수에 따라서 분배한다.
            float cnt = aliveCtrls.Count;
            reward.gold = (80.0f / cnt);
            reward.exp = (80.0f / cnt);
            reward.equation_gold = "80 / " + cnt + "(생존자수) = " + reward.gold + "G";
            reward.equation_exp= "80 / " + cnt + "(생존자수) = " + reward.exp + "Exp";
        }
        else
        {
            // 죽었다면 죽은자 수에 따라서 분배한다.
            float cnt = exposedCtrls.Count - aliveCtrls.Count;
            reward.gold = (20.0f / cnt);
            reward.exp = (20.0f / cnt);
            reward.equation_gold = "20 / " + cnt + "(사망자수) = " + reward.gold + "G";
            reward.equation_exp = "20 / " + cnt + "(사망자수) = " + reward.exp + "Exp";
        }

        // Gold and experience are credited and saved only for the local player's own character.
        // For others the reward is only computed.
        if(_ctrl.isLocal)
        {
            User.ins.csd.gold += reward.gold;
            User.ins.csd.exp += reward.exp;
            User.ins.SaveCsd();
        }

        return reward;
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers that modify it change the manager's roster.
    /// </summary>
    public virtual List<Controllable> GetExposedCtrls()
    {
        return exposedCtrls;
    }

    public virtual List<Controllable> GetAliveCtrls()
	{
		return aliveCtrls;
	}

    public virtual void TrySpawnLocalCtrl()
    {
        // Modes not listed here, and FlightTest, spawn nothing at this point.
        switch (Stage.ins.mode)
        {
            case Stage.Mode.Single:
            case Stage.Mode.Lobby:
                {
                    SpawnLocalCtrl(Faction.A);
                }
                break;
            case Stage.Mode.FlightTest:
                break;
            case Stage.Mode.DeathMatch:
                {
                    SpawnLocalCtrl(Faction.H);
                }
                break;

            case Stage.Mode.TeamDeathMatch:
                // Team deathmatch resets this player's kill and death properties, then opens the
                // player list on a faction to join instead of spawning directly.
                PhotonPlayer pPlayer = PhotonNetwork.player;

                ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable()
                {
                    {"kills",0 },
                    {"deaths",0 }
                };

                pPlayer.SetCustomProperties(properties, null, false);

                LeanTween.delayedCall(0.1f, () =>
                    {
                        // Offers the smaller team. More A than R offers R, fewer offers A, and a
                        // tie picks one at random, since Random.Range with ints excludes the upper
                        // bound and gives 0 or 1.
                        int allyCnt = exposedCtrls.Count(x => x.faction == Faction.A);
                        int redCnt = exposedCtrls.Count(x => x.faction == Faction.R);

                        if (allyCnt > redCnt)
                        {
                            UiPlayerList.ins.ToggleOn(Faction.R, 5);
                        }
                        else if (allyCnt < redCnt)
                        {
                            UiPlayerList.ins.ToggleOn(Faction.A, 5);
                        }
                        else
                        {
                            Faction[] faction = new Faction[2] { Faction.A, Faction.R };
                            UiPlayerList.ins.ToggleOn(faction[UnityEngine.Random.Range(0, 2)], 5);
                        }
                });

                break;
        }
    }
    
    IEnumerator IEnum_spawnLocalControlAfterSceneBaseSynced(Faction _faction, Action _actOnComplete)
    {

        // Non-masters clear the sync flag and ask the master for the spawn position data. The
        // master skips the request and only waits for isSynced to be true.
        if (!PhotonNetwork.isMasterClient)
        {
            SceneBase.ins.isSynced = false;
            SceneBase.ins.pView.RPC("Rpc_RequestSyncSpawnCenterPos", PhotonTargets.MasterClient);
            Debug.Log("여기서 이 클라이언트에게 싱크해달라고 요청해야 되는데 전부에게 하고 있다. 마켓에 올라간 예전버전들 때문에 어쩔수없음");
        }

        while (!SceneBase.ins.isSynced)
        {
            // 마스터에게 마지막에 있던 좌표를 요청하여 동기화 합니다.
            yield return null;
        }

        // Spawning waits a further half second after the sync before the callback runs on the new
        // localCtrl.
        yield return new WaitForSeconds(0.5f);

        SpawnLocalCtrl(_faction);
        _actOnComplete?.Invoke();
    }

    public virtual Controllable SpawnLocalCtrl(Faction _faction)
    {        
        GameObject ctrlObj = null;

        // Race registers the first ride in the waiting list without a network instantiate.
        // BattleRoyal uses a random spawn point and yaw. Every other mode spawns at the faction's
        // spawn root.
        switch (Stage.ins.mode)
        {
            case Stage.Mode.Race:
                {                  
                    RideS rideS = User.ins.s.pawnSs[0].rideSs[0];
                    rideS.faction = _faction;
                    ctrlObj = UiWaiting.ins.AddToWaitingList(rideS).gameObject;
                }
                break;
            case Stage.Mode.BattleRoyal:                
                PawnS pawnS = User.ins.s.pawnSs[0];
                pawnS.name = User.ins.csd.nick;
                pawnS.lv = User.ins.csd.lv;
                pawnS.exp = User.ins.csd.exp;
                pawnS.faction = _faction;
                // The pawn settings go to every client as JSON in the instantiation data.
                string pawnSerialized = JsonConvert.SerializeObject(pawnS);
                Vector3 myPos = SceneBase.ins.GetSpawnRandomPos();
                ctrlObj = PhotonNetwork.Instantiate(pawnS.path, myPos, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0), 0, new object[1] { pawnSerialized });
                break;

            default:
                Transform root = Stage.ins.GetSpawnRoot(_faction);
                PawnS pawnS_ = User.ins.s.pawnSs[0];
                pawnS_.faction = _faction;
                string pawnSerialized_ = JsonConvert.SerializeObject(pawnS_);
                ctrlObj = PhotonNetwork.Instantiate(pawnS_.path, root.position, root.rotation, 0, new object[1] { pawnSerialized_ });
                break;
        }

        localCtrl = ctrlObj.GetComponent<Controllable>();
        localCtrl.faction = _faction;
        // The as cast leaves User.ins.pawn null when the controllable is not a Pawn.
        User.ins.pawn = localCtrl as Pawn;
        if(Stage.ins.bgCam)
        {
            Stage.ins.bgCam.gameObject.SetActive(false);
        }
        
        return localCtrl;
    }

    protected virtual Controllable SpawnAiCtrl(string _path, Faction _faction)
    {        
        // Loads the prefab only to read its settings, taken through Duplicate, and then renames
        // and re-factions them.
        Controllable ctrl = Resources.Load<Controllable>(_path);
        PawnS pawnS = ((Pawn)ctrl).s.Duplicate();
        // Picks a random unused name and removes it from the pool.
        int randomIdx = UnityEngine.Random.Range(0, aiNames_.Count);
        pawnS.name = aiNames_[randomIdx];
        aiNames_.RemoveAt(randomIdx);
        pawnS.faction = _faction;
        string serialized = JsonConvert.SerializeObject(pawnS);

        // InstantiateSceneObject makes the bot a room-owned object, unlike players' characters. It
        // is placed at a random spawn point with a random yaw.
        GameObject ctrlObj = PhotonNetwork.InstantiateSceneObject(pawnS.path, SceneBase.ins.GetSpawnRandomPos(), Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0), 0, new object[1] { serialized });
        // Announces the bot in chat the same way a joining player is announced.
        ChatManager.ins.AddNetMsg("system : " , JLang.Get(pawnS.name + " connected.", pawnS.name + " 접속됨"), ChatType.System);
        return ctrlObj.GetComponent<Controllable>();
        
    }

    public virtual Faction GetTeamFactionToSpawn()
    {
        // Same team balance as TrySpawnLocalCtrl, but it counts every Controllable in the scene
        // whose isExposeInPlayerList is set, rather than exposedCtrls.
        List<Controllable> ctrls = FindObjectsOfType<Controllable>().ToList();
        ctrls = ctrls.FindAll(x => x.isExposeInPlayerList).ToList();

        int allyCnt = ctrls.Count(x => x.faction == Faction.A);
        int redCnt = ctrls.Count(x => x.faction == Faction.R);

        if (allyCnt > redCnt)
        {
            return Faction.R;
        }
        else if(allyCnt < redCnt)
        {
            return Faction.A;
        }
        else
        {
            Faction[] faction = new Faction[2] { Faction.A, Faction.R };
            return faction[UnityEngine.Random.Range(0,2)];
        }
    }

    protected virtual IEnumerator IEnum_spawnBattleRoyalAi()
    {
        // 모든 클라이언트가 같은 주기로 편성하도록 하기 위하여 photonT와 편성주기로 판단토록 한다.
        float endTime = modePhotonTs[State.Ready];

        while (state == State.Waiting)
        {            
            if (PhotonNetwork.isMasterClient)
            {
                // This local t hides the field of the same name.
                float t = endTime - photonT;
                int cnt = Stage.ins.maxPlayerCnt - exposedCtrls.Count;

                if (t < cnt)
                {
                    Controllable ai = SpawnAiCtrl("survivor", Faction.A);
                    ai.pView.RPC("Rpc_syncKillDeathRecord1", PhotonTargets.All, 0, 0, 9999999f);
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }
    
    protected virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The stream writer sends its clock. Readers store the value as the target and restart
        // interpolation from their current clock.
        if (stream.isWriting)
        {
            stream.Serialize(ref photonT);
        }
        else
        {
            stream.Serialize(ref latestCorrectPhotonT);
            onUpdatePhotonT = photonT;
            fraction = 0.0f;
        }
    }

    protected virtual void OnJoinedLobby()
    {
        // Started by name, so it can also be stopped by name.
        StartCoroutine("IEnum_onJoinedLobby");
    }

    protected virtual IEnumerator IEnum_onJoinedLobby()
    {        
        // Sets the Photon nickname before any room is joined or created, so other players see it.
        PhotonNetwork.player.NickName = User.ins.csd.nick;

        if(UiWaiting.ins)
        {
            UiWaiting.ins.ToggleOn(Stage.ins);
        }

        float t = 0f;
        List<RoomInfo> rooms = null;
        RoomInfo room = null;

        // 방찾을동안 기다리는 시간.        

        while (t < 2f)
        {
            t += 0.3f;
            rooms = PhotonNetwork.GetRoomList().ToList();
            
            if(SceneControl.ins.stage == null)
            {
                // A room matches when it is not full, is open, and has the same stage name, mode
                // and version. The stage name comes from Stage.ins when SceneControl has no
                // selected stage.
                room = rooms.Find(x => x.PlayerCount < x.MaxPlayers && x.IsOpen && (string)x.CustomProperties["stage"] == Stage.ins.name && (Stage.Mode)x.CustomProperties["mode"] == Stage.ins.mode && (float)x.CustomProperties["version"] == App.ins.version);
            }
            else
            {
                room = rooms.Find(x => x.PlayerCount < x.MaxPlayers && x.IsOpen && (string)x.CustomProperties["stage"] == SceneControl.ins.stage.name && (Stage.Mode)x.CustomProperties["mode"] == Stage.ins.mode && (float)x.CustomProperties["version"] == App.ins.version);
            }

            if(room != null)
            {
                break;
            }
                       
            yield return new WaitForSeconds(0.3f);
        }

        // 기다린것에도 불구하고 만족할만한 방을 발견하지 못했다.
        if (room == null)
        {
            // No match, so a room is created with the same three lobby-visible properties that the
            // search filters on.
            if(SceneControl.ins.stage == null)
            {
                ExitGames.Client.Photon.Hashtable customRoomProperites = new ExitGames.Client.Photon.Hashtable() { { "stage", Stage.ins.name }, { "mode", (int)Stage.ins.mode }, { "version", App.ins.version } };

                RoomOptions roomOptions = new RoomOptions()
                {
                    MaxPlayers = (byte)Stage.ins.maxPlayerCnt,
                    CustomRoomProperties = customRoomProperites,
                    CustomRoomPropertiesForLobby = new string[3] { "stage", "mode", "version" },
                    IsVisible = true,
                    IsOpen = true
                };

                PhotonNetwork.CreateRoom(UnityEngine.Random.Range(0, 9999999f).ToString(), roomOptions, TypedLobby.Default);
            }
            else
            {
                ExitGames.Client.Photon.Hashtable customRoomProperites = new ExitGames.Client.Photon.Hashtable() { { "stage", SceneControl.ins.stage.name }, { "mode", (int)Stage.ins.mode }, { "version", App.ins.version } };

                RoomOptions roomOptions = new RoomOptions()
                {
                    MaxPlayers = (byte)Stage.ins.maxPlayerCnt,
                    CustomRoomProperties = customRoomProperites,
                    CustomRoomPropertiesForLobby = new string[3] { "stage", "mode", "version" },
                    IsVisible = true,
                    IsOpen = true
                };

                PhotonNetwork.CreateRoom(UnityEngine.Random.Range(0, 9999999f).ToString(), roomOptions, TypedLobby.Default);
            }           
        }
        // 방을찾음
        else
        {
            PhotonNetwork.JoinRoom(room.Name);
        }
    }

    protected virtual void OnJoinedRoom()
    {
        #region  일반사항     
        // The steps before the switch run for every mode.
        SceneControl.ins.ToggleFadeScreen(false);
        SceneControl.ins.ToggleLodingUiMini(false, string.Empty);
        if (SceneBase.ins)
        {
            // SceneBase's actor list, when present, becomes the templates.
            sceneActors = SceneBase.ins.sceneActors.ToArray();
        }

        // Only the master creates the networked copies, as room-owned objects. Every client then
        // hides the templates so only those copies stay active.
        if(PhotonNetwork.isMasterClient)
        {
            for (int i = 0; i < sceneActors.Length; i++)
            {
                Actor actor = sceneActors[i];
                Actor actorIns = PhotonNetwork.InstantiateSceneObject(actor.path, actor.transform.position, actor.transform.rotation, 0, null).GetComponent<Actor>();
                OnSceneActorSpawn(actorIns);
            }
        }
                
        for (int i = 0; i < sceneActors.Length; i++)
        {
            sceneActors[i].gameObject.SetActive(false);
        }

        #endregion

        switch (Stage.ins.mode)
        {           
            case Stage.Mode.Tutorial:
                #region 튜토리얼

                // Tutorial starts in Playing at once and skips the timed schedule.
                state = State.Playing;
                SceneBase.ins.isSynced = false;
                if (PhotonNetwork.isMasterClient)
                {
                    SceneBase.ins.Init();
                }

                for (int k = 0; k < sceneActorInss.Count; k++)
                {
                    sceneActorInss[k].OnGameStateChaged(state);
                }

                for (int k = 0; k < exposedCtrls.Count; k++)
                {
                    exposedCtrls[k].OnGameStateChaged(state);
                }

                PhotonPlayer pPlayer = PhotonNetwork.player;

                ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable()
                {
                    {"kills",0 },
                    {"deaths",0 },
                    {"record",9999999f }
                };

                // Resets this player's properties, with 9999999 as the starting record.
                pPlayer.SetCustomProperties(properties, null, false);

                StartCoroutine(IEnum_spawnLocalControlAfterSceneBaseSynced(Faction.A, () =>
                {
                    SlotItemReseter.ins.ResetSlotItemsByGM(localCtrl);
                    SceneBase.ins.sceneCam.gameObject.SetActive(false);
                }));
                #endregion
                break;
            case Stage.Mode.BattleRoyal:
                #region 배틀 로얄
                // 첫번째 모임, 대부분의 코드는 마스터에 의해 실행되고 클라는 구조물을 생성해주는 식의 방식임.
                // 단, 클라가 살아있는 적을 판별해서 자신의 처리를 하거나 살아있는 적에대한 데이터를 초기화 하는 것에는 이점 인지해야됨
                actsByPhotonT.Add(new ActByPhotonT { t = 0, act = () =>
                {                  
                    state = State.Waiting;

                    // The name pool is refilled at each round start.
                    aiNames_ = new List<string>(aiNames); // 쓰고난 이름들을 다시 카피하여 초기화한다.
                    
                    SceneBase.ins.isSynced = false;
                    if (PhotonNetwork.isMasterClient)
                    {    
                        // The master reopens the room so players can join during Waiting.
                        PhotonNetwork.room.IsOpen = true;                        
                        SceneBase.ins.Init();
                    }

                    #region 내 캐릭터 세팅
                    if (localCtrl)
                    {
                        // 로컬 컨트롤러가 있다는 것은 씬에 정박된 것, 동기화에 대한 이슈도 없다. 
                        localCtrl.tr.position = SceneBase.ins.GetSpawnRandomPos();
                        localCtrl.tr.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 360f), 0);
                        
                        // The faction and kill/death/record state is re-sent to everyone at each
                        // round start.
                        localCtrl.pView.RPC("Rpc_syncFaction", PhotonTargets.All, 0);
                        localCtrl.pView.RPC("Rpc_syncKillDeathRecord1", PhotonTargets.All, 0, 0, 9999999f);
                        localCtrl.Respawn();                        
                        UiCompass.ins.Init(localCtrl);

                        UiPlayer.ins.ToggleOpenBtn(true);
                        SlotItemReseter.ins.ResetSlotItemsByGM(localCtrl);
                        SceneBase.ins.sceneCam.gameObject.SetActive(false);
                        // A character kept from the previous round is only repositioned and
                        // respawned, so it can go straight to updating scene actors.
                        StartCoroutine(IEnum_updateSceneActors());
                    }
                    //  로컬 컨트롤러가 없는 경우, 동기화 후 생성
                    else
                    {                        
                        StartCoroutine(IEnum_spawnLocalControlAfterSceneBaseSynced(Faction.A, () =>
                        {
                            localCtrl.pView.RPC("Rpc_syncFaction", PhotonTargets.All, 0);
                            localCtrl.pView.RPC("Rpc_syncKillDeathRecord1", PhotonTargets.All, 0, 0, 9999999f);
                            UiCompass.ins.Init(localCtrl);                            
                            SlotItemReseter.ins.ResetSlotItemsByGM(localCtrl);
                            SceneBase.ins.sceneCam.gameObject.SetActive(false);

                            LeanTween.delayedCall(1f, () => {
                                StartCoroutine(IEnum_updateSceneActors());
                            });
                        }));                                               
                    }
                    #endregion

                    Jui.ins.HideSelectPopup();
                    Jui.ins.ShowMainMsg(JLang.Get("Waiting other players", "다른 플레이어 기다리는 중"));
                    Jui.ins.ShowSubMsg(string.Empty);

                    if (corUpdateAction != null)
                    {
                        StopCoroutine(corUpdateAction);
                    }

                    corUpdateAction = StartCoroutine(IEnum_updateAction(1.0f, () =>
                    {
                        // Counts down to Ready. For example, with Ready at 30 and photonT at 12.4,
                        // (int)(31 - 12.4) = 18.
                        float t = (int) (modePhotonTs[State.Ready] + 1f - photonT);
                        Jui.ins.UpdateSubMsg(JLang.Get(t + " second left.", t + "초 후 게임이 시작됩니다."));
                    }));

                    // Bots fill empty slots only on stages that allow them.
                    if(Stage.ins.isSpawnBots)
                    {
                        StartCoroutine("IEnum_spawnBattleRoyalAi");
                    }
                    
                    // Advances the schedule. Every act except the reset does this.
                    actIdx++;
                }});

                // 대기 실행
                actsByPhotonT.Add(new ActByPhotonT { t = modePhotonTs[State.Ready] , act = () => {

                    state = State.Ready;
                    // Closes the room so no one joins once Ready begins.
                    PhotonNetwork.room.IsOpen = false;
                    SceneBase.ins.ToggleScreen(false);
                    StartCoroutine(IEnum_updateSceneActors());
                    for (int k = 0; k < exposedCtrls.Count; k++)
                    {
                        exposedCtrls[k].OnGameStateChaged(state);
                    }
                    Jui.ins.ShowMainMsg(JLang.Get("Ready for fight","준비단계"));
                    Jui.ins.ShowSubMsg(string.Empty);
                    Jui.ins.ShowToast(Jui.Type.Notice, JLang.Get("Spread and find some weapons", "흩어져서 좋은 장비와 위치를 선점하세요."), 5f, false, true);

                    // Assumes the Waiting act already started a ticker.
                    StopCoroutine(corUpdateAction);
                    corUpdateAction = StartCoroutine(IEnum_updateAction(1.0f, () =>
                    {
                        float t = (int)( modePhotonTs[State.Playing] + 1f - photonT);
                        Jui.ins.UpdateSubMsg(JLang.Get("Spread and find some weapons. (left time : " + t + "sec", "흩어져서 좋은 장비와 위치를 선점하세요. (남은 시간 : " + t +"초)"));

                        // Keeps the room closed on every tick of this phase.
                        PhotonNetwork.room.IsOpen = false;
                    }));

                    actIdx++;
                }});

                // 총기 있는 곳 알려줌
                actsByPhotonT.Add(new ActByPhotonT { t = modePhotonTs[State.Ready] + 5f, act = () => {

                    SceneBase.ins.ToggleScreen(false);
                    Jui.ins.ShowToast(Jui.Type.Notice, JLang.Get("Weapon and ammos are in wood boxes of the field.", "장비는 맵의 여러 장소에 있는 박스에 들어있습니다."), 5f, false, true);
                    actIdx++;
                }});

                // 싸우는 단계
                actsByPhotonT.Add(new ActByPhotonT { t = modePhotonTs[State.Playing], act = () => {
                                      
                    state = State.Playing;

                    for (int i = 0; i < exposedCtrls.Count; i++)
                    {
                        // Every listed controllable, bots included, switches to faction H and
                        // enters Playing.
                        exposedCtrls[i].SetFaction(Faction.H); // 자기 자신이 아닌 객체들을 진짜 대적으로 간주하기 위해서 바꾸는 작업.
                        exposedCtrls[i].OnGameStateChaged(state);
                    }

                    Jui.ins.ShowMainMsg(JLang.Get("Survivor : " + aliveCtrls.Count, "생존자 : " + aliveCtrls.Count + "명"));
                    Jui.ins.ShowToast(Jui.Type.Notice, JLang.Get("Now Battle stated. you can attack others", "전투가 시작되었습니다. 이제 상대방을 공격할 수 있습니다."), 5f, false, true);

                    StopCoroutine(corUpdateAction);
                    corUpdateAction = StartCoroutine(IEnum_updateAction(1.0f, () =>
                    {
                        float t = (int)( modePhotonTs[State.Finish] + 1f - photonT);
                        Jui.ins.UpdateSubMsg(JLang.Get("left time : " + t + "sec", "남은 시간 : " + t + "초"));
                    }));

                    actIdx++;
                }});

                // 안전지대 설정
                actsByPhotonT.Add(new ActByPhotonT { t = modePhotonTs[State.Playing] + 10f, act = () => {

                    // The safe zone runs from ten seconds into Playing until ten seconds before
                    // Finish.
                    SaftyZone.ins.ToggleOn(modePhotonTs[State.Playing] + 10f, modePhotonTs[State.Finish] - 10f);

                    Jui.ins.ShowToast(Jui.Type.Notice, JLang.Get("Safty zone setted.", "안전지대가 설정되었습니다."), 5f, false, true);
                    actIdx++;
                }});

                // 시간이 지날수록 장막이 작아진다.
                actsByPhotonT.Add(new ActByPhotonT { t = modePhotonTs[State.Playing] + 15f, act = () => {
                    
                    Jui.ins.ShowToast(Jui.Type.Notice, JLang.Get("Safty zone will shrink over time.","시간이 지날 수록 안전지대의 크기가 줄어듭니다."), 5f, false, true);
                    actIdx++;
                }});

                // 나침반 그리고 안전지대 이야기를 해준다.
                actsByPhotonT.Add(new ActByPhotonT { t = modePhotonTs[State.Playing] + 20f, act = () => {

                    Jui.ins.ShowToast(Jui.Type.Notice, JLang.Get("Check the compass left upper screen and stay in safty zone.", "좌측 상단의 나침반을 참고하여 안전지대 안에 머무르세요."), 5f, false, true);

                    actIdx++;
                } });

                // 시간 초과임
                actsByPhotonT.Add(new ActByPhotonT { t = modePhotonTs[State.Playing] + 100f, act = () => {

                    // At 100 s into Playing the round is cut short only when at most one survivor
                    // is left. Otherwise it runs on to Finish.
                    if (aliveCtrls.Count <= 1)
                    {

                        Jui.ins.UpdateSubMsg(string.Empty);
                        StopCoroutine(corUpdateAction);

                        photonT = modePhotonTs[State.Finish] - 6f;
                    }

                    actIdx++;
                }});

                // 종료까지 카운트 다운
                actsByPhotonT.Add(new ActByPhotonT { t = modePhotonTs[State.Finish] - 6f, act = () => {

                    // The countdown replaces the main message only when at most one survivor
                    // remains.
                    if(aliveCtrls.Count <= 1)
                    {
                        StopCoroutine(corUpdateAction);
                        corUpdateAction = StartCoroutine(IEnum_updateAction(1.0f, () =>
                        {
                            float t = (int)(modePhotonTs[State.Finish] + 1f - photonT);
                            Jui.ins.ShowMainMsg(JLang.Get("left time : " + t + "sec", "남은 시간 : " + t + "초"));
                            Jui.ins.UpdateSubMsg(JLang.Get("Survivor : " + aliveCtrls.Count, "생존자 : " + aliveCtrls.Count + "명"));
                        }));
                    }
                          
                    actIdx++;
                }});

                // 종료
                actsByPhotonT.Add(new ActByPhotonT { t = modePhotonTs[State.Finish], act = () => {

                    state = State.Finish;                   
                    // At Finish the local character and free camera are turned off, and the scene
                    // camera shows the map.
                    localCtrl.Toggle(false);
                    FreeCam.ins.ToggleOff();
                    SaftyZone.ins.ToggleOff();

                    // 뷰어 카메라 온
                    SceneBase.ins.sceneCam.gameObject.SetActive(true);
                    

                    Jui.ins.ShowMainMsg(JLang.Get("Round over","라운드 종료"));
                    Jui.ins.ShowSubMsg(string.Empty);

                    // 플레이어리스트를 수동 토글식으로 바꾸고 온시켜 놓는다.
                    UiPlayer.ins.ToggleOff(true);
                    UiPlayer.ins.ToggleOpenBtn(false);
                    // The player list stays open until the reset hides it.
                    UiPlayerList.ins.ToggleOn(Faction.A, -1);

                    StopCoroutine(corUpdateAction);
                    corUpdateAction = StartCoroutine(IEnum_updateAction(1.0f, () =>
                    {
                        // Counts down to Finish+11, so the shown seconds reach 1 near the reset at
                        // Finish+10.
                        float t= ( int) ( modePhotonTs[State.Finish] + 11f - photonT);
                        Jui.ins.UpdateSubMsg(JLang.Get("left time to next round : " + t + "sec", "다음 라운드까지 남은시간 : " + t+ "초)"));
                    }));

                    actIdx++;
                }});

                // 리셋
                actsByPhotonT.Add(new ActByPhotonT { t = modePhotonTs[State.Finish] + 10f, act = () => {

                    // Only the master sends the reset. Other clients stay on this index until the
                    // RPC sets actIdx back to 0.
                    if (PhotonNetwork.isMasterClient)
                    {
                        pView.RPC("Rpc_resetRound", PhotonTargets.All);
                    }
                }});
                #endregion
                break;
            default:
                // Every other mode spawns its local character right away.
                TrySpawnLocalCtrl();
                break;
        }

        // Spawners are initialised on every client before the clock and schedule are switched on.
        foreach (Spawner spawner in FindObjectsOfType<Spawner>()) spawner.Init(spawner.s);
        enabled = true;
    }

    IEnumerator IEnum_updateAction(float _delT, Action _actOnUpdate)
    {
        // Runs the action immediately, then every _delT seconds, reusing one WaitForSeconds. It
        // never ends on its own, so only StopCoroutine halts it.
        WaitForSeconds wait = new WaitForSeconds(_delT);

        while (true)
        {
            // _delT 초마다 호출함
            _actOnUpdate();
            yield return wait;
        }
    }
       

    IEnumerator IEnum_updateSceneActors()
    {
        int iterate = 0;

        // Notifies four actors per frame, since iterate yields after reaching 4. This spreads the
        // cost over frames.
        for (int i = 0; i < sceneActorInss.Count; i++)
            {
                sceneActorInss[i].OnGameStateChaged(state);

                iterate++;
                if (iterate > 3)
                {
                    iterate = 0;
                    yield return null;
                }
            }     
    }

    // 포톤이 꺼지면 로컬캐릭터를 삭제함
    public virtual void OnDisconnectedFromPhoton()
    {
        // Restores the scene camera and saves progress before leaving for the title scene.
        SceneBase.ins.sceneCam.gameObject.SetActive(true);
        User.ins.SaveAllAndSync();

        UiControl.ins.enabled = false;
        UiControl.ins.StopAllCoroutines();
        QuestManager.ins.StopAllCoroutines();

        if(UiCompass.ins)
        {
            UiCompass.ins.Toggle(false);
        }
      
        UiMark[] uiMarks = FindObjectsOfType<UiMark>();
        for (int i = 0; i < uiMarks.Length; i++)
        {
            // Destroy on a component removes only that UiMark component, not its GameObject.
            Destroy(uiMarks[i]);
        }

        if (localCtrl)
        {
            // The local character is removed only when one exists.
            PhotonNetwork.Destroy(localCtrl.gameObject);
        }

        SceneControl.ins.ChangeScene("0_title");
    }

    protected virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
    }

    protected virtual void OnPhotonPlayerConnected(PhotonPlayer _pPlayer)
    {
        if(ChatManager.ins)
        {
            ChatManager.ins.AddMsg(string.Empty, _pPlayer.NickName + " connected", ChatType.System);
        }    
    }

    protected virtual void OnPhotonPlayerDisconnected(PhotonPlayer _pPlayer)
    {
        if(ChatManager.ins)
        {
            ChatManager.ins.AddMsg(string.Empty, _pPlayer.NickName + " disconnected", ChatType.System);
        }       
    }

    void OnPhotonInstantiate(PhotonMessageInfo _info)
    {
        print("OnPhotonInstantiate");
    }

    [PunRPC]
    protected virtual void Rpc_registRecord(string _recordS)
    {
        // The client receiving this appends the entry and broadcasts its whole list. Every
        // client's list, its own included, is then overwritten.
        Record r = JsonConvert.DeserializeObject<Record>(_recordS);

        records.Add(r);
        pView.RPC("Rpc_syncRecord", PhotonTargets.All, JsonConvert.SerializeObject(records));
    }

    [PunRPC]
    protected virtual void Rpc_syncRecord(string _recordSs)
    {
        // Replaces the list and refreshes the stage-clear panel if it is present.
        records = JsonConvert.DeserializeObject<List<Record>>(_recordSs);
        
        if(UiStageClear.ins)
        {
            UiStageClear.ins.Update_();
        }
    }

    [PunRPC]
    protected virtual void Rpc_addNetMsg(string _name, string _msg, int _chatType)
    {
        ChatManager.ins.AddMsg(_name, _msg, (ChatType)_chatType);
    }

    [PunRPC]
    protected virtual void Rpc_resetRound()
    {
        for (int i = 0; i < exposedCtrls.Count; i++)
        {
            // This local pView hides the field. The condition uses this.pView for the manager's
            // own view.
            PhotonView pView = exposedCtrls[i].pView;

            // Only room-owned views, such as bots, are destroyed, and only where the manager's
            // view is this client's. Players' characters are kept and reused by the next Waiting
            // act.
            if (this.pView.isMine && pView.isSceneView)
            {
                PhotonNetwork.Destroy(pView);
            }
        }

        exposedCtrls.Clear();
        aliveCtrls.Clear();

        Jui.ins.HideMainMsg();
        Jui.ins.HideSubMsg();
        UiPlayerList.ins.ToggleOff();
        UiPlayerList.ins.localReward = null;

        // Index 0 and clock -1 replay the same schedule from the Waiting act.
        actIdx = 0;
        photonT = -1;
    }

    // 대기실의 시작 버튼 (UiWaiting.OnClick_forceGameStart) 으로 모든 클라이언트가 게임을 시작한다.
    [PunRPC]
    protected virtual void Rpc_startPlaying()
    {
        state = State.Playing;
        // The clock restarts at the start of the race, so it measures race time.
        photonT = 0;                                    // 출발부터의 시간 (경주 기록)
        UiWaiting.ins.ToggleOff();

        // Every listed controllable in the scene is registered. OnExposedCtrlSpawn ignores ones it
        // already holds.
        List<Controllable> ctrls = FindObjectsOfType<Controllable>().ToList().FindAll(x => x.isExposeInPlayerList);
        for (int i = 0; i < ctrls.Count; i++)
        {
            OnExposedCtrlSpawn(ctrls[i]);
        }

        if (UiRaceRankingMini.ins)
        {
            UiRaceRankingMini.ins.ToggleOn();
            UiRaceRankingMini.ins.Update_();
        }
    }
}
