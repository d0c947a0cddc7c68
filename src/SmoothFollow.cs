/*
 * A chase camera with switchable modes: each CameraMode either parents the camera to the target at
 * a fixed local pose or leaves it free, so that LateUpdate turns it toward the target's heading.
 * SetCameraModes must supply the mode list before SwitchCamera or the C key can work; until then
 * defaultCamMode is active. ChangeFOV widens the view with speed, within the current mode's range.
 */
using UnityEngine;

[System.Serializable]
public	class CameraMode {
	public	bool		parentTheTarget		= false;
	public	float		distance			= 10.0f;
	public	float		height				= 6.0f;
	public	float		rotationDamping		= 0.8f;
	public	float		heightDamping		= 1;
	public	float		addHeightToTarget	= 2;
	public	float		normalFOV			= 60.0f;
	public	float		zoomedFOV			= 100.0f;
	public	Vector3		parentLocalPosition	= new Vector3(-0.006699428f,0.6595289f,-1.336453f);
	public	Vector3		parentLocalEulerAngles = new Vector3(-5,0,0);
}

public class SmoothFollow : MonoBehaviour {

	public	Transform	target;
	
	private	Vector3		targetPos;
	
	CameraMode[]		CameraModes;
	int					currentMode;
	CameraMode			currentCameraMode;
		
	Camera				cam;
	Transform			myTrans;

	private void Awake() {
		if (target == null) {
			// With no target assigned, the object tagged Player is used.
			target = GameObject.FindGameObjectWithTag("Player").transform;
		}
		cam = Camera.main;
		myTrans = transform;
		currentCameraMode = defaultCamMode;
	}
			
	private void Update() {
		if (Input.GetKeyDown("c")) {
			SwitchCamera(currentMode+1);
		}
	}
		
	public void SwitchCamera(int newMode) {
		// The index wraps, so repeated C presses cycle through the list.
		currentMode = newMode%cameraModes.Length;
		currentCameraMode = cameraModes[currentMode];
		
		if (currentCameraMode.parentTheTarget) {
			transform.parent = target;
			transform.localPosition = currentCameraMode.parentLocalPosition;
			transform.localEulerAngles = currentCameraMode.parentLocalEulerAngles;
			// A parented mode has its zoomedFOV set to normalFOV, which keeps ChangeFOV fixed;
			// this changes the mode object itself.
			currentCameraMode.zoomedFOV = currentCameraMode.normalFOV;
		} else {
			transform.parent = null;
		}
	}

	public void ChangeFOV(float speedPercent) {
		// With normal 60, zoomed 100 and speedPercent 0.5, the target FOV is 80. Each call closes
		// a quarter of the gap, so from 60 the camera moves to 65, and it snaps once within 0.5.
		float targetFOV = currentCameraMode.normalFOV + (currentCameraMode.zoomedFOV-currentCameraMode.normalFOV)*speedPercent;
		float diff = targetFOV - cam.fieldOfView;
		if (Mathf.Abs(diff) >= 0.5f) {
			cam.fieldOfView += diff * 0.25f;
		} else {
			cam.fieldOfView = targetFOV;
		}
	}

	public void SetTarget(Transform newTarget) {
		target = newTarget;
	}

	public void SetCameraModes(CameraMode[] newCameraModes) {
		cameraModes = newCameraModes;
		SwitchCamera(0);
	}
			
	public CameraMode defaultCamMode;
	public LayerMask collMask;
	private CameraMode[] cameraModes;
	
	float distanceCorrect = 1f;
	
	private void LateUpdate() {
		// Early out if we don't have a target
		if (!target || transform.parent) return;
		
		targetPos = target.position;
		
		// Calculate the current rotation angles
		float wantedRotationAngle = target.eulerAngles.y;
		float currentRotationAngle = myTrans.eulerAngles.y; 
		
		// Yaw eases toward the target's heading by rotationDamping*deltaTime of the gap, wrapping
		// across 360 degrees.
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, currentCameraMode.rotationDamping * Time.deltaTime);
		
		// Convert the angle into a rotation
		Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		// Calculate the camera position on the x-z plane:
		// distance meters behind the target
		Vector3 wantedCameraPosition = targetPos;
		wantedCameraPosition -= currentRotation * Vector3.forward * currentCameraMode.distance * distanceCorrect;
		// The height eases by heightDamping toward height above the target
		wantedCameraPosition.y = Mathf.Lerp(myTrans.position.y, targetPos.y + currentCameraMode.height, currentCameraMode.heightDamping * Time.deltaTime);
		myTrans.position = wantedCameraPosition;
		myTrans.LookAt(targetPos + Vector3.up * currentCameraMode.addHeightToTarget);
	}
}
