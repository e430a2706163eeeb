/*
 * Describes one playable stage and exposes it through a singleton. Awake gathers child
 * interactables, falls back to the scene's SceneBase for spawn roots, sounds and camera when none
 * are set here, and activates the reset helpers. GetSpawnRoot then picks spawn transforms
 * according to the mode.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Stage : SerializedMonoBehaviour {
	public static Stage ins;
	
	[SerializeField]
	private SceneReseter sceneReseter;
	[SerializeField]
	private SlotItemReseter siReseter;
	
	public Mode mode;
	public string path;
	public string sceneName;
	public int idx;
	public Quest stageQuest;
	public bool isSpawnBots;
	public JLang.Data title;
	public JLang.LongData description;
	public AdInfo adInfo;
	public MinMax allowedLv;
	public Reward reward;
	public Sound sound_bgm;
	public Sound sound_ambient;
	public Camera bgCam;
	public List<Thing.Type> allowedThingTypes;
	public Dictionary<Faction, Transform[]> spawnRoots;
	public List<Faction> allowedFactions;
	public List<Transform> checkPoints;
	[HideInInspector]
	public List<Interactable> interactables;
	List<Transform> spawnRootsForDM;
	
	public int maxPlayerCnt = 10;
	public int roundToComplete = 1;

	void Awake() {
		ins = this;
		
		interactables = GetComponentsInChildren<Interactable>().ToList<Interactable>();
		
		SceneBase scb = FindObjectOfType<SceneBase>();
		// The fallback runs only when spawnRoots is null; all four values then come from
		// SceneBase, which must exist in the scene.
		if (spawnRoots == null) {
			spawnRoots = scb.spawnRoots;
			sound_bgm = scb.sound_bgm;
			sound_ambient = scb.sound_ambient;
			bgCam = scb.sceneCam;
		}

		if (sceneReseter) sceneReseter.gameObject.SetActive(true);
		if (siReseter) siReseter.gameObject.SetActive(true);
	}

	public Transform GetSpawnRoot(Faction _faction) {
		switch (mode) {
		case Mode.DeathMatch:
			// Death match ignores faction: the roots of every faction are pooled once on the first
			// call and cached for later picks.
			if (spawnRootsForDM == null) {
				spawnRootsForDM = new List<Transform>();
				foreach (Transform[] roots in spawnRoots.Values) spawnRootsForDM.AddRange(roots);
			}
			// Random.Range with ints excludes the upper bound, so every index in the list can be
			// picked.
			return spawnRootsForDM[Random.Range(0, spawnRootsForDM.Count)];
		
		default:
			// Other modes need the faction key to exist, or the dictionary lookup throws.
			Transform[] trs = spawnRoots[_faction];
			return trs[Random.Range(0, trs.Length)];
		}
	}
		
	public enum Mode {
		Test,
		DeathMatch,
		TeamDeathMatch,
		CaptureFlag,
		BattleRoyal,
		Coop,
		Single,
		NeutralZone,
		Lobby,
		Field,
		Race,
		FlightTest,
		Tutorial,
		Domination,
	}

	[System.Serializable]
	public class SpawnRoot {
		public Faction faction;
		public Transform[] trs;
	}
	
	[System.Serializable]
	public class Reward {
		public float totalGold;
		public float totalExp;
		public List<float> shares;
	}
	
	[System.Serializable]
	public class AdInfo {
		public enum AdOnStart {
			None,
			GoogleInterstisial,
			GoogleVideo,
		}
		
		public enum BannerMode {
			None,
			OnlyInven,
			Always,
		}
		
		public AdOnStart adOnStart;
		public BannerMode bannerMode;
	}

	[System.Serializable]
	public class Sound {
		public AudioClip aClip;
		public float vol = 1f;
	}
}
