/*
 * A speed camera: the first time a PlayerCar enters the trigger, it plays a sound, aims and
 * renders its child camera at the car, and fades an NGUI flash in and out. It then shows the car's
 * speed and reports it to achievements.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Speedlight : MonoBehaviour {

	private Camera renderCam;
	private bool activated = false;

	public AudioClip flashSound;

	public static float flashedSpeed = 0f;

	void Start () {
		renderCam = transform.parent.Find("Camera").camera;
	}

	void Update () {
	}

	void OnTriggerEnter(Collider other) {
		PlayerCar car = other.transform.root.GetComponent<PlayerCar>();
		// activated is never cleared here, so each speed camera fires only once.
		if (car != null && !activated) {
			audio.PlayOneShot(flashSound);
			activated = true;
			StartCoroutine(TakeSnapShot(other.transform.root.gameObject));
		}
	}
	
	IEnumerator TakeSnapShot (GameObject player) {
		Car.SP.CorrectWheelHeight();
		Vector3 targetPos = player.transform.position + new Vector3(0f, 1f, 0f);
		renderCam.transform.LookAt(targetPos, new Vector3(0f, 1f, 0f));
		// The FOV narrows as the distance moves away from 15 m: at 20 m it is 17 - 5/2.3, about
		// 14.8.
		float distance = Vector3.Distance(renderCam.transform.position, targetPos)-15f;
		renderCam.fov = 17f-Mathf.Abs(distance)/2.3f;
		renderCam.Render();
		TweenColor.Begin(NGUIhooks.SP.photoFlash.gameObject, 0.1f, new Color(1f, 1f, 1f, 1f));
		yield return new WaitForSeconds(0.1f);
		TweenColor.Begin(NGUIhooks.SP.photoFlash.gameObject, 0.1f, new Color(1f, 1f, 1f, 0f));
		yield return new WaitForSeconds(0.1f);
		// Speed is read after the 0.2 s flash; 100 km/h or less gets the too-slow message.
		flashedSpeed = player.GetComponent<Car>().GetCarSpeed();
		if (flashedSpeed <= 100f) {
			NGUIhooks.SP.SetCenterText("You got caught driving too slow at " + flashedSpeed.ToString("N0") + " km/h!");
		} else {
			NGUIhooks.SP.SetCenterText("You got caught speeding at " + flashedSpeed.ToString("N0") + " km/h!");
		}
		Achievements.SP.AchieveGetSpeedcam(flashedSpeed);
		NGUIhooks.SP.photoTexture.enabled = true;
	}
}
