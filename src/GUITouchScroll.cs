/*
 * Turns one-finger or left-mouse drags into a vertical scroll offset with inertia. While the
 * finger or button is held, each frame's y movement is stored in currentDiff and added to
 * scrollPosition. On release, a fast enough last movement becomes a velocity that decays linearly
 * to zero over one second.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUITouchScroll : MonoBehaviour  {
 
	const float inertiaDuration = 1.0f;
	float scrollVelocity;
	float timeTouchPhaseEnded;
	public Vector2 scrollPosition;
	public float currentDiff = 0.0f;
	bool mouseWasClicked = false;
	Vector3 lastMousePs;
	public static GUITouchScroll SP;
	
	void Awake()
	{
		SP = this;
	}
	/// <summary>
	/// The mouse counts as one touch while the button is down and in the frame it is released, so
	/// the drag branch handles the release frame.
	/// </summary>
	int myTouchCount
	{
		get 
		{
			if (HWRUtils.IsMobile())
				return Input.touchCount;
			
			return (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)?1:0);
		}
	}
	void Update () {
		currentDiff = 0;
		if (myTouchCount == 1)
		{
			if (HWRUtils.IsMobile())
			{
				Touch touch = Input.touches[0];
		
				if (touch.phase == TouchPhase.Began)
				{
					
					currentDiff = scrollVelocity = 0;
				}
		
				else if (touch.phase == TouchPhase.Moved)
				{
					currentDiff = touch.deltaPosition.y;
					scrollPosition.y += currentDiff;
				}
		
				else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					// Add inertia
					// I = d/t
					if (Mathf.Abs(touch.deltaPosition.y) >= 10)
						scrollVelocity = (int)(touch.deltaPosition.y / touch.deltaTime);
					
					timeTouchPhaseEnded = Time.time;
				}
			}
			else
			{
				bool startedClicking = false;
				bool stoppedClicking = false;
				
				if (!mouseWasClicked && Input.GetMouseButton(0))
					startedClicking = true;
				
				if (mouseWasClicked && !Input.GetMouseButton(0))
					stoppedClicking = true;
				
				mouseWasClicked = Input.GetMouseButton(0);
				
				currentDiff = (Input.mousePosition.y - lastMousePs.y);
				if (stoppedClicking)
				{
					// A release movement under 10 pixels leaves the velocity at zero. For example,
					// 20 px in 0.02 s gives 1000 px/s.
					if (Mathf.Abs(currentDiff) >= 10)
						scrollVelocity = (int)(currentDiff / Time.deltaTime);

					timeTouchPhaseEnded = Time.time;
				}
				
				else if (startedClicking)
				{
					lastMousePs = Input.mousePosition;
					currentDiff = scrollVelocity = 0;
				}
				else if (Input.GetMouseButton(0))
				{
					scrollPosition.y += currentDiff;
				}
				
				lastMousePs = Input.mousePosition;
			}
		}
		
		else if (scrollVelocity != 0.0f)
		{
				// slow down over time
				float t = (Time.time- timeTouchPhaseEnded) / inertiaDuration;
				// The speed falls linearly, reaching half the release speed halfway through the
				// second; once t reaches 1, everything resets.
				float frameVelocity = Mathf.Lerp(scrollVelocity, 0, t);
				currentDiff = frameVelocity * Time.deltaTime;
				scrollPosition.y += currentDiff;

				if (t >= 1.0f)
					currentDiff = scrollVelocity = 0.0f;
		}
		
	}
}
