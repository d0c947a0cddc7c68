/*
 * Places a chase camera behind the car every frame. As speed rises it widens the field of view,
 * pulls back, and shakes while the car boosts. FixedUpdate eases a heading toward the car's
 * forward direction. Update reads the rigidbody velocity that the next physics step will use,
 * eases a speed factor, and sets the camera along that heading, stopping short of any surface a
 * raycast hits. Awake must find the target and its rigidbody before either method runs.
 * SwitchCamera instead mounts the camera rig on the car, turns this script off and saves that
 * choice in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;

public class CarCamera : MonoBehaviour {
	public static CarCamera SP;
	
	public Transform target;
	Rigidbody targetRigidbody;
	Car car;
	
	public float height = 1;
	public float targetHeightOffset = 1;
	public float positionDamping = 3.0f;
	public float velocityDamping = 3.0f;
	public float velocityDampingSlow = 0.2f;
	public LayerMask ignoreLayers = -1;

    public float FovLerp1 = 30.0f;
    public float FovLerp2 = 90.0f;

    public float distanceLerp1 = 4.5f;
    public float distanceLerp2 = 6.0f;
	
	
	RaycastHit hit = new RaycastHit();
	Vector3 prevVelocity = Vector3.zero;
	LayerMask raycastLayers = -1;
	float speedFactor;
	Transform thisTrans;
	bool lookingBackwards = false;
	
	Vector3 currentVelocity = Vector3.zero;
	Vector3 heading = Vector3.zero;
	
	Vector3 rigidBodyVelocity;
	

	void Awake()
	{
		SP = this; 
		
		thisTrans = transform;
		if (target == null)
		{
			target = GameObject.FindGameObjectWithTag("Player").transform;
		}
		
		targetRigidbody = target.root.rigidbody;
		car = target.root.GetComponent< Car >();
		
		 // Raycasts check every layer except the ignored ones.
		 raycastLayers = ~ignoreLayers;
		
		
		UpdateCameraSpeed();
		heading = target.forward;
		
		
		// workaround for bad syncing velocity in the start
		currentVelocity = prevVelocity = targetRigidbody.velocity;
	}
	
	/// <summary>
	/// Waits one frame before applying the saved option. A stored 0 switches to the camera mounted
	/// on the car.
	/// </summary>
	IEnumerator Start()
	{
		yield return null;
		if(PlayerPrefs.GetInt("cameraOptionEnableMove", 1) == 0)
		{
			SwitchCamera(false);
		}
	}

	void OnEnable()
	{
		if(target != null)
		{
			heading = target.forward;
		}
	}

	public void SwitchCamera( bool enableMovementScript )
	{
		if(!enableMovementScript)
		{
			Transform effectsHolderInCar = HWRUtils.FindTransform(Car.SP.transform, "Camera");

			// The rig (the camera's parent) becomes a child of the car's "Camera" transform.
			// Zeroing both local poses makes the camera sit exactly on that point.
			SP.transform.parent.parent = effectsHolderInCar;
			
			
			SP.transform.parent.localPosition = Vector3.zero;
			SP.transform.parent.localRotation = Quaternion.identity;
			
			SP.transform.localPosition = Vector3.zero;
			SP.transform.localRotation = Quaternion.identity;

		}
		else
		{
			SP.transform.parent.parent = null;
		}

		SP.enabled = enableMovementScript;
		PlayerPrefs.SetInt("cameraOptionEnableMove", enableMovementScript ? 1 : 0);
	}
	
	void FixedUpdate ()
	{
		UpdateCameraSpeed();
	}
	
    /// <summary>
    /// Reversing while the view still faces forward uses the slow damping. At a 0.02 s step that
    /// moves the velocity 0.4% toward the new value per step instead of 6%, so a brief reverse does
    /// not swing the view around.
    /// </summary>
    void UpdateCameraSpeed()
    {
        Vector3 localVelocity = target.InverseTransformDirection(rigidBodyVelocity);
        bool movingBackwards = localVelocity.z < 0;
        float lerpSpeed = velocityDamping;
        if (movingBackwards && !lookingBackwards)
        {
            lerpSpeed = velocityDampingSlow;
        }
        currentVelocity = Vector3.Lerp(prevVelocity, rigidBodyVelocity, lerpSpeed * Time.deltaTime);
        currentVelocity.y = 0;

        // we don't want to flip the camera when the velocity is fast, and the vehicle slowly rotate itself
        Vector3 currentLocalVelocity = target.InverseTransformDirection(currentVelocity);
        Vector3 localVelocityEuler = Vector3.zero;
        if (currentLocalVelocity != Vector3.zero)
        {
            localVelocityEuler = Quaternion.LookRotation(currentLocalVelocity).eulerAngles;
        }

        // True when the smoothed velocity points more than 90 degrees away from the car's forward
        // direction.
        lookingBackwards = localVelocityEuler.y > 90 && localVelocityEuler.y < 270;

        // Near standstill it falls back to the car's forward direction, so the next blend still
        // has a direction to start from.
        if (currentVelocity.magnitude < 0.2f)
        {
            currentVelocity = target.TransformDirection(new Vector3(0, 0, 1));
        }
        else
        {
            currentVelocity = currentVelocity.normalized;
        }
        prevVelocity = currentVelocity;

        heading = Vector3.Lerp(heading, target.forward, Time.deltaTime * 5);
    }
	
	void Update()
	{
		rigidBodyVelocity = targetRigidbody.velocity;
		
		float speed = rigidBodyVelocity.magnitude;
        // Example: 35 units per second gives a target of 0.5. At 70 or more it saturates at 1.
        float speedFactorTarget = Mathf.Clamp01(speed / 70.0f);
		
		speedFactor -= (speedFactor - speedFactorTarget) * 0.1f;
		
		camera.fieldOfView = Mathf.Lerp(FovLerp1, FovLerp2, speedFactor);
		// With the defaults, a speed factor of 0.5 gives a 60 degree field of view and a distance
		// of 5.25. A factor of 1 gives 90 degrees and a distance of 6 × 70/90 ≈ 4.67.
		float distance = Mathf.Lerp(distanceLerp1, distanceLerp2, speedFactor) * Mathf.Clamp(70.0f / camera.fieldOfView, 0, 1);
		Vector3 pos = target.position + Vector3.up * height;
		
		Vector3 newPos = pos - heading * distance; 
		// Keeps the camera at the pivot's height so the raycast runs horizontally.
		newPos.y = pos.y;
		
		Vector3 dir = newPos - pos;
		
		// A hit between the pivot and the wanted spot pulls the camera in to the hit point, so it
		// never sits behind a wall.
		if (Physics.Raycast(pos, dir, out hit, distance, raycastLayers))
		{
			newPos = hit.point;
		}
		
		thisTrans.position = newPos;
		thisTrans.LookAt(pos + new Vector3(0, targetHeightOffset, 0));

		// Shakes the view by up to 0.5 degrees per axis, scaled by the speed factor.
		if(car && car.IsBoosting())
			thisTrans.Rotate(Random.onUnitSphere * speedFactor * 0.5f);
	}
}
