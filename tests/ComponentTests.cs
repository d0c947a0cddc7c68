/*
 * Tests game components against the engine of the stubs: each builds objects inactive through Make
 * or loads scenes through Play.Boot and Hud, sets fields, activates them, then advances frames
 * with Engine.Step or seconds with Engine.Run and asserts on transforms, audio, tweens and static
 * settings. Most tests start with Engine.Reset, the rest with Play.Boot directly or through Hud.
 * Many end by asserting that Engine.exceptions is empty, so an error recorded there during the run
 * fails the test even when the asserted values came out right.
 */
using System;
using UnityEngine;
using Xunit;

public class ComponentTests
{
	/// <summary>
	/// An object built as a scene holds it: inactive while its fields are set, so Awake runs
	/// when it is switched on.
	/// </summary>
	static GameObject Make(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach(Type t in components)
			go.AddComponent(t);
		return go;
	}
	
	static AudioClip Clip(string name, float length = 0)
	{
		// length defaults to 0 for clips whose length the test never reads, such as the countdown
		// beeps.
		return new AudioClip() { name = name, length = length };
	}
	
	[Fact]
	public void SkidmarksBuildOneQuadPerLinkedPairAndWrapAtMaxMarks()
	{
		Engine.Reset();
		GameObject go = Make("Skidmarks", typeof(MeshFilter), typeof(MeshRenderer), typeof(Skidmarks));
		Skidmarks marks = go.GetComponent<Skidmarks>();
		marks.maxMarks = 4;
		go.SetActive(true);
		// last starts at -1 so the first mark links to nothing; each call returns the new mark's
		// index, which the next call passes back to link the two, so three calls end at 2.
		int last = -1;
		for(int z = 0; z < 3; z++)
			last = marks.AddSkidMark(new Vector3(0, 0, z), Vector3.up, 2f, last);
		Assert.Equal(2, last);
		// The result is not stored in last, so the next loop still links its first mark to mark 2.
		Assert.Equal(-1, marks.AddSkidMark(Vector3.zero, Vector3.up, -1f, last));
		Engine.Step();
		Mesh mesh = go.GetComponent<MeshFilter>().mesh;
		// Marks 0 to 1 and 1 to 2 are the two linked pairs, four vertices each, so the mesh holds
		// 8 and the second quad starts at index 4: vertex 4 is mark 1's left edge at z 1, vertex 7
		// mark 2's right edge at z 2, each 0.1375 to the side and raised 0.02; triangles 6 to 11
		// are that quad's two triangles.
		Assert.Equal(8, mesh.vertices.Length);
		Assert.Equal(new Vector3(-0.1375f, 0.02f, 1), mesh.vertices[4]);
		Assert.Equal(new Vector3(0.1375f, 0.02f, 2), mesh.vertices[7]);
		Assert.Equal(1f, mesh.colors[7].a);
		Assert.Equal(new int[] { 4, 6, 5, 6, 7, 5 }, mesh.triangles[6..12]);
		
		// Three more sections overwrite the two oldest slots; only pairs above numMarks - maxMarks are drawn.
		for(int z = 3; z < 6; z++)
			last = marks.AddSkidMark(new Vector3(0, 0, z), Vector3.up, 0.5f, last);
		Engine.Step();
		// The Mesh fetched before this Step is read again, so the component refills that same Mesh
		// object rather than assigning a new one; its two quads now run from z 3 to 4 and 4 to 5.
		Assert.Equal(8, mesh.vertices.Length);
		Assert.Equal(3, mesh.vertices[0].z);
		Assert.Equal(5, mesh.vertices[6].z);
		Assert.Empty(Engine.exceptions);
	}
	
	[Fact]
	public void MenuCarSpinsMirroredOnItsRotatorAndAFlickDecays()
	{
		Play.Boot();
		Transform car = MainMenuCarSpawner.SP.GetCarInstantiatedTrans(1), rotator = MainMenuCarSpawner.SP.rotators[1];
		// Mathf.DeltaAngle gives the signed shortest difference, so a yaw that wraps past 360
		// still reads as a step of about 29 degrees in the second.
		float carYaw = car.eulerAngles.y, rotatorYaw = rotator.eulerAngles.y;
		Engine.Run(1);
		Assert.InRange(Mathf.DeltaAngle(carYaw, car.eulerAngles.y), 28f, 29.5f);
		Assert.InRange(Mathf.DeltaAngle(rotatorYaw, rotator.eulerAngles.y), 28f, 29.5f);
		
		// A flick of 300 turns the car the other way: within 0.1 s its yaw moves back by 20 to 40
		// degrees.
		car.GetComponent<Rotator>().AddForce(300);
		carYaw = car.eulerAngles.y;
		Engine.Run(0.1f);
		Assert.InRange(Mathf.DeltaAngle(carYaw, car.eulerAngles.y), -40f, -20f);
		Engine.Run(3);
		// The flick has died down, and the idle drift keeps its side.
		carYaw = car.eulerAngles.y;
		Engine.Run(1);
		Assert.InRange(Mathf.DeltaAngle(carYaw, car.eulerAngles.y), -29.5f, -28f);
		Assert.Empty(Engine.exceptions);
	}
	
