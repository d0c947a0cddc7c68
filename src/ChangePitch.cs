/*
 * Gives the attached AudioSource a random pitch between 0.8 and 1.2 when it starts.
 */
using UnityEngine;

public class ChangePitch : MonoBehaviour {
	AudioSource source;
	// Use this for initialization
	void Start () {
		source = GetComponent<AudioSource>();
		source.pitch = Random.Range(0.8f, 1.2f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
