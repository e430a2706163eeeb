/*
 * Refills loot containers. The configured thing list is copied and every container flagged for
 * reset is emptied. Random chunks of random things then go into random containers until all copied
 * quantities are used, and each container then syncs its contents.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneReseter : MonoBehaviour {
	public static SceneReseter ins;
	
	[SerializeField]
	private List<ThingInfo> thingInfos;
	List<ThingInfo> thingInfos_ = new List<ThingInfo>();
	
	void Awake() {
		ins = this;
	}
	
	public void ImplantThingsToContainers() {
		//生成対象のThingInfosを一つスータスに分ける(リストを破壊しないため)
		for (int i = 0; i < thingInfos.Count; i++) {
			ThingInfo if_s = thingInfos[i];
			ThingInfo if_t = new ThingInfo();
			if_t.thing = if_s.thing;
			if_t.lv = if_s.lv;
			if_t.quantity = if_s.quantity;
			if_t.quantityDivide = if_s.quantityDivide;
			
			thingInfos_.Add(if_t);
		}
		
		List<Container> containers = FindObjectsOfType<Container>().ToList();
		// At least one flagged container must exist whenever there are thing infos, since the loop
		// below indexes a container from this list.
		containers = containers.FindAll(x => x.isResetBySceneSetter);
		
		for (int i = 0; i < containers.Count; i++) {
			containers[i].thingSs.Clear();
		}
		
		while (thingInfos_.Count > 0) {
			int cRand = Random.Range(0, containers.Count);
			Container c = containers[cRand];
			
			if (thingInfos_.Count > 0) {
				int tRand = Random.Range(0, thingInfos_.Count);
				ThingInfo tf = thingInfos_[tRand];
				// A quantity of 7 with quantityDivide 3 hands out 3, 3, then 1, possibly to
				// different containers; quantity only drops when quantityDivide is positive.
				int quantityDivided = Mathf.Min(tf.quantity, tf.quantityDivide);
				SlotItemS siS = tf.thing.s.Duplicate();
				siS.lv = tf.lv;
				ActorStatic.SetQuantity(siS, quantityDivided);
				
				c.AddSiS(siS);
				
				if (tf.quantity > quantityDivided) {
					tf.quantity -= quantityDivided;
				}
				else {
					thingInfos_.Remove(tf);
				}
			}
		}
		
		for (int i = 0; i < containers.Count; i++) {
			containers[i].Sync_things();
		}
		
		thingInfos_.Clear();
	}
}
