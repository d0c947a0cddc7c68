/*
 * Loads a per-level recording of position and rotation curves and replays it on a translucent copy
 * of the car, time-scaled so that the copy finishes at a goal time. Start waits two frames and
 * then runs PreloadGhost, which builds the ghost far below the player car. SetupGhostCar later
 * moves the ghost to the car and calls ReadInput, which fills the curves, ghostGoalTime and
 * ghostScale. It then calls PlayClipOnTransform, which starts the replay. From then on, every
 * FixedUpdate calls MoveGhost, which samples the curves at the scaled race time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class RecordCar : MonoBehaviour {

	public static RecordCar SP;

	private void Awake() {
		SP = this;
	}

	public Transform ghostPrefab;
	private Transform target;

	private AnimationCurve[] posCurves;
	private AnimationCurve[] rotCurves;
	private AnimationCurve[] loadedposCurves;
	private AnimationCurve[] loadedrotCurves;
	private bool controlCar = false;
	private bool replayMyCar = false;
	private Transform controlRoot;
	private List<Transform> ghostWheels = new List<Transform>();

	private float startTime;

	/// <summary>
	/// PreloadGhost reads PlayerCar.SP, so it is deferred by two frames, until after other objects'
	/// first Start calls.
	/// </summary>
	IEnumerator Start() {
		yield return 0;
		yield return 0;
		PreloadGhost();
	}

	private void SetLayerRecursively(GameObject obj, int newLayer) {
		obj.layer = newLayer;
		foreach (Transform child in obj.transform) {
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}

	void PreloadGhost() {
		// Spawned 100 units below the player car so that it stays out of view until SetupGhostCar
		// moves it.
		target = (Transform)Instantiate(ghostPrefab, PlayerCar.SP.transform.position + new Vector3(0, -100f, 0), PlayerCar.SP.transform.rotation);
		SetLayerRecursively(target.gameObject, LayerMask.NameToLayer("SpeedLight"));
		Collider gCol = target.GetComponentInChildren<Collider>();
		// The collider becomes a trigger with a kinematic, gravity-free rigidbody, so the ghost
		// moves only by script and passes through other objects.
		gCol.gameObject.AddComponent<GhostCar>();
		gCol.isTrigger = true;
		Rigidbody gRigid = gCol.gameObject.AddComponent<Rigidbody>();
		gRigid.isKinematic = true;
		gRigid.useGravity = false;
		MainMenuCarSpawner.RemoveNumberPlateTextMeshes(target);
		// Every material gets an additive shader with no texture and a low-alpha tint, which makes
		// the body translucent; the interior, hood and plate renderers are hidden.
		Shader shdr = Shader.Find("Mobile/Particles/Additive Culled");
		Renderer[] rendes = target.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in rendes) {
			r.material.shader = shdr;
			r.material.mainTexture = null;
			r.material.SetColor("_TintColor", new Color(0.44f, 0.57f, 0.65f, 0.075f));
			if (r.name == "Interior") {
				r.enabled = false;
			}
			if (r.name == "Hood") {
				r.enabled = false;
			}
			if (r.name == "BackNumberplate") {
				r.enabled = false;
			}
			if (r.name == "FrontNumberplate") {
				r.enabled = false;
			}
		}

		// The grandparent transform of each wheel renderer is stored; HeightFix uses only the
		// first entry.
		ghostWheels = new List<Transform>();
		foreach (Renderer r in target.GetComponentsInChildren<Renderer>()) {
			if (r.name.Contains("Wheel")) {
				ghostWheels.Add(r.transform.parent.parent);
			}
		}
	}

	/// <summary>
	/// Needs PreloadGhost to have run, because target is set there. The position copied from the
	/// player car is then replaced by the recording's first sample.
	/// </summary>
	public void SetupGhostCar() {
		target.position = PlayerCar.SP.transform.position;
		target.rotation = PlayerCar.SP.transform.rotation;
		ReadInput();
		PlayClipOnTransform(target, true);
	}

	/// <summary>
	/// Casts a ray down from 0.5 above the ghost's root and moves every direct child of the root by
	/// the gap between the first wheel's lowest bound and the hit point. For example, a wheel
	/// bottom 0.3 above the ground moves the children down by 0.3.
	/// </summary>
	void HeightFix() {
		Transform ghostRoot = ghostWheels[0].root;
		Renderer wheelRenderer = ghostWheels[0].GetComponentInChildren<Renderer>();
		RaycastHit hit;
		Physics.Raycast(ghostRoot.position + new Vector3(0f, 0.5f, 0f), -Vector3.up, out hit);
		float wheelGap = wheelRenderer.bounds.min.y - hit.point.y;
		
		foreach (Transform child in ghostRoot) {
			child.position += new Vector3(0f, -wheelGap, 0f);
		}
	}

	private float ghostScale = 1f;

	public void FixedUpdate() {
		MoveGhost();
	}

	public void MoveGhost() {
		if (controlCar) {
			if (loadedposCurves != null) {
				// With a 60 s recording and a 50 s goal, ghostScale is 1.2, so 10 s of race reads
				// the curves at 12 s and the ghost reaches the end at 50 s.
				float time = GameGUI.SP.raceTime;
				time *= ghostScale;
					
				// When replaying the player's own car, unscaled time since PlayClipOnTransform is
				// used instead.
				if (replayMyCar) {
					time = Time.time-startTime;
				}

				float relTime = ghostGoalTime-(Time.time-startTime);

				//blend
				float blend = Time.deltaTime*5f;
				// Before the last 10 s before the goal time, the position eases by deltaTime*5
				// each step. After that the blend grows: with 5 s left it is 1.2 - 0.5 = 0.7, and
				// from 2 s left it clamps to 1, so the car sits exactly on the curve. Rotation
				// below is not blended.
				if (relTime <= 10) {
					blend = Mathf.Clamp(1.2f - relTime/10f, Time.deltaTime*5f, 1f);
				}
				controlRoot.position = Vector3.Lerp(controlRoot.position, new Vector3(loadedposCurves[0].Evaluate(time), loadedposCurves[1].Evaluate(time), loadedposCurves[2].Evaluate(time)), blend);
				controlRoot.rotation = new Quaternion(loadedrotCurves[0].Evaluate(time), loadedrotCurves[1].Evaluate(time), loadedrotCurves[2].Evaluate(time), loadedrotCurves[3].Evaluate(time));
			}
		}
	}

	/// <summary>
	/// Takes over tran, so that MoveGhost drives it from the loaded curves. Passing isGhost as
	/// false selects real-time playback.
	/// </summary>
	public void PlayClipOnTransform(Transform tran, bool isGhost) {
		if (loadedposCurves[0].length == 0) {
			Debug.LogWarning("No recording");
			return;
		}
		replayMyCar = !isGhost;
		startTime = Time.time;
		controlRoot = tran;
		controlCar = true;
		float time = 0f;
		tran.position = new Vector3(loadedposCurves[0].Evaluate(time),loadedposCurves[1].Evaluate(time),loadedposCurves[2].Evaluate(time));
		HeightFix();
	}

	/// <summary>
	/// Parses the Resources text asset named ghost_ plus the scene identifier. The first line is
	/// skipped. Then seven runs of time#value lines, each closed by a marker line (Y, Z, 0, 1, 2,
	/// 3, E), fill the position x, y, z and rotation x, y, z, w curves in that order. If the asset
	/// is absent, the curves stay empty.
	/// </summary>
	public void ReadInput() {
		loadedposCurves = new AnimationCurve[3];
		loadedposCurves[0] = new AnimationCurve();
		loadedposCurves[1] = new AnimationCurve();
		loadedposCurves[2] = new AnimationCurve();
		loadedrotCurves = new AnimationCurve[4];
		loadedrotCurves[0] = new AnimationCurve();
		loadedrotCurves[1] = new AnimationCurve();
		loadedrotCurves[2] = new AnimationCurve();
		loadedrotCurves[3] = new AnimationCurve();

		string path = "ghost_" + Unlocks.GetCurrentSceneIdentifier();
		TextAsset ta = (TextAsset)Resources.Load(path, typeof(TextAsset));
		if (ta == null) {
			Debug.LogError("No ghost file for level: " + path);
			return;
		}
		string[] lines = ta.text.Split("\n"[0]);
		int lineCounter = 1;
		string line = lines[lineCounter++];
		
		while (line != "Y") {
			string[] split = line.Split("#"[0]);
			loadedposCurves[0].AddKey(float.Parse(split[0], CultureInfo.InvariantCulture), float.Parse(split[1], CultureInfo.InvariantCulture));
			line = lines[lineCounter++];
		}

		line = lines[lineCounter++];
		
		while (line != "Z") {
			string[] split = line.Split("#"[0]);
			loadedposCurves[1].AddKey(float.Parse(split[0], CultureInfo.InvariantCulture), float.Parse(split[1], CultureInfo.InvariantCulture));
			line = lines[lineCounter++];
		}
		
		line = lines[lineCounter++];
		
		while (line != "0") {
			string[] split = line.Split("#"[0]);
			loadedposCurves[2].AddKey(float.Parse(split[0], CultureInfo.InvariantCulture), float.Parse(split[1], CultureInfo.InvariantCulture));
			line = lines[lineCounter++];
		}
		
		line = lines[lineCounter++];
		
		while (line != "1") {
			string[] split = line.Split("#"[0]);
			loadedrotCurves[0].AddKey(float.Parse(split[0], CultureInfo.InvariantCulture), float.Parse(split[1], CultureInfo.InvariantCulture));
			line = lines[lineCounter++];
		}
		
		line = lines[lineCounter++];
		
		while (line != "2") {
			string[] split = line.Split("#"[0]);
			loadedrotCurves[1].AddKey(float.Parse(split[0], CultureInfo.InvariantCulture), float.Parse(split[1], CultureInfo.InvariantCulture));
			line = lines[lineCounter++];
		}
		
		line = lines[lineCounter++];
		
		while (line != "3") {
			string[] split = line.Split("#"[0]);
			loadedrotCurves[2].AddKey(float.Parse(split[0], CultureInfo.InvariantCulture), float.Parse(split[1], CultureInfo.InvariantCulture));
			line = lines[lineCounter++];
		}
		
		line = lines[lineCounter++];
		
		while (line != "E") {
			string[] split = line.Split("#"[0]);
			loadedrotCurves[3].AddKey(float.Parse(split[0], CultureInfo.InvariantCulture), float.Parse(split[1], CultureInfo.InvariantCulture));
			line = lines[lineCounter++];
		}

		//GOAL TIME!
		TrackData currentLevel = Unlocks.GetCurrentTrack();
		Unlocks.Medals myMedal = Unlocks.GetMedalForLevel(currentLevel.ID);
		Unlocks.Medals goalMedal = Unlocks.Medals.Gold;
		if (myMedal == Unlocks.Medals.None) {
			goalMedal = Unlocks.Medals.Bronze;
		} else if (myMedal == Unlocks.Medals.Bronze) {
			goalMedal = Unlocks.Medals.Silver;
		}
		ghostGoalTime = Unlocks.GetTimeFor(currentLevel, goalMedal);
		if (myMedal == Unlocks.Medals.Gold) { //inject better time if available
			float myBestTime = Unlocks.GetBestTimeForLevel(currentLevel);
			if (myBestTime < ghostGoalTime) {
				ghostGoalTime = myBestTime;
			}
		}
		// The time of the last x-position key is taken as the recording's length.
		float recordingLength = loadedposCurves[0].keys[loadedposCurves[0].length-1].time;

		//challenge time injection
		if (Unlocks.GetCurrentTrack().legacyHighscoreID != MINEVELSocialPlugins.challengeTrack0Format) {
			MINEVELSocialPlugins.challengeTrack0Format = -1;
		}
		if (MINEVELSocialPlugins.challengeTrack0Format == currentLevel.legacyHighscoreID) {
			ghostGoalTime = MINEVELSocialPlugins.challengeTime;
			Debug.Log("Challenge started ingame: " + ghostGoalTime);
		}
		//player scaling
		ghostScale = recordingLength / ghostGoalTime;
	}
	float ghostGoalTime;
}
