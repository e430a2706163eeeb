/*
 * Marks a water volume: colliders on lMask that enter or leave get EnterToWater or ExitFromWater
 * messages carrying this Water, which also offers underwater fog and surface splashes.
 */
using UnityEngine;

public class Water : MonoBehaviour {
	public LayerMask lMask;
	public float surfacePosY;
	public Transform[] splashes;
	public float fogDensity = 0.02f;
	public Color fogColor;
	private Color fogColorInit;
	private float fogDensityInit;
	
	void Awake() {
		// The scene fog is saved at start so that ToggleUnderwater(false) can restore it.
		fogColorInit = RenderSettings.fogColor;
		fogDensityInit = RenderSettings.fogDensity;
	}
	
	public void ToggleUnderwater(bool _isOn) {
		RenderSettings.fogColor = _isOn == true ? fogColor : fogColorInit;
		RenderSettings.fogDensity = _isOn == true ? fogDensity : fogDensityInit;
	}

	public void MakeSplash(Vector3 pos, int size) {
		// size indexes splashes; the splash keeps the X and Z of pos but sits at surfacePosY.
		PoolManager.ins.GetObjectFromPool(splashes[size], new Vector3(pos.x, surfacePosY, pos.z), Quaternion.Euler(-90f, 0f, 0f));
	}
	
	void OnTriggerEnter(Collider col) {
		if ((lMask.value & (1 << col.gameObject.layer)) != 0) {
			col.SendMessage("EnterToWater", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnTriggerExit(Collider col) {
		if ((lMask.value & (1 << col.gameObject.layer)) != 0) {
			col.SendMessage("ExitFromWater", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
