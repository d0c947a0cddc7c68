/*
 * Turns touches, device tilt and keyboard axes into the steering, throttle and boost values that
 * the car reads through the getters. SetupInputScreen runs once from Start. It projects the NGUI
 * button colliders into screen rectangles after adjusting the anchors for iPad and desktop. Each
 * Update clears the pressed flags in NGUIhooks and sets them again from touches inside those
 * rectangles. It then derives steering and throttle from the flags, falling back to keyboard axes,
 * drains the shared boost gauge in GameGUI, and respawns the car or shows a prompt when the car is
 * stuck.
 */
using UnityEngine;

//This class uses touch buttons and tilt input
public class CarInput : MonoBehaviour
{

    public static CarInput SP;
    public bool useButtonControls = true;
	Car car;
	float steeringInput;
	float motorInput;
	bool useSpeedBoost;
	PlayerCar playerCar;
	NGUIhooks nguiHooks;
	public bool didSetup;
	
	static Rect buttonLeft = new Rect(0, 0, 0, 0);
    static Rect buttonRight = new Rect(0, 0, 0, 0);
    static Rect buttonGas = new Rect(0, 0, 0, 0);
    static Rect buttonReverse = new Rect(0, 0, 0, 0);
	static Rect buttonBoost = new Rect(0, 0, 0, 0);
	
	
	/// <summary>
	/// Projects the minimum and maximum corners of the bounds to screen pixels. The rectangle
	/// starts at the projected minimum and takes its size from the difference between the two
	/// points.
	/// </summary>
	static Rect BoundsToScreenRect(Camera cam, Bounds bounds)
	{
		
		// Get the farthest and the nearest corner (this works best with simple convex meshes)
		Vector3 v3Max = bounds.center + bounds.extents;
		Vector3 v3Min = bounds.center - bounds.extents;
		// Project to screen space
		v3Max = cam.WorldToScreenPoint( v3Max );
		v3Min = cam.WorldToScreenPoint( v3Min );
		
		return new Rect( v3Min.x, v3Min.y, v3Max.x - v3Min.x, v3Max.y - v3Min.y);
	}

	
	void Awake()
	{
		SP = this;
		playerCar = GetComponent< PlayerCar >();
		car = GetComponent< Car >();
	}
	
	void Start()
	{
		nguiHooks = NGUIhooks.SP;
		
		// Only the exact string "true" turns tilt on. Any other value keeps button steering.
		useButtonControls = PlayerPrefs.GetString("tiltControls", "false") != "true";
		
        SetupInputScreen();

		GameGUI.SP.SetCameraStart();
	}
	
