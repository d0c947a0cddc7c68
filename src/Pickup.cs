/*
 * Runs a collectible on the track. It waits for settings to load and removes a special that was
 * already found, and it spins visible non-special graphics. When a player car touches it, it
 * applies its reward once and destroys itself. Cash and nitro pickups feed the shared message
 * tween, whose static counter shapes the cash text and raises the pickup sound's pitch during
 * quick chains.
 */
using System;
using System.Collections;
using UnityEngine;

public class Pickup : MonoBehaviour
{
	public PickupType pickupType;
	public AudioClip sound;
	private Transform graphicTrans;
	private Renderer childRenderer;
	private bool collected;

	private void Awake()
	{
		if (HWRUtils.IsMobile())
		{
			foreach (Animation animation in base.GetComponentsInChildren<Animation>())
			{
				animation.playAutomatically = false;
				animation.Stop();
			}
		}
		this.graphicTrans = base.transform.FindChild("Graphic");
		this.childRenderer = base.transform.GetComponentInChildren<Renderer>();
	}

	private IEnumerator Start()
	{
		// HasSpecialPickupForLevel reads saved progress, so the check polls once per frame until
		// settings report loaded.
		while (!DaltavikAPI.SP.HasLoadedSettings())
		{
			yield return 0;
		}
		if (this.pickupType == PickupType.Special && Unlocks.HasSpecialPickupForLevel(Unlocks.GetCurrentTrack()))
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		yield break;
	}

	private void Update()
	{
		if (this.pickupType == PickupType.Special)
		{
			return;
		}
		if (this.childRenderer.isVisible)
		{
			this.graphicTrans.RotateAroundLocal(Vector2.up, Time.deltaTime);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		PlayerCar car = other.transform.root.GetComponent<PlayerCar>();
		if (car != null)
		{
			// Destroy only takes effect at the end of the frame, so this flag stops a second
			// collider of the same car from collecting the pickup twice.
			if (this.collected)
			{
				return;
			}
			this.collected = true;
			if (this.pickupType == PickupType.Credits)
			{
				if (!NGUIhooks.SP.pickupMessageTween.label.text.Contains(" Cash!"))
				{
					PickupMessageTween.pickupCounter = 0;
				}
				// The counter is read before SetText adds 1, so a chain shows +20, +40, +60 until
				// the message times out or changes type.
				NGUIhooks.SP.pickupMessageTween.SetText("+" + (PickupMessageTween.pickupCounter * 20 + 20) + " Cash!", 1);
				GameGUI.SP.AddCreditsBonus(20);
				GameGUI.SP.coinsCollected++;
			}
			else if (this.pickupType == PickupType.Nitro)
			{
				if (!NGUIhooks.SP.pickupMessageTween.label.text.Contains("nitro"))
				{
					PickupMessageTween.pickupCounter = 0;
				}
				NGUIhooks.SP.pickupMessageTween.SetText("Extra nitro!", 2);
				GameGUI.SP.boostLeft += 8f;
				// Example: 95 + 8 = 103 is clamped to boostMax when that is lower, otherwise to
				// 100; the bar gets boostLeft scaled so that 100 fills it.
				if (GameGUI.SP.boostLeft > GameGUI.SP.boostMax)
				{
					GameGUI.SP.boostLeft = GameGUI.SP.boostMax;
				}
				else if (GameGUI.SP.boostLeft > 100f)
				{
					GameGUI.SP.boostLeft = 100f;
				}
				NGUIhooks.SP.SetNitroBar(GameGUI.SP.boostLeft * 0.01f);
				GameGUI.SP.nitroCollected++;
			}
			else
			{
				Unlocks.GetSpecialPickupForLevel(Unlocks.GetCurrentTrack());
				NGUIhooks.SP.pickupMessageTween.SetText("Found special pick up " + Unlocks.GetTotalSpecials() + "/" + Unlocks.GetTotalAvailableTracks(), 0);
				MINEVELAnalyticsLayer.TrackEvent("Game_Special_Collect", "track", Unlocks.GetCurrentSceneIdentifier());
			}
			// Pitch uses the counter after SetText has added to it: five chained cash pickups give
			// 1 + 5/25 = 1.2.
			GameGUI.SP.audio.pitch = 1f + PickupMessageTween.pickupCounter / 25f;
			GameGUI.SP.audio.PlayOneShot(this.sound);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
