/*
 * The player car's controller. Awake gives the car the look picked in the menu; Start fills the
 * nitro gauge from the car's nitro level. From RaceStarted until DidFinish, FixedUpdate drives the
 * rigidbody from CarInput: throttle up to the top speed, steering by the handling level, with the
 * sideways slip kept as a drift, nitro and a perfect start pushing harder. Drifts and jumps earn
 * points that are paid once they end.
 */
using UnityEngine;
using System.Collections.Generic;

public class Car : MonoBehaviour
{
	public static Car SP;
	
	/// <summary>
	/// True for the first 2 s of a race whose throttle was first pressed 1.5 to 1.0 s before it
	/// started and held since.
	/// </summary>
	public bool superStart;
	
	CarInput carInput;
	CarStats stats;
	Transform[] wheels;
	int[] skidIndex;
	Skidmarks skidmarks;
	
	float raceStart = -1;
	float throttleStart = -1;
	bool finished;
	bool grounded;
	RaycastHit groundHit;
	
	bool drifting;
	float driftPoints;
	float driftStopped;
	float airPoints;
	
	void Awake()
	{
		SP = this;
		carInput = GetComponent<CarInput>();
		stats = MainMenuCarSpawner.selectedCarStat;
		MainMenuCarSpawner.SetCarColor(transform, MainMenuCarSpawner.selectedColor);
		MainMenuCarSpawner.CheckCarUpgrades(gameObject, stats);
		MainMenuCarSpawner.SetNumberPlate(transform, PlayerPrefs.GetString("playerName", "Player"));
		if(PerformanceSettings.IsLowEndDevice())
			MainMenuCarSpawner.SetCarQuality(transform);
		
		List<Transform> found = new List<Transform>();
		foreach(Transform t in GetComponentsInChildren<Transform>())
		{
			if(t.name.StartsWith("Wheel"))
				found.Add(t);
		}
		wheels = found.ToArray();
		skidIndex = new int[wheels.Length];
	}
	
	void Start()
	{
		GameGUI.SP.boostMax = stats.minNitro * 100f / 9f;
		GameGUI.SP.boostLeft = GameGUI.SP.boostMax;
		NGUIhooks.SP.SetMaxNitro(stats.minNitro);
		skidmarks = (Skidmarks)FindObjectOfType(typeof(Skidmarks));
	}
	
	public void RaceStarted()
	{
		raceStart = Time.time;
		float early = Time.time - throttleStart;
		superStart = throttleStart >= 0 && early >= 1.0f && early <= 1.5f;
	}
	
	bool Driving()
	{
		return raceStart >= 0 && !finished;
	}
	
	public bool IsBoosting()
	{
		return Driving() && carInput.GetSpeedBoost();
	}
	
	/// <summary>
	/// In km/h.
	/// </summary>
	public float GetCarSpeed()
	{
		return rigidbody.velocity.magnitude * 3.6f;
	}
	
	/// <summary>
	/// In km/h: the base plus the multiplier per top speed level, a quarter more with nitro.
	/// </summary>
	float TopSpeed()
	{
		float top = Unlocks.topSpeedBaseModified + Unlocks.topSpeedBaseMultiplier * stats.minTopspeed;
		if(IsBoosting())
			top *= 1.25f;
		return top;
	}
	
	void Update()
	{
		if(raceStart < 0)
		{
			// The throttle has to stay pressed from its first press on.
			if(carInput.GetThrottle() <= 0)
				throttleStart = -1;
			else if(throttleStart < 0)
				throttleStart = Time.time;
		}
		else if(superStart && Time.time - raceStart > 2)
		{
			superStart = false;
		}
		NGUIhooks.SP.SetSpeed((int)GetCarSpeed() + " KM/H");
	}
	
	void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;
		grounded = Physics.Raycast(transform.position + Vector3.up * 0.5f, -Vector3.up, out groundHit, 1.5f);
		Vector3 velocity = rigidbody.velocity;
		
		if(finished)
		{
			rigidbody.velocity = velocity * Mathf.Clamp01(1 - 2 * dt);
			return;
		}
		if(!Driving())
			return;
		
