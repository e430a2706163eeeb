/*
 * Floats a rigidbody in a Water volume. The Water's messages switch drag and gravity and enable
 * this component, and FixedUpdate pushes the body up while it sits deeper than offsetY below the
 * surface.
 */
using UnityEngine;

public class WaterFloatingObj : MonoBehaviour {
	public float density = 0.9f;
	public float offsetY = -0.8f;
	private Rigidbody rg;
	private Transform tr;
	private float massFactor;
	private Water water;
	
	void Awake() {
		tr = transform;
		rg = GetComponent<Rigidbody>();
		
		massFactor = rg.mass * (1f) / density * 50f;
		
		// Stays disabled until EnterToWater sets water, which FixedUpdate reads.
		enabled = false;
	}
	
	void EnterToWater(Water _water) {
		water = _water;
		
		rg.drag = 5f;
		rg.angularDrag = 5f;
		rg.useGravity = false;
		
		enabled = true;
	}
	
	void ExitFromWater(Water _water) {
		rg.drag = 0f;
		rg.angularDrag = 1f;
		rg.useGravity = true;
		
		enabled = false;
	}
	
	void FixedUpdate() {
		float diff = tr.position.y - water.surfacePosY;
		if (diff < offsetY) {
			rg.useGravity = false;
			// With offsetY -0.8 and the object 1.3 below the surface, factor is 0.5; Lerp clamps
			// it to at most 1.
			float factor = Mathf.Lerp(0f, 1f, -diff + offsetY);
			
			//addforce
			rg.AddForce(Vector3.up * massFactor * factor * Time.fixedDeltaTime);
		}
		else {
			rg.useGravity = true;
		}
	}
}
