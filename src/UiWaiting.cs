/*
 * Runs the pre-game waiting lobby for a networked room. Start builds one player-list entry per
 * possible player and records each entry's spawn anchor. ToggleOn then turns on a once-per-second
 * Update. There the master client counts down a shared timer and, when it runs out, shows a start
 * button that closes the room and starts play on every client. AddToWaitingList spawns a network
 * object at the next free anchor.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UiWaiting : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance for global access.
    /// </summary>
    public static UiWaiting ins;
    [SerializeField] private Camera cam;
    [SerializeField] private Transform uiRoot;
    [SerializeField] private Transform[] roots;
    [SerializeField] private Text txt_stageTitle;
    [SerializeField] private Text txt_waitingState;
    [SerializeField] private string sortingLayerOnToggleOn;
    [SerializeField] private GameObject btnGo_forceStart;

    [SerializeField] private GameObject playerLIP;
    [SerializeField] private Transform root_playerLIs;

    private List<GameObject> inss_playerLI = new List<GameObject>();
    [SerializeField] private List<Controllable> ctrls;
    
    private bool isRoomClosed;
    public float waitingTime = 10f;

    private void Awake()
    {
        ins = this;
    }
    void Start()
    {
        // Replaces any serialized anchors with one per player slot, so anchor index equals slot
        // index.
        roots = new Transform[Stage.ins.maxPlayerCnt];
        for (int i = 0; i < Stage.ins.maxPlayerCnt; i++)
        {
            GameObject playerLI = Instantiate(playerLIP);
            playerLI.SetActive(true);
            roots[i] = playerLI.AttachTo(root_playerLIs).Find("root");
            inss_playerLI.Add(playerLI);
        }
        btnGo_forceStart.SetActive(false);
        playerLIP.SetActive(false);
        // Update stays off until ToggleOn enables it.
        enabled = false;
    }

    float t;
    public void ToggleOn(Stage _stage)
    {
        GameManager.ins.state = GameManager.State.Waiting;
        if (PhotonNetwork.isMasterClient)
            GameManager.ins.photonT = waitingTime;

        txt_stageTitle.text = _stage.title.ToStr();
        enabled = true;
    }

    public void ToggleOff()
    {
        uiRoot.gameObject.SetActive(false);
        cam.gameObject.SetActive(false);
        enabled = false;
    }

    public void Update_() { }
    void Update()
    {
        // Runs the logic about once per second, so the countdown drops by one each second.
        t += Time.deltaTime;
        if (t < 1) return;
        t = 0;

        if (!PhotonNetwork.inRoom) return;

        if (PhotonNetwork.isMasterClient)
        {
            string waitingStr = 
                "Waiting opponents... You can start game in " + GameManager.ins.photonT;
            string waitingStrKr =
                "상대를 기다리는 중... " + GameManager.ins.photonT + "초 후에 게임을 시작할 수 있습니다.";
            txt_waitingState.text = JLang.Get(waitingStr, waitingStrKr);

            // The value is decremented after the text is set. With waitingTime 10, ticks show 10
            // down to 1; on the eleventh tick it falls to -1, and the start prompt replaces the
            // text at once.
            GameManager.ins.photonT--;

            if (GameManager.ins.photonT < 0)
            {
                // Pins the value at -1 and disables Update, so the countdown stops until ToggleOn
                // runs again.
                GameManager.ins.photonT = -1;
                string waitingStrForRoomMaster = 
                    "You are room manager. press start when ready.";
                string waitingStrForRoomMasterKr =
                    "당신이 방장입니다. 준비되면 시작버튼을 눌러주세요.";
                txt_waitingState.text = JLang.Get(waitingStrForRoomMaster, waitingStrForRoomMasterKr);
                btnGo_forceStart.SetActive(true);
                enabled = false;

            }
        }
        else
        {
            // Non-master clients only display the timer, and at zero or below they wait for the
            // start button.
            if (GameManager.ins.photonT > 0)
            {
                string waitingStr = 
                    "Game start in " + GameManager.ins.photonT;
                string waitingStrKr =
                    GameManager.ins.photonT + "초 후에 게임이 시작됩니다.";
                txt_waitingState.text = JLang.Get(waitingStr, waitingStrKr);
            }
            else
            {
                string waitingStrForRoomMaster =
                    "Waiting before a room manager press start button...";
                string waitingStrForRoomMasterKr =
                    "방장이 시작버튼을 누르는 것을 기다리고 있습니다.";
                txt_waitingState.text = JLang.Get(waitingStrForRoomMaster, waitingStrForRoomMasterKr);
            }
        }
    }

    public Controllable AddToWaitingList(RideS _rideS, bool isSceneObject = false)
    {
        // Counts the player-list objects already in the scene. That count serves as both the
        // anchor index and the starting index, so the first ride gets anchor 0.
        ctrls = FindObjectsOfType<Controllable>().ToList()
            .FindAll(x => x.isExposeInPlayerList);

        int numOfRide = ctrls.Count;
        Transform root = roots[numOfRide];

        // The ride state travels as JSON in the instantiation data, so each client receives it
        // with the spawned object.
        var jsonRide = Newtonsoft.Json.JsonConvert.SerializeObject(_rideS);
        GameObject go = null;
        // A scene object belongs to the room rather than to this client.
        if (isSceneObject)
        {
            go = PhotonNetwork.InstantiateSceneObject(_rideS.path,
                root.position, root.rotation, 0,
                new object[] { jsonRide }
            );

        }
        else
        {
            go = PhotonNetwork.Instantiate(_rideS.path,
                root.position, root.rotation, 0,
                new object[] { jsonRide }
            );
        }

        Controllable ctrl = go.GetComponent<Controllable>();

        ctrl.startingIdx = numOfRide;
        // Sets the index locally and also sends it by RPC to all clients.
        ctrl.pView.RPC("Rpc_syncStartingIdx", PhotonTargets.All, numOfRide);

        return ctrl;
    }

    public void OnClick_forceGameStart()
    {
        // Closing the room first stops new joins before the start is broadcast.
        PhotonNetwork.room.IsOpen = false;
        GameManager.ins.pView.RPC("Rpc_startPlaying", PhotonTargets.All);
    }
}
