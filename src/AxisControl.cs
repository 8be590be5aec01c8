/*
 * Picks the active camera rig at startup, either a Rift rig, a Dive rig (both found by name) or
 * the assigned regular camera, and stores its camera in General.camera. Each frame it then rotates
 * this object: with the mouse when neither headset flag is set, holding pitch within
 * maxPitchAngle, and otherwise by copying the headset camera's rotation with its axes remapped.
 * Update relies on useMouse and vrCamera, which Start sets.
 */
using UnityEngine;

public class AxisControl : MonoBehaviour {

	public float joyStickSensitivity = 100;
	public float gyroSensitivity = 1f;
	public float mouseSensitivity = 3f;
	private bool useMouse = true;
	public bool useRift = true;
	public bool useDive = false;
	private GameObject vrCamera;
	public GameObject vrCameraHolder;
	public GameObject regularMainCamera;
	public int maxPitchAngle = 60;
	private float rotationY = 0;

	// Use this for initialization
	void Start () {
		// Mouse look is used only when both headset flags are off, and this replaces the field's
		// default.
		useMouse = !useRift && !useDive;

		// Find returns null when no active object has the name, hence the null checks before each
		// deactivation below.
		GameObject camR = GameObject.Find("CameraRight");
		GameObject camDive = GameObject.Find ("Camera_right");
		GameObject camOVR = GameObject.Find ("OVRCameraController");
		GameObject diveHolder = GameObject.Find ("Dive_Camera");

		if(useRift) {
			// Oculus rift upgrade
			vrCamera = camR;
			General.camera = camR.camera;
			// The found holder replaces whatever holder was assigned in the inspector.
			vrCameraHolder = camOVR;

			if(camDive)
				camDive.SetActive(false);
			if(diveHolder)
				diveHolder.SetActive(false);


			regularMainCamera.SetActive(false);
			vrCameraHolder.SetActive(true);
		}
		else if(useDive){
			vrCamera = camDive;
			General.camera = camDive.camera;
			vrCameraHolder = diveHolder;

			if(camOVR)
				camOVR.SetActive(false);
			if(camR)
				camR.SetActive(false);

			regularMainCamera.SetActive(false);
			vrCameraHolder.SetActive(true);
		}
		else{
			if(camDive)
				camDive.SetActive(false);
			if(camR)
				camR.SetActive(false);
			if(diveHolder)
				diveHolder.SetActive(false);
			if(camOVR)
				camOVR.SetActive(false);

			regularMainCamera.SetActive(true);
			General.camera = regularMainCamera.camera;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(useMouse){
			float tempAngle, tempRotate;
			tempAngle = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * mouseSensitivity;
			// Pitch is accumulated here rather than read back from the transform, so the clamp is
			// exact: with maxPitchAngle 60, 58 plus 5 becomes 60.
			rotationY +=  Input.GetAxis("Mouse Y") * mouseSensitivity;
			rotationY = Mathf.Clamp (rotationY, -maxPitchAngle, maxPitchAngle);
			
			transform.localEulerAngles = new Vector3(0, tempAngle, -rotationY);
			// Unity reports Euler angles in 0 to 360, so a roll of -70 reads as 290; the checks
			// below treat 180 to 300 as below -60 and 60 to 180 as above 60.
			tempRotate = transform.localEulerAngles.z;
			if(tempRotate > maxPitchAngle && tempRotate < 180){
				transform.eulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, maxPitchAngle);
			}
			
			if(tempRotate < (360 - maxPitchAngle) && tempRotate >= 180){
				transform.eulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, 360 - maxPitchAngle);
			}
		}
		else{
			// The headset camera's z becomes negative x, its y is shifted by -270, and its x
			// becomes z.
			transform.rotation = Quaternion.Euler(new Vector3(-vrCamera.transform.rotation.eulerAngles.z, vrCamera.transform.rotation.eulerAngles.y - 270, vrCamera.transform.rotation.eulerAngles.x));
		}
	}

	
	Quaternion GetScreenOrientationRotationFix(){
		if(Screen.orientation == ScreenOrientation.Portrait)
			return Quaternion.identity;
		if(Screen.orientation == ScreenOrientation.LandscapeLeft)
			return Quaternion.Euler(0,0,-90);
		if(Screen.orientation == ScreenOrientation.LandscapeRight)
			return Quaternion.Euler(0,0,90);
		if(Screen.orientation == ScreenOrientation.PortraitUpsideDown)
			return Quaternion.Euler(0,0,180);
		// Face-up, face-down and unknown orientations get no correction.
		return Quaternion.identity;
	}
	
}
