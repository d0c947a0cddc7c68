/*
 * Spins a menu car about its up axis and mirrors each turn onto the MainMenuCarSpawner rotator
 * with the same ID; a flick from AddForce decays, otherwise the car drifts slowly.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {

	private float lastSide = 1f;
	private float force = 0f;
	public int ID = 0;

	private void Update () {
		if (force != 0f) {
			// Decays by deltaTime+0.01 of itself per frame, is capped at ±500, and stops below 10.
			force = Mathf.Lerp(force, 0f, Time.deltaTime+0.01f);
			force = Mathf.Clamp(force, -500f, 500f);
			transform.RotateAroundLocal(Vector3.up, Time.deltaTime*force*0.02f);
			MainMenuCarSpawner.SP.rotators[ID].RotateAroundLocal(Vector3.up, Time.deltaTime*force*0.02f);
			if (Mathf.Abs(force) <= 10f) {
				force = 0f;
			}
		} else {
			if (MainMenu.SP.carRotateTarget == null) {
				transform.RotateAroundLocal(Vector3.up, Time.deltaTime*0.5f*lastSide);
				MainMenuCarSpawner.SP.rotators[ID].RotateAroundLocal(Vector3.up, Time.deltaTime*0.5f*lastSide);
			}
		}
	}

	public void AddForce(float addforce) {
		force -= addforce;
		if (force < 0f) {
			// lastSide keeps the sign of the resulting force for the idle drift.
			lastSide = -1f;
		} else {
			lastSide = 1f;
		}
	}
}
