/*
 * Manages one skill socket in a skill list, tied by its index in the parent's slots list to an
 * entry in the equipped item's socketeds list. Dropping a skill from an inventory item or from
 * another socket fills this socket and empties any other socket holding that skill. Releasing a
 * dragged icon anywhere but a socket empties its socket. The parent's selectedSlot and that slot's
 * isIconDropedOnSlot flag carry drag state from OnBeginDrag through OnDrop to OnEndDrag.
 */
using System;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class UiSkillLiSlot : MonoBehaviour, IDropHandler, IBeginDragHandler, IDragHandler, IEndDragHandler,
	IPointerClickHandler
{
	UiSkillLi uiSkillLi;

	[SerializeField]
	Image img_icon;

	RectTransform rt_icon;


	[System.NonSerialized]
	public SlotItemS siS;		// 빈 소켓은 null (직렬화되면 빈 SlotItemS가 생긴다)

	Vector2 dragStartPos;
	Transform dragStartRoot;

	[HideInInspector]
	public bool isIconDropedOnSlot;

	int uiSkillSlotIdx;


	void Awake()
	{
		uiSkillLi = GetComponentInParent<UiSkillLi>();
		// Gives -1 unless the parent's slots list already holds this slot.
		uiSkillSlotIdx = uiSkillLi.slots.IndexOf(this);
		rt_icon = img_icon.rectTransform;
	}


	public void Init(SlotItemS _siS, int _idx) {
		siS = _siS;
		
		if (siS != null)
		{
			img_icon.gameObject.SetActive(true);
			img_icon.sprite = siS.p.icon;
			
			// Clears older entries with the same path first, so a skill sits in one entry: moving
			// it from entry 0 to entry 3 leaves entry 0 empty.
			for (int i = 0; i < uiSkillLi.si.s.socketeds.Count; i++) {
				if (uiSkillLi.si.s.socketeds[i] == _siS.path) uiSkillLi.si.s.socketeds[i] = string.Empty;
			}
			uiSkillLi.si.s.socketeds[_idx] = siS.path;
		}
		else
		{
			// An emptied socket leaves socketeds untouched; callers clear the entry themselves.
			img_icon.gameObject.SetActive(false);
			img_icon.sprite = null;
		}
	}

	public void OnDrop(PointerEventData eventData) {
		// Marking the dragged slot stops its OnEndDrag from emptying it.
		if (uiSkillLi.selectedSlot)
		{
			uiSkillLi.selectedSlot.isIconDropedOnSlot = true;
		}
		
		if (eventData.selectedObject == null)
		{
			if (uiSkillLi.selectedSlot)
			{
				Init(uiSkillLi.selectedSlot.siS, uiSkillSlotIdx);
				if (siS == null && uiSkillLi.si) uiSkillLi.si.s.socketeds[uiSkillSlotIdx] = string.Empty;
			}
			
			for (int i = 0; i < uiSkillLi.slots.Count; i++) {
				if (uiSkillLi.slots[i] != this && uiSkillLi.slots[i].siS == siS) uiSkillLi.slots[i].Init(null, uiSkillSlotIdx);
			}
		}
		else
		{
			UiSlotItem usi = eventData.selectedObject.GetComponent<UiSlotItem>();
			Skill s = (Skill)usi.siS.p;
			if (uiSkillLi.si)
			{
				Thing th = (Thing)uiSkillLi.si;
				// The skill fits only if the equipped item's type is in its requiredThingTypes.
				bool matchesType = s.requiredThingTypes.Exists( x => x == th.type);
				
				if (matchesType)
				{
					Init(usi.siS, uiSkillSlotIdx);
				
					for (int i = 0; i < uiSkillLi.slots.Count; i++) {
						if (uiSkillLi.slots[i] != this && uiSkillLi.slots[i].siS == siS) uiSkillLi.slots[i].Init(null, uiSkillSlotIdx);
					}
				}
				else
				{
					Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Invalid equipment type", "스킬을 장착할 수 없는 장비타입입니다."), 2, false, true);
				}
			}
			else
			{
				Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Equip a item in the inventory tap first.", "인벤토리탭에서 장비를 먼저 장착하세요."), 2, false, true);
			}
		}
	}

	public void OnBeginDrag(PointerEventData eventData) {
		uiSkillLi.selectedSlot = this;
		dragStartPos = rt_icon.position;
		dragStartRoot = rt_icon.parent;
		// Moving the icon under the root lets it follow the pointer outside its slot's layout.
		rt_icon.SetParent(rt_icon.root);
		uiSkillLi.selectedSlot.isIconDropedOnSlot = false;
	}

	public void OnDrag(PointerEventData eventData) {
		rt_icon.position = Input.mousePosition;
	}

	public void OnEndDrag(PointerEventData eventData) {
		rt_icon.SetParent(dragStartRoot);
		rt_icon.position = dragStartPos;

		// Released off any socket: e.g. dragging out of slot 2 sets socketeds[2] to empty.
		if (!uiSkillLi.selectedSlot.isIconDropedOnSlot)
		{
			Init(null, uiSkillSlotIdx);
			if (uiSkillLi.si == null) return;
			uiSkillLi.si.s.socketeds[uiSkillSlotIdx] = string.Empty;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		
	}
}
