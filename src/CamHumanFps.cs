/*
 * Adds nothing to Cam, so its UpdateCam leaves the camera untouched.
 */
using UnityEngine;

public class CamHumanFps : Cam {
}
