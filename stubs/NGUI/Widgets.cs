// Stand-in for the NGUI plug-in: widgets, panels, checkboxes and anchors.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
}

public class UIFilledSprite : UISprite
{
	public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
	public Material material;

	public Texture mainTexture
	{
		get { return material != null ? material.mainTexture : null; }
	}
}

public class UIPanel : MonoBehaviour
{
}

public class UICheckbox : MonoBehaviour
{
	public bool isChecked;
	public bool startsChecked;
}

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset;
	Vector3 origin;
	bool placed;

	public void Update()
	{
		if (!placed)
		{
			origin = transform.localPosition;
			placed = true;
		}
		// Shifts the first position by relativeOffset times screen size; NGUI instead aligns to a
		// screen side through a camera.
		transform.localPosition = origin + new Vector3(relativeOffset.x * Screen.width, relativeOffset.y * Screen.height, 0f);
	}
}