	void SetupInputScreen()
	{
		// The flag is set before the scene lookups, so a missing MobileButtons object still stops
		// any later retry.
		if(didSetup)
			return;
		
		didSetup = true;
		
		GameObject go = GameObject.Find("/GamePrefab/UI_HWR/MobileButtons");
		
		if(go == null)
			return;
		
		Transform anchor = go.transform;
	    
        Transform hudAnchor = GameObject.Find("/GamePrefab/UI_HWR/NewHUD").transform;
        
        Camera uiCam = anchor.parent.GetComponentInChildren< Camera >();

		UIAnchor uia;

        // Calling Update applies the raised anchors at once. The colliders are then already in
        // their final place when their bounds are read below.
        if (MINEVELGameAPI.IsIPad())
        {
            // move down a bit
            uia = anchor.FindChild("Anchor - Bottom Left").GetComponent<UIAnchor>();
            uia.relativeOffset = new Vector2(0.0f, 0.18f);
            uia.Update();

            uia = anchor.FindChild("Anchor - Bottom Right").GetComponent<UIAnchor>();
            uia.relativeOffset = new Vector2(0.0f, 0.18f);
            uia.Update();
	        
			uia = hudAnchor.FindChild("Anchor_BottomRight").GetComponent<UIAnchor>();
            uia.relativeOffset = new Vector2(0.0f, 0.1f);
            uia.Update();
		}

		// Away from mobile, the ResetCar and ChangeCamera HUD buttons are removed.
		if(!HWRUtils.IsMobile())
		{
			UIAnchor a = hudAnchor.FindChild("Anchor_TopLeft").GetComponent<UIAnchor>();
			Transform t = a.transform.FindChild("ResetCar");
			Destroy(t.gameObject);
			t = a.transform.FindChild("ChangeCamera");
			Destroy(t.gameObject);
		}
		
		
		// SETUP buttons
		
		buttonLeft = BoundsToScreenRect(uiCam, anchor.transform.FindChild("Anchor - Bottom Left/ButtonLeft").collider.bounds);
		buttonRight = BoundsToScreenRect(uiCam, anchor.FindChild("Anchor - Bottom Left/ButtonRight").collider.bounds);
		buttonGas = BoundsToScreenRect(uiCam, anchor.FindChild("Anchor - Bottom Right/ButtonGas").collider.bounds);
		buttonReverse = BoundsToScreenRect(uiCam, anchor.FindChild("Anchor - Bottom Right/ButtonBack").collider.bounds);
		buttonBoost = BoundsToScreenRect(uiCam, anchor.FindChild("Anchor - Bottom Right/ButtonBoost").collider.bounds);

        // Snaps the hit areas to the screen edges. Left starts at x 0. Right starts at its own
        // width, which puts it flush beside a left button of equal width. Gas is flush with the
        // right edge, reverse sits one width further left, and boost shares gas's x with its y
        // scaled by 0.85.
        buttonLeft = new Rect(0, buttonLeft.yMin, buttonLeft.width, buttonLeft.height);
        buttonRight = new Rect(buttonRight.width, buttonRight.yMin, buttonRight.width, buttonRight.height);
        buttonGas = new Rect(Screen.width - buttonGas.width, buttonGas.yMin, buttonGas.width, buttonGas.height);
        buttonReverse = new Rect(Screen.width - buttonReverse.width * 2, buttonReverse.yMin, buttonReverse.width, buttonReverse.height);
        buttonBoost = new Rect(Screen.width - buttonBoost.width, buttonBoost.yMin * 0.85f, buttonBoost.width, buttonBoost.height);
	}
	
	
	public float GetThrottle()
	{
		return motorInput;
	}
	
	public float GetSteering()
	{
		return steeringInput;
	}
	
	/// <summary>
	/// Boost reports true only while the gauge is non-zero.
	/// </summary>
	public bool GetSpeedBoost()
	{
        if (GameGUI.SP.boostLeft != 0)
            return useSpeedBoost;
        return false;
	}
	
	public bool GetHandBrake()
	{
		return false;
	}
	
	bool PositionInsideRect(Vector3 pos, Rect rec)
	{
		// The bounds are strict, so a touch exactly on an edge misses.
		return pos.x > rec.xMin && pos.x < rec.xMax && pos.y > rec.yMin && pos.y < rec.yMax;
	}
	
