/*
 * Turns a wheel each frame from how far its car moved since the last frame, and also steers the
 * wheel when it is a front wheel.
 */
using UnityEngine;

public class Rotatorwheel : MonoBehaviour {
	
	private Transform carRoot;
	
	void Awake() { 
		carRoot = transform.parent.parent.parent;
		lastPos = carRoot.position;
	}
	
	public int speedw = 30;
	
	void Update () {
		// The previous position, seen in car space, is the frame's movement reversed. For example,
		// moving 0.1 forward gives z of -0.1, a roll of -3.
		var localPosition = carRoot.InverseTransformPoint(lastPos);
		var roll = localPosition.z * speedw;
		transform.Rotate(new Vector3(0, 0, roll));
		
		if(frontwheel) {
			var steering = localPosition.x * 50;
			//we do front wheel turns in here to keep it consistent..
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, steering, transform.localEulerAngles.z);
		}
		
		
		lastPos = carRoot.position;
	}
	
	Vector3 lastPos = Vector3.zero;
	
	public bool frontwheel;
	
}
