/*
 * Respawns any player car whose root enters this trigger, unless CrashController disables terrain
 * reset.
 */
using UnityEngine;

public class DeathTrigger : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		PlayerCar car = other.transform.root.GetComponent<PlayerCar>();
		
		if (car != null && !CrashController.SP.disableTerrainReset)
		{
			car.RespawnCar();	
		}
	}
}