	[Fact]
	public void CarWheelsRollAndFrontWheelsSteerWithTheCar()
	{
		Engine.Reset();
		GameObject car = Scenes.CarBody("car");
		car.transform.position = new Vector3(0.1f, 0, 0.5f);
		// The car is moved once before the first Step and then left alone, so the hubs' roll to
		// 345 (that is -15, as Euler angles read from 0 to 360) comes from that move alone and the
		// second Step leaves it unchanged; the front hubs also steer to 355, 5 degrees, while the
		// rear stay at 0.
		Engine.Step();
		Transform front = car.transform.FindChild("Axles/WheelFL/Hub"), rear = car.transform.FindChild("Axles/WheelRL/Hub");
		Assert.Equal(345f, rear.localEulerAngles.z, 2);
		Assert.Equal(0f, rear.localEulerAngles.y, 2);
		Assert.Equal(345f, front.localEulerAngles.z, 2);
		Assert.Equal(355f, front.localEulerAngles.y, 2);
		Engine.Step();
		Assert.Equal(345f, rear.localEulerAngles.z, 2);
	}
	
	[Fact]
	public void SwitchWheelPutsTheWheelTextureOnTheWheelsOnly()
	{
		Engine.Reset();
		GameObject car = (GameObject)UnityEngine.Object.Instantiate(Scenes.CarBody("car"), Vector3.zero, Quaternion.identity);
		// The clone made by Instantiate is checked; Renderer.material gives each renderer its own
		// copy, so each check reads only what that renderer holds.
		Assert.Equal("wheel", car.transform.FindChild("Axles/WheelRR").renderer.material.mainTexture.name);
		Assert.Null(car.transform.FindChild("Body").renderer.material.mainTexture);
	}
	
