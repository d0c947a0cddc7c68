/*
 * Tracks the ghost car's progress. Triggers tagged Checkpoint are collected once each for
 * HasCheckpoint queries. Other triggers that carry a Waypoint update lastWP and store the time
 * each was first reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class GhostCar : MonoBehaviour
{
	public Dictionary<Waypoint, float> waypoints = new Dictionary<Waypoint, float>();
	public Waypoint lastWP;
	public static GhostCar SP;
	
	List<GameObject> passedCheckpoints = new List<GameObject>();
	
	void Awake()
	{
		SP = this;
		gameObject.layer = LayerMask.NameToLayer("GhostCar");
		// GameGUI.SP must already be set when this Awake runs.
		GameGUI.SP.SetGhostCar(transform);
	}
	
	void OnTriggerEnter(Collider other)
	{
		//Remember each checkpoint the ghost car passes
		if (other.tag == "Checkpoint")
		{
			if (!passedCheckpoints.Contains(other.gameObject))
				passedCheckpoints.Add(other.gameObject);
		}
		
		//Otherwise record the waypoint
		else
		{
			// A tagged checkpoint never reaches this branch, so it is never logged as a waypoint.
			Waypoint wp = other.GetComponent<Waypoint>();
			
			if (wp != null)
			{
				//Remember the last waypoint reached
				lastWP = wp;
				
				//Store the time the waypoint was first reached
				if (!waypoints.ContainsKey(wp))
				{
					waypoints.Add(wp, Time.time);
				}
			}
		}
	}
	
	public bool HasCheckpoint(GameObject checkpoint)
	{
		return passedCheckpoints.Contains(checkpoint);
	}
}
