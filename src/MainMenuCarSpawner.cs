/*
 * Builds the menu's row of selectable cars and keeps each car's colour, upgrade parts, number
 * plate and selection in step with PlayerPrefs. SetupCars runs at most once. It spawns every car
 * with an upside-down, collider-free copy parented under it, then applies upgrades, colour and
 * plates, and blackens locked cars. carColors and carObjects are indexed by car ID, and later
 * calls rely on that. SelectCar must run before UnloadOtherCars.
 */
using UnityEngine;

public class MainMenuCarSpawner : MonoBehaviour
{
	/// <summary>
	/// Must equal the number of palette cases in GetColorByNumber, since random picks and colour
	/// wrapping use it as the bound.
	/// </summary>
	public const int CAR_COLORS = 15;
	
	public static MainMenuCarSpawner SP;
	/// <summary>
	/// Filled by SelectCar; static so other code can read the choice without this instance.
	/// </summary>
	public static CarStats selectedCarStat;
	public static Color selectedColor;
	
	public Transform[] rotators;
	public Transform endWall;
	public Material blackCarMaterial;
	public Transform upgradeParticle;
	public AudioClip upgradeSound;
	public AudioClip upgradeMaxSound;
	
	private int[] carColors;
	private Transform[] carObjects;
	private bool setupRan;
	
	/// <summary>
	/// Car i stands at x = carSpacing * i, so with 15.5 car 3 is at x = 46.5.
	/// </summary>
	public float carSpacing = 15.5f;
	
	void Awake()
	{
		SP = this;
	}
	
	void Start()
	{
		// If settings are not loaded yet, SetupCars has to be called later; the setupRan guard
		// makes any further call return at once.
		if(DaltavikAPI.SP.HasLoadedSettings())
		{
			SetupCars();
		}
	}
	
	public void SetupCars()
	{
		if(setupRan)
			return;
		setupRan = true;
		
		carColors = new int[Unlocks.GetTotalCars()];
		carObjects = new Transform[Unlocks.GetTotalCars()];
		for(int i = 0; i < Unlocks.GetTotalCars(); i++)
		{
			CarStats stat = Unlocks.GetCarStats(i);
			Transform prefab = Resources.Load(stat.prefabName, typeof(Transform)) as Transform;
			Transform car = Instantiate(prefab, new Vector3(carSpacing * i, -0.25f, 0), Quaternion.identity) as Transform;
			// The second instance becomes the copy: it is renamed MirrorRoot, and CleanUpMirror
			// prefixes its children with Mirror_ and strips their colliders.
			Transform mirror = Instantiate(prefab, new Vector3(carSpacing * i, -0.25f, 0), Quaternion.identity) as Transform;
			if(stat.prefabName.Contains("Crashdriver"))
			{
				mirror.position += new Vector3(0, 0.15f, 0);
			}
			mirror.name = "MirrorRoot";
			mirror.gameObject.layer = 0;
			CleanUpMirror(mirror);
			
			car.localEulerAngles = new Vector3(0, 90, 0);
			mirror.localEulerAngles = new Vector3(180, -90, 0);
			mirror.parent = car;
			
			car.gameObject.AddComponent<Rotator>().ID = i;
			carObjects[i] = car;
			// Upgrades are applied after the copy is parented and renamed, because
			// CheckCarUpgrades finds the Mirror_ parts by name.
			CheckCarUpgrades(car.gameObject, stat);
			SetRandomColor(i, car);
			
			// For locked cars, BlackenCar replaces every material on the car and its copy, which
			// also replaces the colour set just above.
			if(!Unlocks.HasUnlockedCar(stat))
			{
				RemoveNumberPlateTextMeshes(car);
				RemoveNumberPlateTextMeshes(mirror);
				BlackenCar(car);
				BlackenCar(mirror);
			}
		}
		SetNumberPlates(PlayerPrefs.GetString("playerName", "Player"));
		
		// The end wall sits 7.5 units past the last rotator, so rotators needs an entry for every
		// car.
		endWall.position = new Vector3(rotators[Unlocks.GetTotalCars() - 1].position.x + 7.5f, endWall.position.y, endWall.position.z);
	}
	
	public Transform GetCarInstantiatedTrans(int i)
	{
		return carObjects[i];
	}
	
	public void SelectCar(int i)
	{
		selectedCarStat = Unlocks.GetCarStats(i);
		selectedColor = GetColorByNumber(carColors[i]);
	}
	