	[Fact]
	public void BillboardFacesTheMainCameraWhileVisible()
	{
		Engine.Reset();
		GameObject cam = Make("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		cam.SetActive(true);
		cam.transform.position = new Vector3(0, 0, -10);
		GameObject board = Make("Board", typeof(MeshRenderer), typeof(Billboard));
		board.SetActive(true);
		// The camera sits 10 m down -z from the board at the origin, so facing it means forward
		// (0,0,-1), and the board's up comes out as world down.
		Engine.Step();
		Assert.True(Vector3.Distance(new Vector3(0, 0, -1), board.transform.forward) < 0.001f);
		Assert.True(Vector3.Distance(-Vector3.up, board.transform.rotation * Vector3.up) < 0.001f);
		// Renderer.isVisible here is just the enabled flag, so disabling it stands for the board
		// leaving view, and the camera's later move is ignored.
		board.GetComponent<Renderer>().enabled = false;
		cam.transform.position = new Vector3(10, 0, 0);
		Engine.Step();
		Assert.True(Vector3.Distance(new Vector3(0, 0, -1), board.transform.forward) < 0.001f);
	}
	
	[Fact]
	public void ChangePitchGivesTheSourceARandomPitchAtStart()
	{
		Engine.Reset();
		GameObject go = Make("Horn", typeof(AudioSource), typeof(ChangePitch));
		go.SetActive(true);
		// The pitch is still 1 right after activation and random only after the first Step, so it
		// is set on the first frame rather than on activation.
		Assert.Equal(1f, go.GetComponent<AudioSource>().pitch);
		Engine.Step();
		Assert.InRange(go.GetComponent<AudioSource>().pitch, 0.8f, 1.2f);
		Assert.NotEqual(1f, go.GetComponent<AudioSource>().pitch);
	}
	
	[Fact]
	public void MainMusicPicksARandomSongAndPlaysItOnlyWithMusicOn()
	{
		foreach(bool on in new bool[] { true, false })
		{
			Engine.Reset();
			// Music is switched by a PlayerPrefs string, "true" or "false"; each pass starts again
			// from Engine.Reset.
			PlayerPrefs.SetString("enableMusic", on ? "true" : "false");
			GameObject go = Make("Music", typeof(AudioSource), typeof(MainMusic));
			AudioClip[] songs = { Clip("song0", 60), Clip("song1", 60) };
			go.GetComponent<MainMusic>().songs = songs;
			go.SetActive(true);
			// Clip and playing state are asserted right after SetActive with no Step, so both are
			// settled on activation.
			Assert.Contains(go.GetComponent<AudioSource>().clip, songs);
			Assert.Equal(on, go.GetComponent<AudioSource>().isPlaying);
		}
	}
	
	[Fact]
	public void LoadNextSceneDelayedLoadsTheNextOrTheGivenLevelAfterThreeSeconds()
	{
		foreach(int given in new int[] { -1, 3 })
		{
			Engine.Reset();
			// The loader is built by level 0's factory, so it exists once LoadLevel(0) runs;
			// loadLevel -1 means no level is given, and level 1, the one after 0, is loaded.
			Engine.RegisterLevel(0, "Splash", () => new GameObject("Loader").AddComponent<LoadNextSceneDelayed>().loadLevel = given);
			for(int i = 1; i <= 3; i++)
				Engine.RegisterLevel(i, "Level" + i, () => { });
			Application.LoadLevel(0);
			// 2.9 s and then 3.1 s in all bracket the three-second delay.
			Engine.Run(2.9f);
			Assert.Equal(0, Application.loadedLevel);
			Engine.Run(0.2f);
			Assert.Equal(given > 0 ? given : 1, Application.loadedLevel);
		}
		Assert.Empty(Engine.exceptions);
	}
	
	[Fact]
	public void TrailerHoldsGameTimeUntilAKeyIsPressed()
	{
		Engine.Reset();
		Make("Trailer", typeof(trailer)).SetActive(true);
		Engine.Run(0.5f);
		// Half a second in, timeScale is still 0, so time stays held from the first frames; the
		// key's effect is checked at once.
		Assert.Equal(0f, Time.timeScale);
		Play.Key(KeyCode.Space);
		Assert.Equal(1f, Time.timeScale);
	}
	
	[Fact]
	public void KillSceneCleansMeshesAndAudioOfEveryObjectAlsoInactive()
	{
		Engine.Reset();
		GameObject rock = Make("Rock", typeof(MeshFilter), typeof(MeshRenderer), typeof(AudioSource));
		rock.GetComponent<MeshFilter>().mesh = new Mesh() { vertices = new Vector3[3] };
		// The first read of material gives the renderer its own copy and later reads return that
		// same copy, so the texture set here is the one checked after cleaning.
		rock.GetComponent<Renderer>().material.mainTexture = new Texture2D(64, 64);
		rock.GetComponent<AudioSource>().clip = Clip("rumble", 5);
		KillScene kill = new GameObject("Kill").AddComponent<KillScene>();
		// Rock is never activated, so both cleaning calls must reach inactive objects as well.
		kill.CleanMeshes();
		kill.CleanAudio();
		Assert.Empty(rock.GetComponent<MeshFilter>().mesh.vertices);
		Assert.Equal(0, rock.GetComponent<Renderer>().material.mainTexture.width);
		Assert.Equal(0f, rock.GetComponent<AudioSource>().clip.length);
	}
	
	[Fact]
	public void UIViewportFitsItsCameraBetweenTheMarkers()
	{
		Engine.Reset();
		GameObject main = Make("Main Camera", typeof(Camera));
		main.tag = "MainCamera";
		main.GetComponent<Camera>().orthographic = true;
		main.SetActive(true);
		GameObject map = Make("MapCamera", typeof(UIViewport));
		UIViewport view = map.GetComponent<UIViewport>();
		view.topLeft = new GameObject("TopLeft").transform;
		// Through Camera.WorldToScreenPoint's orthographic branch, the main camera's default
		// orthographicSize of 5 puts y = 2.5 and -2.5 at 0.75 and 0.25 of the screen height; x =
		// ±10/3 lands at the same fractions only when width over height is 4/3, since the
		// half-width is 5 × aspect.
		view.topLeft.position = new Vector3(-10f / 3, 2.5f, 5);
		view.bottomRight = new GameObject("BottomRight").transform;
		view.bottomRight.position = new Vector3(10f / 3, -2.5f, 5);
		view.fullSize = 2;
		map.SetActive(true);
		Engine.Step();
		Rect r = map.GetComponent<Camera>().rect;
		Assert.Equal(0.25f, r.x, 3);
		Assert.Equal(0.25f, r.y, 3);
		Assert.Equal(0.5f, r.width, 3);
		Assert.Equal(0.5f, r.height, 3);
		Assert.Equal(1f, map.GetComponent<Camera>().orthographicSize, 3);
	}
	
	[Fact]
	public void GUITouchScrollTurnsAMouseDragIntoAScrollThatCoastsForASecond()
	{
		Engine.Reset();
		Make("Scroll", typeof(GUITouchScroll)).SetActive(true);
		GUITouchScroll scroll = GUITouchScroll.SP;
		Input.SetMousePosition(new Vector3(500, 100, 0));
		// Dragging from y 100 to 140 over two Steps scrolls 40 px, the drag distance, at 20 px per
		// Step.
		Input.SetMouseButton(0, true);
		Engine.Step();
		for(int y = 120; y <= 140; y += 20)
		{
			Input.SetMousePosition(new Vector3(500, y, 0));
			Engine.Step();
		}
		Assert.Equal(40f, scroll.scrollPosition.y);
		Input.SetMousePosition(new Vector3(500, 160, 0));
		Input.SetMouseButton(0, false);
		Engine.Step();
		Engine.Run(0.5f);
		// 1200 px/s falling to nothing over a second: about 450 px in the first half.
		Assert.InRange(scroll.scrollPosition.y, 460f, 500f);
		Engine.Run(0.6f);
		// After 1.1 s the coast has run out: 1200 px/s fading to zero over one second adds 600 px,
		// which with the 40 from the drag falls inside 620 to 660.
		Assert.InRange(scroll.scrollPosition.y, 620f, 660f);
		float at = scroll.scrollPosition.y;
		Engine.Run(0.5f);
		// A further half second leaves the position and currentDiff unchanged, so the coast stops
		// rather than creeping on.
		Assert.Equal(at, scroll.scrollPosition.y);
		Assert.Equal(0f, scroll.currentDiff);
	}
	
	[Fact]
	public void SmoothFollowTrailsTheTargetWithEasedHeight()
	{
		Engine.Reset();
		GameObject car = new GameObject("Car");
		GameObject cam = Make("Main Camera", typeof(Camera), typeof(SmoothFollow));
		cam.tag = "MainCamera";
		SmoothFollow follow = cam.GetComponent<SmoothFollow>();
		// The target is set directly and the car is untagged, unlike the next test, which leaves
		// target unset and tags the car Player.
		follow.target = car.transform;
		follow.defaultCamMode = new CameraMode();
		cam.SetActive(true);
		Engine.Step();
		// 10 m behind, the height a sixtieth of the way to 6 m, looking at 2 m above the car.
		Assert.True(Vector3.Distance(new Vector3(0, 0.1f, -10), cam.transform.position) < 0.001f);
		Vector3 look = (new Vector3(0, 2, 0) - cam.transform.position).normalized;
		Assert.True(Vector3.Distance(look, cam.transform.forward) < 0.001f);
		car.transform.position = new Vector3(0, 1, 50);
		Engine.Run(5);
		// The car is 1 m up, so the eased height heads for 1 + 6 = 7 and after five seconds is
		// just under it, while z sits exactly 10 m behind at 40.
		Assert.Equal(40f, cam.transform.position.z, 2);
		Assert.InRange(cam.transform.position.y, 6.9f, 7f);
		Assert.Empty(Engine.exceptions);
	}
	
	[Fact]
	public void SmoothFollowSwitchesModesWithCAndWidensTheViewWithSpeed()
	{
		Engine.Reset();
		GameObject car = new GameObject("Car");
		car.tag = "Player";
		GameObject cam = Make("Main Camera", typeof(Camera), typeof(SmoothFollow));
		cam.tag = "MainCamera";
		SmoothFollow follow = cam.GetComponent<SmoothFollow>();
		follow.defaultCamMode = new CameraMode();
		cam.SetActive(true);
		CameraMode inside = new CameraMode() { parentTheTarget = true, normalFOV = 50 };
		// The second mode parents the camera; target is never set here, so the car it parents to
		// is found through its Player tag.
		follow.SetCameraModes(new CameraMode[] { new CameraMode(), inside });
		Assert.Null(cam.transform.parent);
		follow.ChangeFOV(0.5f);
		Assert.Equal(65f, cam.GetComponent<Camera>().fieldOfView, 3);
		
		Play.Key(KeyCode.C);
		Assert.Equal(car.transform, cam.transform.parent);
		Assert.Equal(inside.parentLocalPosition, cam.transform.localPosition);
		Assert.Equal(50f, inside.zoomedFOV);
		// inside.zoomedFOV reads 50, its normalFOV, so forty full-speed ChangeFOV calls still end
		// at 50.
		for(int i = 0; i < 40; i++)
			follow.ChangeFOV(1);
		Assert.Equal(50f, cam.GetComponent<Camera>().fieldOfView);
		
		// A second C wraps back to the first of the two modes and unparents the camera.
		Play.Key(KeyCode.C);
		Assert.Null(cam.transform.parent);
		Assert.Empty(Engine.exceptions);
	}
	
	[Theory]
	[InlineData(typeof(Animationsstuff), 0.6f, 0.2f, 0.9f)]
	[InlineData(typeof(AnimationsstuffSHORT), 0.8f, 0.4f, 1.14f)]
	public void AnimationEventsRunSlowMotionSkiddingFlashAndMusic(Type type, float slowPitch, float slowScale, float afterScale)
	{
		Engine.Reset();
		GameObject go = Make("Cutscene", typeof(AudioSource), type);
		AudioSource skid = new GameObject("Skid").AddComponent<AudioSource>(), music = new GameObject("Music").AddComponent<AudioSource>();
		AudioSource engine = new GameObject("Engine").AddComponent<AudioSource>();
		skid.clip = Clip("skid", 10);
		music.clip = Clip("loop", 100);
		GameObject mark = new GameObject("Mark");
		mark.SetActive(false);
		// Both cutscene types expose the same public fields, set by name through reflection so one
		// test body serves both.
		MonoBehaviour stuff = (MonoBehaviour)go.GetComponent(type);
		type.GetField("skidmarks").SetValue(stuff, new Transform[] { mark.transform });
		type.GetField("skidding").SetValue(stuff, skid);
		type.GetField("music").SetValue(stuff, music);
		foreach(string clip in new string[] { "intro", "end", "flash" })
			type.GetField(clip).SetValue(stuff, Clip(clip, 1));
		go.SetActive(true);
		
		go.SendMessage("StartSlowMotion");
		Assert.Equal(slowScale, Time.timeScale);
		// The Engine source is never handed to the component, yet its pitch changes while the
		// music's stays at 1.
		Assert.Equal(slowPitch, engine.pitch);
		Assert.Equal(1f, music.pitch);
		// StopSlowMotion(0.9) leaves timeScale at the type's afterScale rather than 1, while the
		// engine pitch goes back to 1.
		go.SendMessage("StopSlowMotion", 0.9f);
		Assert.Equal(afterScale, Time.timeScale);
		Assert.Equal(1f, engine.pitch);
		// timeScale is put back to 1 by hand before the timed steps below.
		Time.timeScale = 1;
		
		go.SendMessage("StartSkidding");
		Assert.True(mark.activeInHierarchy && skid.isPlaying);
		go.SendMessage("StopSkidding");
		Assert.False(mark.activeInHierarchy || skid.isPlaying);
		go.SendMessage("FlashSound");
		Assert.Equal("flash", go.GetComponent<AudioSource>().lastOneShot.name);
		go.SendMessage("StartMusic");
		Assert.Equal("intro", go.GetComponent<AudioSource>().lastOneShot.name);
		// The intro one-shot is 1 s long: the music is still silent at 0.9 s and playing at 1.1 s,
		// so it waits for the intro to end.
		Engine.Run(0.9f);
		Assert.False(music.isPlaying);
		Engine.Run(0.2f);
		Assert.True(music.isPlaying);
		go.SendMessage("PlayHimOff");
		Assert.Equal("end", go.GetComponent<AudioSource>().lastOneShot.name);
		Assert.Equal(0.6f, go.GetComponent<AudioSource>().volume);
		Assert.Empty(Engine.exceptions);
	}
	
	[Fact]
	public void CountdownStartsItsAnimationAndPlaysBeepAndEndBeep()
	{
		Engine.Reset();
		GameObject go = Make("Countdown", typeof(Animation), typeof(AudioSource), typeof(Countdown));
		Countdown countdown = go.GetComponent<Countdown>();
		countdown.beep = Clip("beep");
		countdown.beepend = Clip("beepend");
		go.SetActive(true);
		// Countdown.SP is available once the object is activated, and each message plays its clip
		// as a one-shot on the object's own AudioSource.
		Countdown.SP.CountdownAnimation();
		go.SendMessage("Beep");
		Assert.Equal("beep", go.GetComponent<AudioSource>().lastOneShot.name);
		go.SendMessage("Beepend");
		Assert.Equal("beepend", go.GetComponent<AudioSource>().lastOneShot.name);
	}
	
	/// <summary>
	/// The HUD of the example's track, loaded with the first car; the race starts 4 s later.
	/// </summary>
	static NGUIhooks Hud()
	{
		Play.Boot();
		MainMenuCarSpawner.SP.SelectCar(0);
		Application.LoadLevel(2);
		Play.Until(() => Application.loadedLevel == 2);
		Engine.Step();
		return NGUIhooks.SP;
	}
	
	[Fact]
	public void DriftMessageTweenBeginsFlashesAndEndsWhiteOrRed()
	{
		GameObject go = Hud().driftMessageText.gameObject;
		DriftMessageTween drift = go.GetComponent<DriftMessageTween>();
		TweenScale[] scales = go.GetComponents<TweenScale>();
		TweenColor[] colors = go.GetComponents<TweenColor>();
		drift.SetText("Drift 10");
		Assert.Equal("Drift 10", go.GetComponent<UILabel>().text);
		// SetText starts the first scale and colour tweens; by 0.6 s they and the flash tween
		// colors[2] are idle, and by 1.6 s in all the flash has started.
		Assert.True(scales[0].enabled && colors[0].enabled);
		Engine.Run(0.6f);
		Assert.False(scales[0].enabled || colors[0].enabled || colors[2].enabled);
		Engine.Run(1);
		Assert.True(colors[2].enabled);
		// Stop ends the flash, runs the second scale tween together with colors[0] and leaves the
		// label white.
		drift.Stop();
		Assert.False(colors[2].enabled);
		Assert.True(scales[1].enabled && colors[0].enabled);
		Assert.Equal(Color.white, go.GetComponent<UILabel>().color);
		
		drift.SetText("Drift 20");
		Engine.Run(1.1f);
		// Failed turns the label red, and a later Stop keeps it red instead of whitening it.
		drift.Failed();
		Assert.Equal(Color.red, go.GetComponent<UILabel>().color);
		drift.Stop();
		Assert.Equal(Color.red, go.GetComponent<UILabel>().color);
	}
	
	[Fact]
	public void PickupMessageTweenCountsPickupsFlashesAndEndsItself()
	{
		PickupMessageTween pickup = Hud().pickupMessageTween;
		GameObject go = pickup.gameObject;
		// pickupCounter is static and outlives earlier messages, so it is zeroed before counting;
		// each SetText adds one.
		PickupMessageTween.pickupCounter = 0;
		TweenScale[] scales = go.GetComponents<TweenScale>();
		pickup.SetText("Toilet!", 1);
		pickup.SetText("2x Toilet!", 1);
		Assert.Equal(2, PickupMessageTween.pickupCounter);
		Assert.True(scales[0].enabled);
		// Stop(false) does not cut the message short; the 1.4 s and 1.6 s checks bracket its own
		// end.
		pickup.Stop(false);
		Engine.Run(1.4f);
		Assert.False(scales[0].enabled || scales[1].enabled);
		Engine.Run(0.2f);
		// Shown for 1.5 s, it flashes and ends on its own.
		Assert.Equal(0, PickupMessageTween.pickupCounter);
		Assert.True(scales[1].enabled);
		Assert.False(go.GetComponents<TweenColor>()[2].enabled);
	}
	
	[Fact]
	public void PerformanceSettingsSetUpMenuAndGameLevelsForTheDevice()
	{
		Engine.Reset();
		Engine.RegisterLevel(2, "Track", () => new GameObject("Terrain").AddComponent<Terrain>());
		PerformanceSettings.Init();
		Assert.Equal(4, QualitySettings.antiAliasing);
		Application.platform = RuntimePlatform.Android;
		SystemInfo.graphicsMemorySize = 200;
		Assert.False(PerformanceSettings.IsLowEndDevice() || PerformanceSettings.IsSuperHighEndDevice());
		// On a device neither low nor super high end, Init keeps the antiAliasing already set, so
		// 1 stays 1.
		QualitySettings.antiAliasing = 1;
		PerformanceSettings.Init();
		Assert.Equal(1, QualitySettings.antiAliasing);
		SystemInfo.graphicsMemorySize = 128;
		Assert.True(PerformanceSettings.IsLowEndDevice());
		// At 128 MB the device counts as low end and Init turns antiAliasing off.
		PerformanceSettings.Init();
		Assert.Equal(0, QualitySettings.antiAliasing);
		
		Application.LoadLevel(2);
		Engine.Step();
		// graphicsMemorySize is still 128, so Init after loading the track applies the low-end fog
		// and terrain settings to the Terrain that level built.
		PerformanceSettings.Init();
		Terrain t = (Terrain)UnityEngine.Object.FindObjectOfType(typeof(Terrain));
		Assert.False(RenderSettings.fog || t.castShadows);
		Assert.Equal(50f, t.heightmapPixelError);
		Assert.Equal(700f, t.basemapDistance);
		Assert.Equal(1f, t.treeBillboardDistance);
		Assert.Equal(600f, t.treeDistance);
		SystemInfo.graphicsMemorySize = 512;
		PerformanceSettings.Init();
		Assert.Equal(2, QualitySettings.antiAliasing);
		
		Time.fixedDeltaTime = 0.05f;
		// 24 FPS leaves the 0.05 step alone, while 25 FPS sets it to 0.04, which is 1/25 s.
		PerformanceSettings.AdjustPhysicsBasedOnFPS(24);
		Assert.Equal(0.05f, Time.fixedDeltaTime);
		PerformanceSettings.AdjustPhysicsBasedOnFPS(25);
		Assert.Equal(0.04f, Time.fixedDeltaTime);
	}
	
	[Fact]
	public void AchievementsUnlockAboveEachThresholdOnlyOnANewRecord()
	{
		Play.Boot();
		Achievements a = Achievements.SP;
		int got = a.GetGotAchievements();
		// The thresholds are strict: air time 250 gains Airtime_150 but not Airtime_250, and drift
		// 500 gains Drift_400 but not Drift_500.
		a.CheckAirTime(250);
		a.CheckDrift(500);
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_Airtime_150));
		Assert.False(Achievements.GotAchievement(Achievements.Achievement.Achievement_Airtime_250));
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_Drift_400));
		Assert.False(Achievements.GotAchievement(Achievements.Achievement.Achievement_Drift_500));
		Assert.Equal(got + 7, a.GetGotAchievements());
		// After 1.5 s the notice for the 400 drift is on screen.
		Engine.Run(1.5f);
		Assert.True(Play.Shows("400 Drift"));
		
		// Below the session's record nothing is checked, even a threshold not yet held.
		PlayerPrefs.DeleteKey("Achievement_Drift_50");
		a.CheckDrift(60);
		Assert.False(Achievements.GotAchievement(Achievements.Achievement.Achievement_Drift_50));
		a.CheckAirTime(251);
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_Airtime_250));
		
		// The speed camera threshold is inclusive, unlike those above: 249.9 gains nothing and 250
		// gains SpeedCamera250.
		a.AchieveGetSpeedcam(249.9f);
		Assert.False(Achievements.GotAchievement(Achievements.Achievement.Achievement_SpeedCamera250));
		a.AchieveGetSpeedcam(250);
		a.AchieveFullyUpgradedVehicle();
		a.AchieveGetOpenedCreditsScreen();
		// Unlocking car 1 gains BoughtCars_2 but not BoughtCars_5, five special pickups gain
		// 5SpecialPickups but not AllSpecialPickups, and a gold time on track 1 gains GoldMedal_1
		// without AllLevelsBronze.
		Unlocks.UnlockCar(Unlocks.GetCarStats(1));
		Assert.False(Achievements.GotAchievement(Achievements.Achievement.Achievement_BoughtCars_5));
		for(int i = 0; i < 5; i++)
			Unlocks.GetSpecialPickupForLevel(Unlocks.trackData[i]);
		Assert.False(Achievements.GotAchievement(Achievements.Achievement.Achievement_AllSpecialPickups));
		Unlocks.SubmitNewTime(1, Unlocks.trackData[1].goldTime);
		Assert.False(Achievements.GotAchievement(Achievements.Achievement.Achievement_AllLevelsBronze));
		foreach(Achievements.Achievement got2 in new Achievements.Achievement[] { Achievements.Achievement.Achievement_SpeedCamera250,
			Achievements.Achievement.Achievement_VehicleFullyUpgraded, Achievements.Achievement.Achievement_Credits,
			Achievements.Achievement.Achievement_BoughtCars_2, Achievements.Achievement.Achievement_5SpecialPickups,
			Achievements.Achievement.Achievement_GoldMedal_1 })
			Assert.True(Achievements.GotAchievement(got2), got2.ToString());
		
		// Every remaining car plus a special pickup and a bronze time on every track earn the
		// three all-round achievements, while bronze elsewhere leaves AllLevelsGold unearned.
		for(int i = 2; i < Unlocks.GetTotalCars(); i++)
			Unlocks.UnlockCar(Unlocks.GetCarStats(i));
		for(int i = 0; i < Unlocks.GetTotalAvailableTracks(); i++)
		{
			Unlocks.GetSpecialPickupForLevel(Unlocks.trackData[i]);
			Unlocks.SubmitNewTime(i, Unlocks.trackData[i].bronzeTime);
		}
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_BoughtCars_ALL));
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_AllSpecialPickups));
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_AllLevelsBronze));
		Assert.False(Achievements.GotAchievement(Achievements.Achievement.Achievement_AllLevelsGold));
		Assert.Equal("Gold medal at " + Unlocks.trackData[1].title, a.GetAchievTitle(Achievements.Achievement.Achievement_GoldMedal_1));
		Assert.Empty(Engine.exceptions);
	}
	
	[Fact]
	public void GameGUIFormatsRaceTimesAndTakesTimeBonusesOffTheClock()
	{
		// Times format as minutes:seconds.hundredths, each field two digits: 65.5 s is 1 min 5.50
		// s, and 600.25 s is 10:00.25.
		Assert.Equal("01:05.50", GameGUI.FormatedTimeString(65.5f));
		Assert.Equal("00:00.00", GameGUI.FormatedTimeString(0));
		Assert.Equal("10:00.25", GameGUI.FormatedTimeString(600.25f));
		Hud();
		Play.Until(() => GameGUI.SP.raceStarted);
		Assert.True(GameGUI.SP.raceStarted);
		float before = GameGUI.SP.raceTime;
		// A 2 s bonus comes off the clock while 1 s of racing adds to it, so after one second
		// raceTime is before + 1 - 2 = before - 1.
		GameGUI.SP.AddTimeBonus(2);
		Engine.Run(1);
		Assert.Equal(before - 1, GameGUI.SP.raceTime, 1);
	}
	
	[Fact]
	public void HWRUtilsFindsTransformsAndTellsThePlatform()
	{
		Engine.Reset();
		GameObject car = Scenes.CarBody("Car");
		// FindTransform matches the root itself and descendants at any depth, but only by whole
		// name, so "Wheel" finds nothing.
		Assert.Same(car.transform, HWRUtils.FindTransform(car.transform, "Car"));
		Assert.Equal("Axles", HWRUtils.FindTransform(car.transform, "WheelRL").parent.name);
		Assert.Null(HWRUtils.FindTransform(car.transform, "Wheel"));
		// FindTransform_Contains matches part of a name and returns WheelFL, the first wheel it
		// meets.
		Assert.Equal("WheelFL", HWRUtils.FindTransform_Contains(car.transform, "Wheel").name);
		Assert.True(HWRUtils.HasKeyboard() && !HWRUtils.IsMobile());
		// On iPhone there is no keyboard and the device is mobile; IsIPad depends on deviceModel
		// naming an iPad, and is false again on Android with the same model.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Assert.False(HWRUtils.HasKeyboard() || !HWRUtils.IsMobile() || MINEVELGameAPI.IsIPad());
		SystemInfo.deviceModel = "iPad3,4";
		Assert.True(MINEVELGameAPI.IsIPad());
		Application.platform = RuntimePlatform.Android;
		Assert.False(MINEVELGameAPI.IsIPad());
	}
	
	[Fact]
	public void AnalyticsReachFlurryOnlyOnceDaltavikAPIHasItsSDK()
	{
		string text = Play.Log(() =>
		{
			Engine.Reset();
			// An event sent before any scene is loaded is not logged.
			MINEVELAnalyticsLayer.TrackEvent("Early");
			Scenes.Register();
			Application.LoadLevel(0);
			Engine.Step();
			MINEVELAnalyticsLayer.TrackEvent("Menu", "open", "options");
			// With DaltavikAPI's instance cleared, events no longer reach Flurry, so NoSdk is
			// missing from the log.
			DaltavikAPI.SP.instance = null;
			MINEVELAnalyticsLayer.TrackTimedEvent("NoSdk");
		});
		Assert.DoesNotContain("Early", text);
		// Loading level 0 and stepping once logs the launch event; an event with a key and value
		// is logged as its name followed by key=value.
		Assert.Contains("FlurryAndroid.logEvent App_lauched", text);
		Assert.Contains("FlurryAndroid.logEvent Menu open=options", text);
		Assert.DoesNotContain("NoSdk", text);
	}
}
