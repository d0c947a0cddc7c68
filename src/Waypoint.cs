/*
 * A trigger marker along the track. PlayerCar and GhostCar read its heading through forward, and
 * isFinish marks the finish line.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	public bool isFinish;
	
	public Vector3 forward
	{
		get { return transform.forward; }
	}
}
