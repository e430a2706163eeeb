/*
 * Handles interaction with a portal: several stages open the stage selection UI for this portal,
 * while a single stage only logs a message when outside a network room.
 */
using UnityEngine;
using System.Collections.Generic;

public class Portal : Interactable {
	public List<Stage> stages;
	public Transform entrance;
	public Transform exit;

	public override void OnInteract(Controllable _ctrl) {
		if (stages.Count == 1) {
			if (PhotonNetwork.inRoom) {
			}
			else {
				print("게임룸 안이 아님...");
			}
		}
		else {
			UiStageSelect.ins.ToggleOn(this);
		}
	}
}