		if(grounded)
		{
			float forwardSpeed = Vector3.Dot(velocity, transform.forward);
			float throttle = carInput.GetThrottle();
			float top = TopSpeed() / 3.6f;
			float accel = 4 + stats.minAccel;
			if(throttle > 0 && forwardSpeed < top || throttle < 0 && forwardSpeed > -top * 0.3f)
				rigidbody.AddForce(transform.forward * throttle * accel, ForceMode.Acceleration);
			if(IsBoosting() && forwardSpeed < top)
				rigidbody.AddForce(transform.forward * 8, ForceMode.Acceleration);
			if(superStart)
				rigidbody.AddForce(transform.forward * 6, ForceMode.Acceleration);
			
			// Steering turns the heading; the sideways part of the velocity dies away by the grip.
			float turn = carInput.GetSteering() * (50 + stats.minHandling * 6) * Mathf.Clamp01(Mathf.Abs(forwardSpeed) / 5f) * Mathf.Sign(forwardSpeed);
			transform.Rotate(0, turn * dt, 0);
			Vector3 side = transform.right * Vector3.Dot(rigidbody.velocity, transform.right);
			rigidbody.velocity -= side * Mathf.Clamp01((1.5f + stats.minHandling * 0.25f) * dt);
		}
		UpdateDrift(velocity, dt);
		UpdateAirtime(dt);
	}
	
	void UpdateDrift(Vector3 velocity, float dt)
	{
		// Off the heading the car drives along: backwards when reversing.
		Vector3 flat = new Vector3(velocity.x, 0, velocity.z);
		Vector3 heading = Vector3.Dot(velocity, transform.forward) < 0 ? -transform.forward : transform.forward;
		bool sliding = grounded && GetCarSpeed() > 30 && Vector3.Angle(flat, heading) > 15;
		if(sliding)
		{
			if(!drifting)
				driftPoints = 0;
			drifting = true;
			driftStopped = Time.time;
			driftPoints += GetCarSpeed() * dt;
			NGUIhooks.SP.driftMessageTween.SetText("Drift " + (int)driftPoints);
			for(int i = 0; i < wheels.Length && skidmarks; i++)
			{
				Vector3 pos = new Vector3(wheels[i].position.x, groundHit.point.y, wheels[i].position.z);
				skidIndex[i] = skidmarks.AddSkidMark(pos, groundHit.normal, 1, skidIndex[i]);
			}
			return;
		}
		for(int i = 0; i < skidIndex.Length; i++)
			skidIndex[i] = -1;
		if(drifting && Time.time - driftStopped > Unlocks.skidGraceTime)
			EndDrift();
	}
	
	void EndDrift()
	{
		drifting = false;
		NGUIhooks.SP.driftMessageTween.Stop();
		GameGUI.SP.AddCreditsBonus((int)driftPoints);
		Achievements.SP.CheckDrift((int)driftPoints);
	}
	
	void UpdateAirtime(float dt)
	{
		if(!grounded)
		{
			airPoints += dt * 100;
			NGUIhooks.SP.driftMessageTween.SetText("Airtime " + (int)airPoints);
		}
		else if(airPoints > 0)
		{
			NGUIhooks.SP.driftMessageTween.Stop();
			GameGUI.SP.AddCreditsBonus((int)airPoints);
			Achievements.SP.CheckAirTime((int)airPoints);
			airPoints = 0;
		}
	}
	
	public void HitTrackEdge()
	{
		rigidbody.velocity *= 0.7f;
		if(drifting)
		{
			drifting = false;
			NGUIhooks.SP.driftMessageTween.Failed();
		}
	}
	
	public void RespawnCar()
	{
		drifting = false;
		airPoints = 0;
		superStart = false;
		NGUIhooks.SP.driftMessageTween.Stop();
	}
	
	/// <summary>
	/// Puts each wheel's lowest point on the ground below it.
	/// </summary>
	public void CorrectWheelHeight()
	{
		foreach(Transform wheel in wheels)
		{
			RaycastHit hit;
			Renderer rend = wheel.GetComponentInChildren<Renderer>();
			if(rend && Physics.Raycast(wheel.position + Vector3.up * 0.5f, -Vector3.up, out hit, 3))
				wheel.position += new Vector3(0, hit.point.y - rend.bounds.min.y, 0);
		}
	}
	
	public void DidFinish()
	{
		if(drifting)
			EndDrift();
		finished = true;
	}
}
