/*
 * Frees unused assets, waits one second, forces a garbage collection and waits two more. It then
 * loads loadLevel, or the next scene index when loadLevel is negative, and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class LoadNextSceneDelayed : MonoBehaviour {

	public int loadLevel = -1;
	
	IEnumerator Start() {
		// force a unload of ALL other scenes.
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(1.0f);
		
		System.GC.Collect();
		yield return new WaitForSeconds(2.0f);
		
		if(loadLevel >= 0) {
			Application.LoadLevel(loadLevel);
		} else {
			Application.LoadLevel(Application.loadedLevel + 1);
		}

		Destroy(gameObject);
	} // Start
} // LoadNextSceneDelayed
