/*
 * Swaps the main texture on this object and any child whose name contains "Wheel" and has a
 * Renderer: Awake applies wheel and UpgradeWheel applies wheel2.
 */
using UnityEngine;

public class SwitchWheel : MonoBehaviour {
	
	public Texture wheel, wheel2;
	
	// Use this for initialization
	void Awake () {
		SetWheelTexture(wheel);
	}
	
	public void UpgradeWheel()
	{
		SetWheelTexture(wheel2);
	}
	
	void SetWheelTexture(Texture text)
	{
		Transform[] wheels = GetComponentsInChildren<Transform>();
		foreach (Transform w in wheels)
		{
			if (w.name.IndexOf("Wheel") != -1)
			{
				Renderer r = w.GetComponent<Renderer>();
				if (r != null)
					r.material.mainTexture = text;
			}
		}
	}
}
