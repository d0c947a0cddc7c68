/*
 * Handles the car's collisions after the first 3 seconds and before the race finishes. Touching
 * terrain respawns the car. Other hits play a crash sound scaled by impact. Side contacts with
 * Edge-layer colliders push the car back and spawn particles. The first hit on each toilet mesh
 * shows a running count.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrashController : MonoBehaviour {
	public SoundController sound;
	public static CrashController SP;
	public Transform particles;
	public bool disableTerrainReset = false;
	private int edgeLayer;
	public List<Collider> toiletsHit = new List<Collider>();

	void Awake() 
	{
		SP = this;
		sound = transform.root.GetComponent< SoundController >();
		edgeLayer = LayerMask.NameToLayer("Edge");
	}
	
	void OnCollisionEnter(Collision collInfo)
	{
		if(Time.time < 3)
			return;

		if (GameGUI.SP.HaveFinished())
            return;

        if (enabled && collInfo.contacts.Length > 0) {
			if(!disableTerrainReset && collInfo.collider.name == "Terrain")
			{
				PlayerCar.SP.RespawnCar();
				return;
			}
			
			if( collInfo.contacts[0].thisCollider.name.Contains("disc") )
				return;
			
			// Example: a relative speed of 10 gives 0.8. A head-on hit (dot product 1) keeps it at
			// 0.8, while a grazing hit (dot product 0) scales it by 0.3 to 0.24. The final value
			// maps to 0.5–1, so 0.24 becomes 0.62.
			float forceMagnitude = Mathf.Clamp01(collInfo.relativeVelocity.magnitude*0.08f);
			forceMagnitude *= Mathf.Clamp01(0.3f + Mathf.Abs(Vector3.Dot(collInfo.relativeVelocity.normalized, collInfo.contacts[0].normal)));
			
			forceMagnitude = forceMagnitude*0.5f + 0.5f;
			StartCoroutine(sound.Crash(forceMagnitude));
            
			bool edgeHit = false;
            for (int i = 0; i < collInfo.contacts.Length; i++)
            {
                ContactPoint contact = collInfo.contacts[i];
                
				if(contact.otherCollider.gameObject.layer == edgeLayer)
				{
					if(rigidbody.velocity.magnitude > 2)
					{
						// Contacts whose normal leans up or down by 0.1 or more are skipped,
						// leaving only side hits on the edge.
						if(contact.normal.y > 0.1f)
							continue;
						if(contact.normal.y <= -0.1f)
							continue;
						
						
						
						// The impulse along the contact normal is 50 times the car's speed, so
						// faster hits bounce harder.
						float magnitude = transform.root.rigidbody.velocity.magnitude * 50;
						transform.root.rigidbody.AddForce(contact.normal * magnitude, ForceMode.Impulse);
						
						edgeHit = true;
						
						Quaternion newqt = Quaternion.FromToRotation( Vector3.up, contact.normal);
						Instantiate(particles, contact.point, newqt);
					}
				}
            }
			
			if(edgeHit)
			{
				Car.SP.HitTrackEdge();
			}
			
			// Recording each toilet collider counts it only once, however often it is hit.
			if(collInfo.collider.name == "ToiletMesh" && !toiletsHit.Contains(collInfo.collider))
			{
				NGUIhooks.SP.pickupMessageTween.SetText( "" 
				                                        + (PickupMessageTween.pickupCounter + 1) + " Toilet" + (PickupMessageTween.pickupCounter>0?"s":"") + " down!", 1 );
				toiletsHit.Add(collInfo.collider);
			}
        }
    }
}
