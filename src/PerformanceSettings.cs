/*
 * Sets the physics step and rendering quality from the platform and memory sizes. The static
 * constructor sets the physics step once, before the class is first used. Init then tunes either a
 * race scene or the menu.
 */
using UnityEngine;

public class PerformanceSettings : MonoBehaviour
{
	/// <summary>
	/// Mobile uses 0.04 s steps (25 per second) on super high-end devices and 0.05 s (20 per
	/// second) otherwise. Other platforms use 0.025 s (40 per second).
	/// </summary>
	static PerformanceSettings()
	{
		if( Application.platform == RuntimePlatform.Android ||
			Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (PerformanceSettings.IsSuperHighEndDevice() == true)
			{
				Time.fixedDeltaTime = 0.04f;
			}
			else
			{
				Time.fixedDeltaTime = 0.05f;
			}
		}
		else
		{
			Time.fixedDeltaTime = 0.025f;
		}
		
	}
	
	/// <summary>
	/// Only ever shortens the step: at 25 fps or more, 0.05 drops to 0.04, while 0.025 is left
	/// alone.
	/// </summary>
	public static void AdjustPhysicsBasedOnFPS(int fps)
	{
		if(fps >= 25)
		{
			if(Time.fixedDeltaTime > 0.04f)
				Time.fixedDeltaTime = 0.04f;
		}
	}
	
	public static bool IsSuperHighEndDevice() {
		
		if(SystemInfo.systemMemorySize >= 512 && SystemInfo.graphicsMemorySize >= 256) {
			
			return true;
			
		}
		
		return false;
		
	}
	
	public static bool IsLowEndDevice() {
		
		// The thresholds differ from IsSuperHighEndDevice, so 512 MB of system memory with 200 MB
		// of graphics memory is neither low end nor super high end.
		if ((SystemInfo.systemMemorySize >= 512) && (SystemInfo.graphicsMemorySize > 130)) {
			
			return false;
			
		}
		
		return true;
	}
	
	
	public static void Init()
	{
		Debug.Log(   SystemInfo.deviceModel + " type=" + SystemInfo.deviceType +
			" systemMemorySize=" + SystemInfo.systemMemorySize +
			" graphicsPixelFillrate=" + SystemInfo.graphicsPixelFillrate +
			" graphicsMemorySize=" + SystemInfo.graphicsMemorySize);
		
		
		// Scene indices 0 and 1 count as menu; 2 and above count as races.
		if(Application.loadedLevel >= 2)
			SetupGame();
		else
			SetupMenu();
	}
	
	public static void SetGameResolution(){
	}
	
	private static void SetupGame()
	{
		if(PerformanceSettings.IsSuperHighEndDevice())
		{
			QualitySettings.antiAliasing = 2;
		}else
		{
			QualitySettings.antiAliasing = 0;
		}
		Terrain t = FindObjectOfType(typeof(Terrain))as Terrain;
		// The mobile-or-desktop branch below runs regardless, so a low-end mobile device gets both
		// sets of terrain caps.
		if(IsLowEndDevice())
		{
			RenderSettings.fog = false;
			if(t != null)
			{
				if(t.basemapDistance > 700)
					t.basemapDistance = 700;
				t.castShadows = false;
				if(t.heightmapPixelError < 50)
					t.heightmapPixelError = 50;
				t.detailObjectDistance = 0;
				t.terrainData.treeInstances = new TreeInstance[0];
				
			}
			
		}if(HWRUtils.IsMobile())
		{
			if(t != null)
			{
				
				if(t.heightmapPixelError < 25)
					t.heightmapPixelError = 25;
				if(t.detailObjectDistance > 150)
					t.detailObjectDistance = 150;
				if(t.basemapDistance > 1000)
					t.basemapDistance = 1000;
				if(t.treeBillboardDistance > 1)
					t.treeBillboardDistance = 1;
				if(t.treeCrossFadeLength > 0)
					t.treeCrossFadeLength = 0;
				t.castShadows = false;
				if(t.treeDistance > 600)
					t.treeDistance = 600;
				
				if(t.terrainData.name == "Level7")
				{
					
				}
				
			}
			
		}else
		{
			if(t != null)
			{
				if(t.heightmapPixelError < 20)
					t.heightmapPixelError = 20;
			}
		}
		
		
	}
	
	private static void SetupMenu()
	{
		if(PerformanceSettings.IsLowEndDevice())
			QualitySettings.antiAliasing = 0;
		else if(Application.platform == RuntimePlatform.Android)
		{
			// Android gets 4x anti-aliasing only on super high-end devices; otherwise the level is
			// left unchanged.
			if(PerformanceSettings.IsSuperHighEndDevice())
				QualitySettings.antiAliasing = 4;
		} else 
			QualitySettings.antiAliasing = 4;
	}
	
}