	/// <summary>
	/// Keeps only the car whose index equals selectedCarStat.ID, then asks Unity to unload
	/// unreferenced assets. The destroyed cars stay listed in carObjects.
	/// </summary>
	public void UnloadOtherCars()
	{
		for(int i = 0; i < carObjects.Length; i++)
		{
			if(selectedCarStat.ID != i)
				Destroy(carObjects[i].gameObject);
		}
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// A saved colour overrides the random pick, and the result is always written back. For
	/// example, car 3 with nothing saved might draw 7 and store SelectedCarColor3 = 7, which is
	/// then reused on every later run.
	/// </summary>
	void SetRandomColor(int carNR, Transform car)
	{
		carColors[carNR] = Random.Range(0, CAR_COLORS);
		int savedColor = PlayerPrefs.GetInt("SelectedCarColor" + carNR, -1);
		if(savedColor != -1)
			carColors[carNR] = savedColor;
		PlayerPrefs.SetInt("SelectedCarColor" + carNR, carColors[carNR]);
		SetCarColor(car, GetColorByNumber(carColors[carNR]));
	}
	
	/// <summary>
	/// Rebuilds car i from its prefab and keeps the old car's rotation, colour index, upgrades and
	/// plate text. The copy's yaw is the old yaw minus 180, so at the setup yaw of 90 it gets (180,
	/// -90), as in SetupCars.
	/// </summary>
	public void ReloadCar(int i)
	{
		CarStats stat = Unlocks.GetCarStats(i);
		GameObject oldCar = carObjects[i].gameObject;
		Transform prefab = Resources.Load(stat.prefabName, typeof(Transform)) as Transform;
		Transform car = Instantiate(prefab, new Vector3(carSpacing * i, -0.25f, 0), oldCar.transform.localRotation) as Transform;
		carObjects[i] = car;
		
		Transform mirror = Instantiate(prefab, new Vector3(carSpacing * i, -0.25f, 0), oldCar.transform.localRotation) as Transform;
		mirror.name = "MirrorRoot";
		mirror.gameObject.layer = 0;
		CleanUpMirror(mirror);
		mirror.parent = car;
		mirror.eulerAngles = new Vector3(180, oldCar.transform.localEulerAngles.y - 180, oldCar.transform.localEulerAngles.z);
		
		car.gameObject.AddComponent<Rotator>().ID = i;
		SetCarColor(car, GetColorByNumber(carColors[i]));
		Destroy(oldCar);
		CheckCarUpgrades(car.gameObject, Unlocks.GetCarStats(i));
		SetNumberPlate(car, PlayerPrefs.GetString("playerName", "Player"));
	}
	
	/// <summary>
	/// Works depth-first, so every descendant gets the Mirror_ prefix and loses its collider. The
	/// root keeps the name its caller gave it.
	/// </summary>
	public void CleanUpMirror(Transform mirror)
	{
		if(mirror != null)
		{
			for(int i = 0; i < mirror.childCount; i++)
			{
				Transform child = mirror.GetChild(i);
				CleanUpMirror(child);
				child.name = "Mirror_" + child.name;
				if(child.collider != null)
					Destroy(child.collider);
			}
		}
	}
	
	public void RefreshCarUpgrades(CarStats car)
	{
		CheckCarUpgrades(carObjects[car.ID].gameObject, car);
	}
	
	/// <summary>
	/// A stat counts as maxed once its current value, the min field loaded from PlayerPrefs,
	/// reaches its max. Locked cars count as fully upgraded. A maxed acceleration swaps the hood
	/// for its enhancement. The spoiler shows only at maxed top speed, and maxed handling
	/// broadcasts UpgradeWheel. In scene index 1 the copy's parts are updated too.
	/// </summary>
	public static void CheckCarUpgrades(GameObject carRoot, CarStats carStat)
	{
		bool inMenu = Application.loadedLevel == 1;
		bool accelMaxed = carStat.minAccel >= carStat.maxAccel;
		bool speedMaxed = carStat.minTopspeed >= carStat.maxTopspeed;
		bool handlingMaxed = carStat.minHandling >= carStat.maxHandling;
		if(!Unlocks.HasUnlockedCar(carStat))
		{
			accelMaxed = speedMaxed = handlingMaxed = true;
		}
		
		Transform hood = HWRUtils.FindTransform(carRoot.transform, "Hood");
		Transform hoodEnhancement = HWRUtils.FindTransform(carRoot.transform, "Hood_Enhancement");
		if(hood != null)
			hood.renderer.enabled = !accelMaxed;
		hoodEnhancement.renderer.enabled = accelMaxed;
		if(inMenu)
		{
			hood = HWRUtils.FindTransform(carRoot.transform, "Mirror_Hood");
			hoodEnhancement = HWRUtils.FindTransform(carRoot.transform, "Mirror_Hood_Enhancement");
		}
		if(hood != null)
			hood.renderer.enabled = !accelMaxed;
		hoodEnhancement.renderer.enabled = accelMaxed;
		
		Transform spoiler = HWRUtils.FindTransform(carRoot.transform, "Spoiler");
		spoiler.renderer.enabled = speedMaxed;
		if(inMenu)
		{
			spoiler = HWRUtils.FindTransform(carRoot.transform, "Mirror_Spoiler");
			spoiler.renderer.enabled = speedMaxed;
		}
		
		if(handlingMaxed)
		{
			carRoot.BroadcastMessage("UpgradeWheel");
			if(inMenu)
				HWRUtils.FindTransform(carRoot.transform, "MirrorRoot").BroadcastMessage("UpgradeWheel");
		}
	}
	
	public void BlackenCar(Transform car)
	{
		for(int i = 0; i < car.childCount; i++)
		{
			Transform child = car.GetChild(i);
			BlackenCar(child);
		}
		Renderer rend = car.GetComponent<Renderer>();
		if(rend)
			rend.material = blackCarMaterial;
	}
	
	public int GetCarColorNR(CarStats car)
	{
		return carColors[car.ID];
	}
	
	/// <summary>
	/// Wraps forward: index 14 becomes 15 % 15 = 0. The new index is logged as an analytics event,
	/// then saved and painted.
	/// </summary>
	public void NextCarColor(int carNum)
	{
		carColors[carNum]++;
		carColors[carNum] = carColors[carNum] % CAR_COLORS;
		MINEVELAnalyticsLayer.TrackEvent("Scene_cars_ChangeColor", "NewColor", carColors[carNum].ToString());
		SetCarColor(carNum);
	}
	
	/// <summary>
	/// Wraps backward: index 0 becomes -1, then 15 + -1 = 14.
	/// </summary>
	public void PrevCarColor(int carNum)
	{
		carColors[carNum]--;
		if(carColors[carNum] < 0)
			carColors[carNum] = CAR_COLORS + carColors[carNum];
		carColors[carNum] = carColors[carNum] % CAR_COLORS;
		MINEVELAnalyticsLayer.TrackEvent("Scene_cars_ChangeColor", "NewColor", carColors[carNum].ToString());
		SetCarColor(carNum);
	}
	
	void SetCarColor(int carNum)
	{
		Transform car = carObjects[carNum];
		PlayerPrefs.SetInt("SelectedCarColor" + carNum, carColors[carNum]);
		SetCarColor(car, GetColorByNumber(carColors[carNum]));
	}
	
	/// <summary>
	/// Indices 0 to 14 map to fixed colours. Any other index logs an error and returns white.
	/// </summary>
	public static Color GetColorByNumber(int colorNR)
	{
		switch(colorNR)
		{
			case 0: return ConvertColor(230, 20, 20);
			case 1: return ConvertColor(125, 0, 0);
			case 2: return ConvertColor(255, 90, 0);
			case 3: return ConvertColor(255, 219, 0);
			case 4: return ConvertColor(20, 84, 0);
			case 5: return ConvertColor(40, 185, 0);
			case 6: return ConvertColor(91, 161, 190);
			case 7: return ConvertColor(0, 102, 247);
			case 8: return ConvertColor(0, 21, 76);
			case 9: return ConvertColor(242, 141, 255);
			case 10: return ConvertColor(137, 0, 154);
			case 11: return ConvertColor(225, 225, 225);
			case 12: return ConvertColor(150, 150, 150);
			case 13: return ConvertColor(75, 75, 75);
			case 14: return ConvertColor(0, 0, 0);
		}
		Debug.LogError("INVALID COLOR");
		return new Color(1, 1, 1);
	}
	
	public static Color GetRandomColor()
	{
		return GetColorByNumber(Random.Range(0, CAR_COLORS));
	}
	
	/// <summary>
	/// Scales 0..255 channels to 0..1; for example, 125 becomes about 0.49.
	/// </summary>
	public static Color ConvertColor(int r, int g, int b)
	{
		return new Color(r / 255f, g / 255f, b / 255f);
	}
	
	/// <summary>
	/// Sets _Color only on renderers whose shader is Custom/Car Body or its _FAST variant. All
	/// other renderers keep their look.
	/// </summary>
	public static void SetCarColor(Transform car, Color color)
	{
		for(int i = 0; i < car.childCount; i++)
		{
			Transform child = car.GetChild(i);
			SetCarColor(child, color);
		}
		Renderer rend = car.GetComponent<Renderer>();
		if(rend)
		{
			if(rend.material.shader == Shader.Find("Custom/Car Body") || rend.material.shader == Shader.Find("Custom/Car Body_FAST"))
				rend.material.SetColor("_Color", color);
		}
	}
	
	/// <summary>
	/// SetCarColor accepts both shaders, so colouring still works after this swap.
	/// </summary>
	public static void SetCarQuality(Transform car)
	{
		Renderer[] renderers = car.GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in renderers)
		{
			if(rend.material.shader == Shader.Find("Custom/Car Body"))
				rend.material.shader = Shader.Find("Custom/Car Body_FAST");
		}
	}
	
