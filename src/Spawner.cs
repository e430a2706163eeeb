/*
 * Keeps spawn points topped up. After Init, a coroutine checks once per second and, on the master
 * client only, refills each SpawnInfo whose live actor count is below targetCnt. Each spawn
 * broadcasts the whole spawn config as JSON, so the other clients' copies stay current.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour {
	public S s;
	PhotonView pView;
	
	void Awake() {
		pView = GetComponent<PhotonView>();
	}
	
	public void Init(S _s) {
		s = _s;
		
		StartCoroutine("IEnum_update");
	}
	
	IEnumerator IEnum_update() {
		while (true) {
			if (PhotonNetwork.isMasterClient) {
				for (int i = 0; i < s.spawnInfos.Length; i++) {
					SpawnInfo info = s.spawnInfos[i];
					
					// Destroyed actors compare equal to null under Unity's overloaded equality, so
					// this drops them from the count.
					info.actors.RemoveAll(x => x == null);
					
					if (info.actors.Count < info.targetCnt) {
						List<int> rands = new List<int>();
						for (int j = 0; j < info.roots.Length; j++) rands.Add(j);
						
						Transform root = null;
						while (rands.Count > 0) {
							int rand = rands[Random.Range(0, rands.Count)];
							root = info.roots[rand];
							
							// Roots are tried in random order without repeats, with a one-second
							// wait after each blocked one; at most one actor spawns per SpawnInfo
							// on each pass.
							if (!Physics.CheckSphere(root.position, 3f, 2097408)) {
								Actor actor = info.actor.Instantiate(root.position, root.rotation * info.actor.transform.rotation, 
									info.minLv, info.maxLv, info.minCon, info.maxCon);
								
								pView.RPC("Rpc_syncSpawnInfos", PhotonTargets.Others, JsonUtility.ToJson(s));
								
								info.actors.Add(actor);
								break;
							}
							
							rands.Remove(rand);
							yield return new WaitForSeconds(1f);
						}
					}
				}
			}
			
			yield return new WaitForSeconds(1f);
		}
	}
	
	[PunRPC]
	void Rpc_syncSpawnInfos(string data) {
		print(data);
		s = JsonUtility.FromJson<S>(data);
	}

	[System.Serializable]
	public class S {
		public SpawnInfo[] spawnInfos;
	}

	[System.Serializable]
	public class SpawnInfo {
		public Actor actor;
		public int minLv;
		public int maxLv;
		public float minCon;
		public float maxCon;
		public int targetCnt;
		public float spawnFactor = 1f;
		public Transform[] roots;
		public List<Actor> actors;
	}
}
