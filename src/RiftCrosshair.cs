/*
 * When controller.useRift is set, copies the Rift camera's local Y onto the crosshair each frame,
 * keeping its X and Z.
 */
using UnityEngine;

public class RiftCrosshair : MonoBehaviour {
    public GameObject riftCamera;
    public AxisControl controller;

	// Update is called once per frame
	void Update () {
        if (controller.useRift) {
            transform.localPosition = new Vector3(transform.localPosition.x, riftCamera.transform.localPosition.y, transform.localPosition.z);
        }
	}
}