	/// <summary>
	/// The pitch stays on the audio source, so the max sound that follows also plays at it.
	/// </summary>
	public void UpgradedOnePart()
	{
		audio.pitch = Random.Range(0.95f, 1.05f);
		audio.PlayOneShot(upgradeSound, 1);
	}
	
	/// <summary>
	/// Code S attaches one particle under the rear-right wheel at a fixed local offset, and H
	/// attaches one to each wheel. Any other code attaches one under the front-left wheel at a
	/// fixed local offset.
	/// </summary>
	public void FullyUpgradedPart(CarStats carstat, string code)
	{
		audio.PlayOneShot(upgradeMaxSound, 1);
		int carID = carstat.ID;
		Transform car = carObjects[carID];
		Transform wheelFL = HWRUtils.FindTransform(car, "WheelFL");
		Transform wheelFR = HWRUtils.FindTransform(car, "WheelFR");
		Transform wheelRL = HWRUtils.FindTransform(car, "WheelRL");
		Transform wheelRR = HWRUtils.FindTransform(car, "WheelRR");
		
		if(code == "S")
		{
			Vector3 pos = wheelRR.position;
			Transform particle = Instantiate(upgradeParticle, pos, Quaternion.identity) as Transform;
			particle.parent = wheelRR;
			particle.localRotation = Quaternion.identity;
			particle.localPosition = new Vector3(-0.87f, 1.11f, 0.94f);
		}
		else if(code == "H")
		{
			Transform particleFL = Instantiate(upgradeParticle, wheelFL.position, Quaternion.identity) as Transform;
			Transform particleFR = Instantiate(upgradeParticle, wheelFR.position, Quaternion.identity) as Transform;
			Transform particleRL = Instantiate(upgradeParticle, wheelRL.position, Quaternion.identity) as Transform;
			Transform particleRR = Instantiate(upgradeParticle, wheelRR.position, Quaternion.identity) as Transform;
			particleFL.parent = wheelFL;
			particleFR.parent = wheelFR;
			particleRL.parent = wheelRL;
			particleRR.parent = wheelRR;
		}
		else
		{
			Vector3 pos = wheelFR.position;
			Transform particle = Instantiate(upgradeParticle, pos, Quaternion.identity) as Transform;
			particle.parent = wheelFL;
			particle.localRotation = Quaternion.identity;
			particle.localPosition = new Vector3(-0.41f, 0.8f, -0.9f);
		}
	}
	
	public void SetNumberPlates(string text)
	{
		for(int i = 0; i < carObjects.Length; i++)
		{
			SetNumberPlate(carObjects[i], text);
		}
	}
	
	public static void SetNumberPlate(Transform tran, string text)
	{
		text = text.ToUpper();
		TextMesh[] meshes = tran.GetComponentsInChildren<TextMesh>();
		for(int i = meshes.Length - 1; i >= 0; i--)
		{
			meshes[i].text = text;
		}
	}
	
	/// <summary>
	/// Destroys the whole GameObject that holds each TextMesh, not just the component.
	/// </summary>
	public static void RemoveNumberPlateTextMeshes(Transform target)
	{
		if(target == null)
			return;
		TextMesh[] meshes = target.GetComponentsInChildren<TextMesh>();
		for(int i = meshes.Length - 1; i >= 0; i--)
		{
			Destroy(meshes[i].gameObject);
		}
	}
}
