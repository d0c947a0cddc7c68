/*
 * While visible, turns this object each frame to face the main camera, with down as up.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {
	Transform transCache;
	Transform camTrans;
	Renderer rendCache;
	void Awake() {
		transCache = transform;
		camTrans = Camera.main.transform;
		rendCache = renderer;
	}
	void Update() {
		
		if(rendCache.isVisible)
			transCache.LookAt(camTrans, new Vector3(0, -1, 0));
	}
}
