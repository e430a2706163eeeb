/*
 * Holds per-scene setup shared through a singleton. In battle royal mode, Init fills loot
 * containers, picks a random spawn center near a faction A spawn root, snaps it to the navmesh and
 * broadcasts it. The RPC handler then moves the screen and safety zone there and marks the scene
 * synced. Tutorial mode is marked synced at once. GetSpawnRandomPos scatters spawns around the
 * synced center.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class SceneBase : SerializedMonoBehaviour {
	public static SceneBase ins;
	
	public Dictionary<Faction, Transform[]> spawnRoots;
	public List<Actor> sceneActors;
	public Stage.Sound sound_bgm;
	public Stage.Sound sound_ambient;
	public Camera sceneCam;
	public bool isSynced;

	[SerializeField]
	private Transform spawnCenter;
	[SerializeField]
	private SaftyZone saftyZone;
	[SerializeField]
	private Transform screen;
	[SerializeField]
	private Transform sceneActorsRoot;
	[SerializeField]
	private float spawnCenterOffsetX;
	[SerializeField]
	private float spawnCenterOffsetY;
	private Vector3 spawnCenterPos;
	[HideInInspector]
	public PhotonView pView;
	
	void Awake() {
		ins = this;
		pView = GetComponent<PhotonView>();
	}
	
	public void Init() {
		NavMeshHit hit = new NavMeshHit();
		switch (Stage.ins.mode) {
		case Stage.Mode.BattleRoyal:
			SceneReseter.ins.ImplantThingsToContainers();
			
			Transform[] spSpawns = Stage.ins.spawnRoots[Faction.A];
			Vector3 p = spSpawns[Random.Range(0, spSpawns.Length)].position;
			// The spawn center gets a random X offset within ±spawnCenterOffsetX and a random Z
			// offset within ±spawnCenterOffsetY.
			spawnCenter.position = p + new Vector3(Random.Range(-spawnCenterOffsetX, spawnCenterOffsetX), 0f, Random.Range(-spawnCenterOffsetY, spawnCenterOffsetY));
			NavMesh.SamplePosition(spawnCenter.position, out hit, 100f, 1);
			// Sent to all clients including the sender, so the caller also stores the position
			// through the same handler.
			pView.RPC("Rpc_syncSpawnCenterPos", PhotonTargets.All, hit.position);
			break;
		
		case Stage.Mode.Tutorial:
			isSynced = true;
			break;
		}
	}
	
	[PunRPC]
	void Rpc_RequestSyncSpawnCenterPos() {
		pView.RPC("Rpc_syncSpawnCenterPos", PhotonTargets.Others, spawnCenterPos);
	}
	
	[PunRPC]
	void Rpc_syncSpawnCenterPos(Vector3 _spawnCenterPos) {
		spawnCenterPos = _spawnCenterPos;
		screen.position = _spawnCenterPos;
		saftyZone.tr.position = _spawnCenterPos;
		ToggleScreen(true);
		isSynced = true;
	}
	
	public void ToggleScreen(bool _isOn) {
		screen.gameObject.SetActive(_isOn);
	}
	
	public Vector3 GetSpawnRandomPos() {
		NavMeshHit hit = new NavMeshHit();
		// Samples the navmesh within 500 units of a point up to 10 units off the center on X and
		// Z.
		NavMesh.SamplePosition(spawnCenterPos + new Vector3(Random.Range(-10f, 10f), 0f, Random.Range(-10f, 10f)), out hit, 500f, 1);
		return hit.position;
	}
	
	[Button(ButtonSizes.Small)]
	void SetSceneActors() {
		sceneActors.Clear();
		Actor[] actors = sceneActorsRoot.GetComponentsInChildren<Actor>();
		for (int i = 0; i < actors.Length; i++) {
			sceneActors.Add(actors[i]);
		}
	}
}
