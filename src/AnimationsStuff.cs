using UnityEngine;

public class Animationsstuff : MonoBehaviour {
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
		
	}

	public Transform[] skidmarks;
	public AudioSource skidding;
	
	public AudioSource music;
	public AudioClip intro;
	public AudioClip end;
	public AudioClip flash;

	/// <summary>
	/// Start the slow motion.
	/// </summary>
	public void StartSlowMotion() {
		SetPitch(0.6f);
		Time.timeScale = 0.2f;
	}
	
	/// <summary>
	/// Sets the pitch of all the audiosources the level.
	/// </summary>
	/// <param name='pitch'>
	/// New pitch value.
	/// </param>
	private void SetPitch(float pitch) {
		//no beatles!
		foreach(AudioSource a in Resources.FindObjectsOfTypeAll(typeof(AudioSource))) {
			a.pitch = pitch;
		}
		music.pitch = 1;
	}
	
	/// <summary>
	/// Stop the slow motion.
	/// </summary>
	public void StopSlowMotion(float amount) {
		SetPitch(1);
		Time.timeScale = amount;
	}
	
	/// <summary>
	/// Start the skidding.
	/// </summary>
	public void StartSkidding() {
		foreach(Transform t in skidmarks) {
			t.gameObject.SetActive(true);
		}
		
		skidding.Play();
	}
	
	public void FlashSound() {
		audio.PlayOneShot(flash);
	}
	
	/// <summary>
	/// Stop the skidding.
	/// </summary>
	public void StopSkidding () {
		
		foreach(Transform t in skidmarks) {
			t.gameObject.SetActive(false);
		}
		
		skidding.Stop();
	}
	
	public void StartMusic() {
		audio.PlayOneShot(intro);
		
		Invoke("PlayLoop", intro.length);
	}
	
	  private void PlayLoop() {
		
		music.Play();
	}
	  
	private void PlayHimOff() {
		audio.volume = 0.6f;
		audio.PlayOneShot(end);
	}
}
