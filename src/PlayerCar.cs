/*
 * Tracks the player car's progress round the track. Trigger contacts feed checkpoints and
 * waypoints. Waypoints drive the wrong-way test, the finish check, the respawn spot and the time
 * gap to the ghost car. Checkpoints report that gap to the GUI and to analytics. Only the
 * controllable instance becomes the static SP, and the R and C keys respawn the car or switch the
 * camera while a race is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerCar : MonoBehaviour
{
	public static PlayerCar SP;
	private bool wrongWay;
	private Waypoint lastWaypoint;
	private float wrongWayStarted = -999f;
	private Vector3 lastWaypointPos = Vector3.zero;
	/// <summary>
	/// Holds the Time.time of each waypoint's first pass; the count drives the finish rule and the
	/// values drive the ghost gap.
	/// </summary>
	private Dictionary<Waypoint, float> passedWPs = new Dictionary<Waypoint, float>();
	private List<GameObject> passedCheckpoints = new List<GameObject>();
	private RecordCar record;
	private CarInput carInput;
	private Car car;
	public bool isNotControllable;
	/// <summary>
	/// The ghost's recorded value minus this car's time at a shared waypoint; it keeps its old
	/// value until a new match is found.
	/// </summary>
	private float wpDiff;

	private void Awake()
	{
		if (!this.isNotControllable)
		{
			PlayerCar.SP = this;
		}
		this.wrongWay = false;
		this.record = base.GetComponent<RecordCar>();
		this.car = base.GetComponent<Car>();
		this.carInput = base.GetComponent<CarInput>();
		if (GameSettings.reverseMode)
		{
			// Reverse mode turns the car round, then moves it 6 units back along its new facing.
			base.transform.localEulerAngles += new Vector3(0f, 180f, 0f);
			base.transform.position -= base.transform.forward * 6f;
		}
		this.lastWaypointPos = base.transform.position;
		if (!PerformanceSettings.IsSuperHighEndDevice())
		{
			UnityEngine.Object.Destroy(base.transform.FindChild("Blob Shadow Controller").gameObject);
		}
	}

	public void RaceStarted()
	{
		this.car.RaceStarted();
	}

	private void Update()
	{
		if (!this.isNotControllable && !GameGUI.SP.HaveFinished() && GameGUI.SP.raceStarted)
		{
			if (Input.GetKeyDown(KeyCode.R))
			{
				this.RespawnCar();
			}
			if (Input.GetKeyDown(KeyCode.C))
			{
				NGUIhooks.SP.ChangeCamera();
			}
		}
		if (this.lastWaypoint != null)
		{
			// A negative z means the last waypoint's forward vector points behind the car, so the
			// car faces against the track; the start time is stamped only on the change into wrong
			// way.
			if (base.transform.InverseTransformDirection(this.lastWaypoint.forward).z < 0f)
			{
				if (!this.wrongWay)
				{
					this.wrongWayStarted = Time.time;
					this.wrongWay = true;
				}
			}
			else
			{
				this.wrongWay = false;
			}
		}
		NGUIhooks.SP.SetWrongWay(this.GoingWrongWay());
	}

	public void PlayRecord()
	{
		// The flag is set first so the R and C keys stop acting, then RecordCar.SP's clip is
		// replayed on this transform.
		this.isNotControllable = true;
		RecordCar.SP.ReadInput();
		RecordCar.SP.PlayClipOnTransform(base.transform, false);
	}

	public bool GoingWrongWay()
	{
		// The warning needs 3 s of continuous wrong way: turned at t = 20, this becomes true only
		// after t = 23.
		return this.wrongWay && this.wrongWayStarted < Time.time - 3f;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Checkpoint")
		{
			this.PassedCheckpoint(other.gameObject);
		}
		else
		{
			Waypoint waypoint = other.GetComponent<Waypoint>();
			if (waypoint != null && (this.lastWaypoint == null || waypoint != this.lastWaypoint))
			{
				this.NewWaypoint(waypoint);
			}
		}
	}

	private void PassedCheckpoint(GameObject checkpoint)
	{
		// Contacts in the first 5 s after level load are ignored.
		if (Time.timeSinceLevelLoad <= 5f)
		{
			return;
		}
		if (!this.passedCheckpoints.Contains(checkpoint) && !GameGUI.SP.HaveFinished())
		{
			this.passedCheckpoints.Add(checkpoint);
			// The car counts as ahead if the ghost has not yet passed this checkpoint.
			bool aheadOfGhost = !GhostCar.SP.HasCheckpoint(checkpoint);
			// Finish checkpoints skip the GUI split but are still logged, with checkpointnr as the
			// count including this one.
			if (!checkpoint.name.Contains("Finish"))
			{
				GameGUI.SP.PassedCheckpoint(aheadOfGhost, this.wpDiff);
			}
			Dictionary<string, string> customData = new Dictionary<string, string>
			{
				{
					"track",
					Unlocks.GetCurrentSceneIdentifier()
				},
				{
					"checkpointnr",
					this.passedCheckpoints.Count.ToString()
				},
				{
					"car",
					MainMenuCarSpawner.selectedCarStat.title
				},
				{
					"car_nitro",
					MainMenuCarSpawner.selectedCarStat.minNitro.ToString()
				},
				{
					"car_speed",
					MainMenuCarSpawner.selectedCarStat.minTopspeed.ToString()
				},
				{
					"car_acceleration",
					MainMenuCarSpawner.selectedCarStat.minAccel.ToString()
				},
				{
					"car_handling",
					MainMenuCarSpawner.selectedCarStat.minHandling.ToString()
				}
			};
			MINEVELAnalyticsLayer.TrackEvent("Game_track_checkpoint", customData);
		}
	}

	private void NewWaypoint(Waypoint wp)
	{
		// Waypoints reached while going the wrong way are not recorded, except the finish.
		if (this.GoingWrongWay() && !wp.isFinish)
		{
			return;
		}
		if (this.passedWPs.ContainsKey(wp) && !wp.isFinish)
		{
			return;
		}
		if (!this.passedWPs.ContainsKey(wp))
		{
			this.passedWPs.Add(wp, Time.time);
		}
		// The finish counts only after another waypoint was reached and at least 80% of all
		// waypoints in the scene were passed: with 50 waypoints, 40 are needed.
		if (this.lastWaypoint != null && wp.isFinish)
		{
			UnityEngine.Object[] waypoints = UnityEngine.Object.FindObjectsOfType(typeof(Waypoint));
			if (this.passedWPs.Count >= waypoints.Length * 0.8f)
			{
				GameGUI.SP.Finished();
			}
		}
		this.lastWaypoint = wp;
		// The car's position at this moment supplies the height used when respawning.
		this.lastWaypointPos = base.transform.position;
		this.CalculateWPProgress();
	}

	private void CalculateWPProgress()
	{
		// Skipped for the first 5 s of Time.time, or when there is no ghost.
		if (Time.time < 5f || GhostCar.SP == null)
		{
			return;
		}
		// With more waypoints than the ghost, compare at the ghost's latest waypoint; otherwise
		// compare at ours. Example: ghost 42.0 and ours 40.5 give wpDiff 1.5.
		if (this.passedWPs.Count > GhostCar.SP.waypoints.Count)
		{
			if (GhostCar.SP.lastWP == null)
			{
				return;
			}
			foreach (KeyValuePair<Waypoint, float> passed in this.passedWPs)
			{
				if (passed.Key == GhostCar.SP.lastWP)
				{
					this.wpDiff = GhostCar.SP.waypoints[GhostCar.SP.lastWP] - passed.Value;
				}
			}
		}
		else
		{
			if (this.lastWaypoint == null)
			{
				return;
			}
			foreach (KeyValuePair<Waypoint, float> ghostPassed in GhostCar.SP.waypoints)
			{
				if (this.lastWaypoint == ghostPassed.Key)
				{
					this.wpDiff = ghostPassed.Value - this.passedWPs[this.lastWaypoint];
				}
			}
		}
	}

	public void RespawnCar()
	{
		if (this.lastWaypoint == null)
		{
			return;
		}
		if (!GameGUI.SP.raceStarted)
		{
			return;
		}
		Dictionary<string, string> customData = new Dictionary<string, string>
		{
			{
				"track",
				Unlocks.GetCurrentSceneIdentifier()
			},
			{
				"position",
				base.transform.position.ToString()
			},
			{
				"tracktime",
				GameGUI.SP.raceTime.ToString()
			}
		};
		MINEVELAnalyticsLayer.TrackEvent("Game_Car_resets", customData);
		// Clears the pickup message, except Toilet messages.
		NGUIhooks.SP.pickupMessageTween.Stop(false);
		this.carInput.DidResetCar();
		// Uses the waypoint's x and z but the height the car had when it reached that waypoint,
		// and the waypoint's rotation.
		base.transform.position = new Vector3(this.lastWaypoint.transform.position.x, this.lastWaypointPos.y, this.lastWaypoint.transform.position.z);
		base.transform.rotation = this.lastWaypoint.transform.rotation;
		// Velocities are cleared after the move so the car carries no momentum into the new spot.
		base.rigidbody.velocity = Vector3.zero;
		base.rigidbody.angularVelocity = Vector3.zero;
		base.GetComponent<Car>().RespawnCar();
	}
}
