/*
 * Resets a controllable's inventory to a preset: items in its slots go back to the pool, its slot
 * item state list is cleared and rebuilt from the Info entries, and then OnSSetted is called on
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlotItemReseter : MonoBehaviour {
	public static SlotItemReseter ins;
	
	[SerializeField]
	private List<Info> infos;
	
	void Awake() {
		ins = this;
	}
	
	public void ResetSlotItemsByGM(Controllable _ctrl) {
		for (int i = 0; i < _ctrl.slots.Count; i++) {
			SlotItem si = _ctrl.slots[i].si;
			if (si) {
				_ctrl.slots[i].si = null;
				PoolManager.ins.ReturnObjToPool(si.tr);
			}
		}
		
		List<SlotItemS> siSs = _ctrl.GetSiSs();
		siSs.Clear();
		
		for (int i = 0; i < infos.Count; i++) {
			Info info = infos[i];
			SlotItemS s = info.si.s.Duplicate();
			s.owner = _ctrl;
			// The prefab is reloaded from Resources by the duplicated state's path.
			s.p = Resources.Load<SlotItem>(s.path);
			s.lv = info.lv;
			ActorStatic.SetQuantity(s, info.qunatity);
			s.uiSlotIdx = info.uiSlotIdx;
			ActorStatic.SetBtnIdx(s, info.btnIdx);

			siSs.Add(s);
		}
		
		_ctrl.OnSSetted();
	}

	[System.Serializable]
	public class Info {
		public SlotItem si;
		public int qunatity;
		public int lv = 1;
		public int uiSlotIdx = 1000;
		public int btnIdx = -1;
	}
}
