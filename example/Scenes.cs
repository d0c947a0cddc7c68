/*
 * The engine's part of starting the game: the scenes Unity would load from its scene files, built
 * in code on the engine stand-in. Level 0 is the preloader, level 1 the main menu, and each track
 * scene the settings name is one plain course. Fields a scene would set get blank placeholders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;
using UnityEngine;

public static class Scenes
{
	static List<string> carPrefabs = new List<string>();
	
	/// <summary>
	/// Registers the levels and the car prefabs named by the shipped settings.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterLevel(0, "Preloader", Preloader);
		Engine.RegisterLevel(1, "MainMenu", MainMenuScene);
		
		JsonData settings = JsonMapper.ToObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "defaultsettings.json")))["value"];
		JsonData cars = settings["carData"]["value"];
		carPrefabs.Clear();
		for(int i = 0; i < cars.Count; i++)
		{
			string prefab = (string)cars[i.ToString()]["value"]["prefab"]["value"];
			carPrefabs.Add(prefab);
			Engine.RegisterPrefab(prefab, () => CarBody(prefab));
		}
		JsonData levels = settings["levelData"]["value"];
		List<string> scenes = new List<string>();
		for(int i = 1; i <= levels.Count; i++)
		{
			string scene = (string)levels[i.ToString()]["value"]["sceneName"]["value"];
			if(scenes.Contains(scene))
				continue;
			scenes.Add(scene);
			Engine.RegisterLevel(scenes.Count + 1, scene, Track);
		}
	}
	
	static GameObject Make(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if(parent != null)
			go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		foreach(Type t in components)
			go.AddComponent(t);
		return go;
	}
	
	static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger)
	{
		GameObject go = Make(name, null, typeof(BoxCollider));
		go.transform.position = position;
		BoxCollider box = go.GetComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}
	
	static Texture2D Blank(string name)
	{
		Texture2D tex = new Texture2D(64, 64);
		tex.name = name;
		return tex;
	}
	
	/// <summary>
	/// Gives every empty public asset field (textures, clips, materials, styles, skins) of the
	/// behaviours under root a blank placeholder named after the field, and every empty NGUI widget
	/// field a child object holding that widget.
	/// </summary>
	static void FillBlanks(GameObject root)
	{
		foreach(MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>())
		{
			foreach(FieldInfo f in b.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if(f.GetValue(b) != null || f.DeclaringType.Namespace == "UnityEngine")
					continue;
				Type t = f.FieldType;
				if(t.IsArray && Blank(t.GetElementType(), f.Name) != null)
				{
					Array a = Array.CreateInstance(t.GetElementType(), 4);
					for(int i = 0; i < a.Length; i++)
						a.SetValue(Blank(t.GetElementType(), f.Name + i), i);
					f.SetValue(b, a);
				}
				else if(typeof(UIWidget).IsAssignableFrom(t) || t == typeof(UIPanel))
				{
					Component widget = Make(f.Name, b.transform, t).GetComponent(t);
					f.SetValue(b, widget);
					if(widget is UISprite)
						((UISprite)widget).spriteName = f.Name;
				}
				else
					f.SetValue(b, Blank(t, f.Name));
			}
		}
	}
	
	static object Blank(Type t, string name)
	{
		if(t == typeof(Texture2D) || t == typeof(Texture))
			return Blank(name);
		if(t == typeof(RenderTexture))
			return new RenderTexture(256, 256, 24);
		if(t == typeof(AudioClip))
			return new AudioClip() { name = name };
		if(t == typeof(Material))
			return new Material(Shader.Find("Diffuse")) { name = name, mainTexture = Blank(name) };
		if(t == typeof(GUIStyle))
			return new GUIStyle();
		if(t == typeof(GUISkin))
			return new GUISkin();
		return null;
	}
	
	static MeshRenderer Renderer(string name, Transform parent, string shader)
	{
		MeshRenderer r = Make(name, parent, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		r.material = new Material(Shader.Find(shader)) { name = name };
		return r;
	}
	
	/// <summary>
	/// A placeholder car with the parts the game looks up by name: the body, hood, spoiler and
	/// plates, the camera mount, the shadow, and four wheels whose renderers sit two levels below
	/// the root, each turning a hub below it.
	/// </summary>
	public static GameObject CarBody(string name)
	{
		GameObject car = Make(name, null, typeof(BoxCollider), typeof(SwitchWheel));
		BoxCollider box = car.GetComponent<BoxCollider>();
		box.center = new Vector3(0, 0.7f, 0);
		box.size = new Vector3(2, 1.4f, 4.4f);
		car.GetComponent<SwitchWheel>().wheel = Blank("wheel");
		car.GetComponent<SwitchWheel>().wheel2 = Blank("wheel_upgraded");
		Renderer("Body", car.transform, "Custom/Car Body");
		foreach(string part in new string[] { "Interior", "Hood", "Hood_Enhancement", "Spoiler" })
			Renderer(part, car.transform, "Diffuse");
		foreach(string plate in new string[] { "BackNumberplate", "FrontNumberplate" })
			Make("Text", Renderer(plate, car.transform, "Diffuse").transform, typeof(TextMesh));
		Make("Camera", car.transform).transform.localPosition = new Vector3(0, 1.2f, 0.3f);
		Make("Blob Shadow Controller", car.transform);
		Transform axles = Make("Axles", car.transform).transform;
		string[] wheels = { "WheelFL", "WheelFR", "WheelRL", "WheelRR" };
		for(int i = 0; i < wheels.Length; i++)
		{
			MeshRenderer wheel = Renderer(wheels[i], axles, "Diffuse");
			wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.35f, i < 2 ? 1.4f : -1.4f);
			Make("Hub", wheel.transform, typeof(Rotatorwheel)).GetComponent<Rotatorwheel>().frontwheel = i < 2;
		}
		return car;
	}
	
	static void Preloader()
	{
		GameObject pre = Make("Preloader", null, typeof(Preloader));
		Preloader p = pre.GetComponent<Preloader>();
		p.logo1 = Make("Logo1", pre.transform, typeof(GUITexture)).GetComponent<GUITexture>();
		p.logo2 = Make("Logo2", pre.transform, typeof(GUITexture)).GetComponent<GUITexture>();
		p.black = Make("Black", pre.transform, typeof(GUITexture)).GetComponent<GUITexture>();
		FillBlanks(pre);
		
		GameObject api = Make("DaltavikAPI", null, typeof(DaltavikUnity), typeof(DaltavikAPI), typeof(MINEVELAnalyticsLayer));
		api.GetComponent<DaltavikAPI>().defaultSettings = (TextAsset)Resources.Load("defaultsettings", typeof(TextAsset));
	}
	
	static void MainMenuScene()
	{
		GameObject cam = Make("Main Camera", null, typeof(Camera), typeof(AudioListener));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 2, -8);
		
		GameObject menu = Make("MainMenu", null, typeof(AudioSource), typeof(Achievements), typeof(MainMenu), typeof(MainMenuCarSpawner), typeof(MINEVELSocialPlugins), typeof(GUITouchScroll));
		MainMenu m = menu.GetComponent<MainMenu>();
		m.carCamera = cam.GetComponent<Camera>();
		m.blackPixPlane = Renderer("BlackPixPlane", menu.transform, "Diffuse");
		m.blackPixPlane2 = Renderer("BlackPixPlane2", menu.transform, "Diffuse");
		m.carSelectCircle = Renderer("CarSelectCircle", menu.transform, "Diffuse");
		m.bgImagePlane = Renderer("BgImagePlane", menu.transform, "Diffuse").transform;
		m.bgImagePlane2 = Renderer("BgImagePlane2", menu.transform, "Diffuse").transform;
		m.bgDotted = Renderer("BgDotted", menu.transform, "Diffuse").transform;
		// The car screen's camera follows a target orbiting the car's height.
		m.camCalculate_RotateRoot = Make("CamCalculate_RotateRoot", null).transform;
		m.camCalculate_RotateRoot.position = new Vector3(0, 0.5f, 0);
		m.camCalculate_Target = Make("CamCalculate_Target", m.camCalculate_RotateRoot).transform;
		m.camCalculate_Target.localPosition = new Vector3(0, 0, -8);
		
		MainMenuCarSpawner spawner = menu.GetComponent<MainMenuCarSpawner>();
		spawner.rotators = new Transform[carPrefabs.Count];
		for(int i = 0; i < carPrefabs.Count; i++)
		{
			spawner.rotators[i] = Make("Rotator" + i, null).transform;
			spawner.rotators[i].position = new Vector3(spawner.carSpacing * i, -0.25f, 0);
		}
		spawner.endWall = Make("EndWall", null).transform;
		spawner.upgradeParticle = Make("UpgradeParticle", menu.transform).transform;
		FillBlanks(menu);
		
		GameObject music = Make("Music", null, typeof(AudioSource), typeof(MainMusic));
		FillBlanks(music);
	}
	
	/// <summary>
	/// One plain straight course, laid ahead of the car in the direction it drives (backwards in
	/// reverse mode): ground and edge walls, ten waypoints 100 m apart ending in the finish,
	/// checkpoints, pickups, a speed camera, a toilet, terrain, a death trigger, the minimap
	/// markers, the skid marks and a jump; then the game prefab and the player car.
	/// </summary>
	static void Track()
	{
		float dir = GameSettings.reverseMode ? -1 : 1;
		Box("Road", new Vector3(0, -0.5f, 0), new Vector3(30, 1, 2600), false);
		int edge = LayerMask.NameToLayer("Edge");
		Box("EdgeLeft", new Vector3(-15.5f, 1, 0), new Vector3(1, 4, 2600), false).layer = edge;
		Box("EdgeRight", new Vector3(15.5f, 1, 0), new Vector3(1, 4, 2600), false).layer = edge;
		
		for(int i = 1; i <= 10; i++)
		{
			GameObject wp = Box(i == 10 ? "Finish" : "Waypoint" + i, new Vector3(0, 2, dir * (6 + 100 * i)), new Vector3(30, 6, 1), true);
			wp.transform.rotation = Quaternion.Euler(0, dir > 0 ? 0 : 180, 0);
			wp.AddComponent<Waypoint>().isFinish = i == 10;
		}
		foreach(int z in new int[] { 350, 650, 1006 })
			Box(z == 1006 ? "Finish" : "Checkpoint" + z, new Vector3(0, 2, dir * (z + 1)), new Vector3(30, 6, 1), true).tag = "Checkpoint";
		
		Pickup(PickupType.Credits, 120);
		Pickup(PickupType.Credits, 135);
		Pickup(PickupType.Nitro, 170);
		Pickup(PickupType.Special, 230);
		
		GameObject speedCam = Make("SpeedCamera", null);
		speedCam.transform.position = new Vector3(12, 0, dir * 500);
		Make("Camera", speedCam.transform, typeof(Camera)).transform.localPosition = new Vector3(0, 4, 0);
		GameObject light = Make("Speedlight", speedCam.transform, typeof(BoxCollider), typeof(AudioSource), typeof(Speedlight));
		light.transform.position = new Vector3(0, 2, dir * 500);
		light.GetComponent<BoxCollider>().size = new Vector3(30, 6, 1);
		light.GetComponent<BoxCollider>().isTrigger = true;
		FillBlanks(speedCam);
		
		Box("ToiletMesh", new Vector3(10, 1, dir * 760), new Vector3(2, 2, 2), false);
		Box("Terrain", new Vector3(-10, 1, dir * 860), new Vector3(4, 2, 4), false);
		Box("DeathTrigger", new Vector3(10, 1, dir * 900), new Vector3(6, 4, 6), true).AddComponent<DeathTrigger>();
		Make("WorldPosForLocator1", null).transform.position = new Vector3(-100, 0, -1300);
		Make("WorldPosForLocator2", null).transform.position = new Vector3(100, 0, 1300);
		Make("Skidmarks", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(Skidmarks));
		// A jump on the left half of the road: a plank rising 10 degrees from the road to 3.5 m.
		GameObject ramp = Box("Ramp", new Vector3(-8.5f, 1.74f - 0.49f, dir * 290), new Vector3(13, 1, 20), false);
		ramp.transform.rotation = Quaternion.Euler(-10, dir > 0 ? 0 : 180, 0);
		
		GamePrefab();
		PlayerCar();
	}
	
	static void Pickup(PickupType type, float z)
	{
		GameObject go = Box("Pickup" + type, new Vector3(0, 1, (GameSettings.reverseMode ? -z : z)), new Vector3(24, 2, 2), true);
		go.AddComponent<Pickup>().pickupType = type;
		Renderer("Graphic", go.transform, "Diffuse");
		FillBlanks(go);
	}
	
	static void PlayerCar()
	{
		CarStats stats = MainMenuCarSpawner.selectedCarStat;
		string prefab = stats != null ? stats.prefabName : carPrefabs[0];
		GameObject car = CarBody(prefab);
		car.tag = "Player";
		AudioSource engine = car.AddComponent<AudioSource>();
		engine.clip = new AudioClip() { name = "engine" };
		engine.loop = true;
		car.AddComponent<Rigidbody>().mass = 1000;
		foreach(Type t in new Type[] { typeof(PlayerCar), typeof(Car), typeof(CarInput), typeof(RecordCar), typeof(CrashController), typeof(SoundController) })
			car.AddComponent(t);
		car.GetComponent<RecordCar>().ghostPrefab = (Transform)Resources.Load(prefab, typeof(Transform));
		car.GetComponent<CrashController>().particles = Make("Particles", car.transform).transform;
		FillBlanks(car);
	}
	
	/// <summary>
	/// The camera rig with the race scripts and the NGUI hierarchy that NGUIhooks, CarInput and
	/// CountdownHUD look up.
	/// </summary>
	static void GamePrefab()
	{
		GameObject game = Make("GamePrefab", null, typeof(AudioSource), typeof(MINEVELSocialPlugins));
		game.GetComponent<AudioSource>().loop = true;
		GameObject cam = Make("Main Camera", game.transform, typeof(Camera), typeof(AudioSource), typeof(AudioListener), typeof(GameGUI), typeof(CarCamera), typeof(TutorialGUI), typeof(Achievements));
		cam.tag = "MainCamera";
		cam.GetComponent<CarCamera>().enabled = false;
		cam.GetComponent<GameGUI>().introSource = Make("Intro", cam.transform, typeof(AudioSource)).GetComponent<AudioSource>();
		
		GameObject ui = Make("UI_HWR", game.transform, typeof(AudioSource), typeof(NGUIhooks));
		NGUIhooks h = ui.GetComponent<NGUIhooks>();
		// NGUI's camera: orthographic, one unit a pixel of the 1024x768 screen, centred.
		Camera uiCam = Make("Camera", ui.transform, typeof(Camera)).GetComponent<Camera>();
		uiCam.orthographic = true;
		uiCam.orthographicSize = Screen.height / 2;
		// 128 pixel buttons in the bottom corners: left and right; gas, back on its left and boost above it.
		Transform mobile = Make("MobileButtons", ui.transform).transform;
		string[][] buttons = { new string[] { "Anchor - Bottom Left", "ButtonLeft", "ButtonRight" }, new string[] { "Anchor - Bottom Right", "ButtonGas", "ButtonBack", "ButtonBoost" } };
		Vector3[] places = { new Vector3(64, 64, 0), new Vector3(192, 64, 0), new Vector3(-64, 64, 0), new Vector3(-192, 64, 0), new Vector3(-64, 224, 0) };
		for(int a = 0, n = 0; a < buttons.Length; a++)
		{
			Transform anchor = Make(buttons[a][0], mobile, typeof(UIAnchor)).transform;
			anchor.localPosition = new Vector3(a == 0 ? -Screen.width / 2 : Screen.width / 2, -Screen.height / 2, 0);
			for(int i = 1; i < buttons[a].Length; i++)
			{
				GameObject button = Make(buttons[a][i], anchor, typeof(BoxCollider), typeof(UISprite));
				button.transform.localPosition = places[n++];
				button.GetComponent<BoxCollider>().size = new Vector3(128, 128, 1);
				button.GetComponent<UISprite>().spriteName = buttons[a][i];
			}
		}
		Transform hud = Make("NewHUD", ui.transform).transform;
		Make("Anchor_BottomRight", hud, typeof(UIAnchor));
		Transform topLeft = Make("Anchor_TopLeft", hud, typeof(UIAnchor)).transform;
		Make("ResetCar", topLeft, typeof(UISprite));
		Make("ChangeCamera", topLeft, typeof(UISprite));
		GameObject countdown = Make("Countdown", hud, typeof(UITexture), typeof(AudioSource), typeof(CountdownHUD));
		FillBlanks(countdown);
		countdown.GetComponent<UITexture>().enabled = false;
		
		h.pauseScreen = Make("PauseScreen", ui.transform, typeof(UIPanel)).GetComponent<UIPanel>();
		Transform pause = h.pauseScreen.transform;
		Make("Button_EVTENIX", pause);
		h.OptionsSoundOFF = Make("OptionsSoundOFF", Make("SoundCheckbox", pause, typeof(UICheckbox)).transform, typeof(UISprite)).GetComponent<UISprite>();
		h.OptionsMusicOFF = Make("OptionsMusicOFF", Make("MusicCheckbox", pause, typeof(UICheckbox)).transform, typeof(UISprite)).GetComponent<UISprite>();
		h.OptionsTiltOFF = Make("OptionsTiltOFF", Make("TiltCheckbox", pause, typeof(UICheckbox)).transform, typeof(UISprite)).GetComponent<UISprite>();
		h.finishScreen = Make("FinishScreen", ui.transform, typeof(UIPanel)).GetComponent<UIPanel>();
		Make("Facebook", h.finishScreen.transform);
		Make("Twitter", h.finishScreen.transform);
		h.finishScreen1Next = Make("Next", h.finishScreen.transform);
		h.finishScreen1Retry = Make("Retry", h.finishScreen.transform);
		h.finishScreen2Garage = Make("Garage", h.finishScreen.transform);
		h.finishScreen2Retry = Make("Retry2", h.finishScreen.transform);
		h.bottomLeftButtons = mobile.FindChild("Anchor - Bottom Left").gameObject;
		h.centerLabel = Make("CenterLabel", hud).transform;
		// The centre message is a prefab: each SetCenterText shows a copy of it.
		GameObject message = Make("TextMessage", null, typeof(UILabel));
		Engine.RegisterPrefab("TextMessage", message);
		h.textMessage = message.transform;
		h.AchievementTransform = Make("Achievement", hud).transform;
		h.AchievementText = Make("AchievementText", h.AchievementTransform, typeof(UILabel)).GetComponent<UILabel>();
		h.fireWorksAnchors = new Transform[] { Make("FireWorksAnchor1", hud).transform, Make("FireWorksAnchor2", hud).transform };
		h.fireWorksPrefab = Make("FireWorks", ui.transform).transform;
		h.driftMessageText = Message("DriftMessage", hud).GetComponent<UILabel>();
		Message("PickupMessage", hud).AddComponent<PickupMessageTween>();
		h.pickupMessageTween = hud.FindChild("PickupMessage").GetComponent<PickupMessageTween>();
		FillBlanks(ui);
		// The minimap's corners: the sprites at the world markers' places.
		h.Locator1.transform.localPosition = new Vector3(-100, -100, 0);
		h.Locator2.transform.localPosition = new Vector3(100, 100, 0);
		h.photoTexture.material = new Material(Shader.Find("Diffuse")) { mainTexture = h.speedCamRenderTexture };
		// The finish screen's parts show as the race ends.
		foreach(UIWidget w in new UIWidget[] { h.Finished, h.FinishedBG, h.FinishedFlags, h.FinishScreen_BestTime, h.FinishScreen_BestTimeIcon })
			w.enabled = false;
		
		FillBlanks(cam);
	}
	
	/// <summary>
	/// A message label with the tweens the message scripts take by order: two scales and three
	/// colours.
	/// </summary>
	static GameObject Message(string name, Transform parent)
	{
		GameObject go = Make(name, parent, typeof(UILabel), typeof(TweenScale), typeof(TweenScale), typeof(TweenColor), typeof(TweenColor), typeof(TweenColor));
		if(name == "DriftMessage")
			go.AddComponent<DriftMessageTween>();
		foreach(UITweener t in go.GetComponents<UITweener>())
			t.enabled = false;
		return go;
	}
}