	void Update()
	{
		bool validSteeringInput = false;
        bool validMotorInput = false;
        useSpeedBoost = false;
        // Clearing the flags every frame makes a lifted finger release its button.
        nguiHooks.buttonPressedLeft = false;
        nguiHooks.buttonPressedRight = false;
        nguiHooks.buttonPressedGas = false;
        nguiHooks.buttonPressedReverse = false;
        nguiHooks.buttonPressedBoost = false;
		// Tilt doubles the sideways acceleration and clamps it, for example 0.3 becomes 0.6. The
		// keyboard axis is added on top, so the sum can reach 2.
		if(!useButtonControls)
		{
			float target = Input.acceleration.x * 2;
			
			
			
			steeringInput = Mathf.Clamp(target, -1, 1) + Input.GetAxis("Horizontal");
			validSteeringInput = true;
        }


        for (int i = 0; i < Input.touches.Length; i++)
        {
            Touch touch = Input.touches[i];

            // The else-if chain lets each touch press at most one button, with earlier checks
            // winning on overlap. Left and right count only in button mode.
            if (useButtonControls && PositionInsideRect(touch.position, buttonLeft))
            {
                nguiHooks.buttonPressedLeft = true;
            }

            else if (useButtonControls && PositionInsideRect(touch.position, buttonRight))
            {
                nguiHooks.buttonPressedRight = true;
            }

            else if (PositionInsideRect(touch.position, buttonGas))
            {
                nguiHooks.buttonPressedGas = true;
            }

            else if (PositionInsideRect(touch.position, buttonReverse))
            {
                nguiHooks.buttonPressedReverse = true;
            }

            else if (PositionInsideRect(touch.position, buttonBoost))
            {
                nguiHooks.buttonPressedBoost = true;
            }
        }
		

        if (useButtonControls)
        {
            float target = 0;
            if (nguiHooks.buttonPressedLeft)
            {
                validSteeringInput = true;
                target = -1;
            }
            else
            {
                if (nguiHooks.buttonPressedRight)
                {
                    validSteeringInput = true;
                    target = 1;
                }
                else
                {
                    target = 0;
                }
            }

            // Mathf.Sign(0) is 1. When steering the same way or releasing from the right, steering
            // eases toward the target; at 60 fps it goes 0, -0.1, -0.19. A reversal, or releasing
            // from the left, restarts from 0 (one step toward the target).
            if (Mathf.Sign(target) == Mathf.Sign(steeringInput))
            {
                steeringInput = Mathf.Lerp(steeringInput, target, Time.deltaTime * 6);
            }
            else
            {
                steeringInput = Mathf.Lerp(0, target, Time.deltaTime * 6);
            }
        }

        // Boost also forces full throttle. Priority runs boost, then gas, then reverse.
        if (nguiHooks.buttonPressedBoost)
        {
            validMotorInput = true;
            motorInput = 1;
            useSpeedBoost = true;
        }
        else
        {
            if (nguiHooks.buttonPressedGas)
            {
                validMotorInput = true;
                motorInput = 1;
            }
            else
            {
                if (nguiHooks.buttonPressedReverse)
                {
                    validMotorInput = true;
                    motorInput = -1;
                }
            }
        }

        // In tilt mode steering is already marked valid, so this fallback applies only to button
        // mode with no steering button held.
        if (!validSteeringInput)
            steeringInput = Input.GetAxis("Horizontal");

        if (!validMotorInput)
		{
			motorInput = Input.GetAxis("Vertical");
			// Keyboard boost works only away from mobile and not while car.superStart is set.
			if(!HWRUtils.IsMobile() && !car.superStart)
				useSpeedBoost = Input.GetButton("Speedboost");
		}

		if(!playerCar.isNotControllable)
		{
			// The gauge drains 10 units per second. It drains only after the first 5 seconds and
			// while the game is not paused, and clamps at 0 with the flames hidden.
			if(useSpeedBoost && Time.timeSinceLevelLoad > 5 && Time.timeScale > 0)
			{
				// Update boost left
				GameGUI.SP.boostLeft -= Time.deltaTime * 10.0f;
				GameGUI.SP.nitroTimeUsed += Time.deltaTime;

				if(GameGUI.SP.boostLeft <= 0)
				{
					GameGUI.SP.boostLeft = 0;
					NGUIhooks.SP.EnableFlames(false);
				}
				else
				{
					NGUIhooks.SP.EnableFlames(true);
				}
			}
			else
			{
				NGUIhooks.SP.EnableFlames(false);
			}
			
			// Check if we're stuck. ie reset if car vel is low
			if(motorInput != 0  && rigidbody.velocity.magnitude < 0.5f && Time.timeSinceLevelLoad > 5)
			{
				if(startedInput == 0)
				{
					startedInput = Time.time;
				}
				else if(startedInput < Time.time - 0.5f)
				{
					// Respawn
					
					if(HWRUtils.HasKeyboard())
					{
						NGUIhooks.SP.pickupMessageTween.SetText( "Press R to reset", 0 );
					}
					else
					{
						PlayerCar.SP.RespawnCar();
					}
				}
				
			}
			else
			{
				startedInput = 0;
			}
		}
	}
	
	/// <summary>
	/// Time.time when the stuck condition began. 0 means no timer is running.
	/// </summary>
	float startedInput = 0;
	
	/// <summary>
	/// Clearing the timer after a reset makes the next stuck check start its half-second count
	/// afresh.
	/// </summary>
	public void DidResetCar()
	{
		startedInput = 0;
	}
	
	void OnDisable()
	{
	}
	
	void OnDestroy()
	{
	}
}
