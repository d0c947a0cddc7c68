/*
 * Loads a scene through a fresh GameObject. PrepareLoadLevel stores the target in static fields
 * and attaches a KillScene, whose Start coroutine does the load. On mobile platforms, or when
 * loading from scene 0, the load is synchronous. Elsewhere an asynchronous load holds activation
 * back for at least two seconds while loadingProgress is updated each frame. CleanMeshes,
 * CleanAudio and Serialize replace meshes, textures, clips and other asset references with empty
 * objects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Reflection;

public class KillScene : MonoBehaviour {
	
	public static float loadingProgress;
	
	private float startTime;
	
	public static void PrepareLoadLevel(int level) {
		loadLevel = level;
		loadLevelName = string.Empty;
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(new GameObject(),Vector3.zero,Quaternion.identity);
		go.AddComponent<KillScene>();
	}
	
	public static void PrepareLoadLevel(string level) {
		loadLevel = -1;
		loadLevelName = level;
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(new GameObject(),Vector3.zero,Quaternion.identity);
		go.AddComponent<KillScene>();
	}
	
	/// <summary>
	/// A value of -1 means load by loadLevelName instead; each overload sets both fields, and a
	/// second call before Start runs replaces the target.
	/// </summary>
	static int loadLevel = -1;
	static string loadLevelName = string.Empty;
	

	
	IEnumerator Start() {
		startTime = Time.time;
		loadingProgress = 0;
		if(HWRUtils.IsMobile() || Application.loadedLevel == 0) {
			
			if(loadLevel != -1) {
				Application.LoadLevel(loadLevel);
			} else {
				Application.LoadLevel(loadLevelName);
			}
		} else {
			AsyncOperation oper;
			if(loadLevel != -1) {
				
				oper = Application.LoadLevelAsync(loadLevel);
			} else {
				
				oper = Application.LoadLevelAsync(loadLevelName);
			}
			// While activation is blocked, progress stops short of 1, so loadingProgress climbs
			// but the scene cannot switch before the two-second minimum.
			oper.allowSceneActivation = false;
			while(!oper.isDone) {
				if(Time.time - startTime > 2.0f)
				{
					oper.allowSceneActivation = true;
				}
				loadingProgress = oper.progress;
				yield return 0;
			}
		}
		yield break;
	}
	
	public void CleanMeshes() {
		foreach(MeshRenderer rend in (MeshRenderer[])Resources.FindObjectsOfTypeAll(typeof(MeshRenderer))) {
			MeshFilter filter = rend.GetComponent<MeshFilter>();
			if(filter != null) {
				filter.mesh = new Mesh();
			}
			rend.material.mainTexture = new Texture();
		}
	}
	
	public void CleanAudio() {
		foreach(AudioSource src in (AudioSource[])Resources.FindObjectsOfTypeAll(typeof(AudioSource))) {
			src.clip = new AudioClip();
		}
	}
	
	// from randomise all
	private static void Serialize(Component comp) {
		Type rType = comp.GetType();
			// Get all the public instance members, also inherited
		MemberInfo[] sFields = rType.GetMembers(
		  BindingFlags.Instance | BindingFlags.Public
		);

		// Only public instance fields change, and a value must match a listed type exactly, so
		// subclasses are left alone; Transform fields are cleared to null.
		foreach(MemberInfo memberInf in sFields) {
			
			FieldInfo fInfo = rType.GetField(memberInf.Name);
			object data = null;
			if(fInfo != null) {
				data = fInfo.GetValue(comp);
				if(data == null) continue;
				
				if(data.GetType() == typeof(Texture2D)) {
					fInfo.SetValue(comp, new Texture2D(0, 0));
				} else if(data.GetType() == typeof(Texture2D[])) {
					fInfo.SetValue(comp, new Texture2D[]{});
				} else if(data.GetType() == typeof(AudioClip[])) {
					fInfo.SetValue(comp, new AudioClip[]{});
				} else if(data.GetType() == typeof(AudioClip)) {
					fInfo.SetValue(comp, new AudioClip());
				} else if(data.GetType() == typeof(RenderTexture)) {
					fInfo.SetValue(comp, new RenderTexture(0,0,0));
				} else if(data.GetType() == typeof(Transform)) {
					fInfo.SetValue(comp, null);
				} else if(data.GetType() == typeof(GUISkin)) {
					fInfo.SetValue(comp, new GUISkin());
				} else if(data.GetType() == typeof(Renderer)) {
					fInfo.SetValue(comp, new Renderer());
				} else if(data.GetType() == typeof(Mesh)) {
					fInfo.SetValue(comp, new Mesh());
				}
			}
		}
	}
} // KillScene
