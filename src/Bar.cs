using UnityEngine;

/**
* Visual bar that fills its background.
*/
public class Bar : MonoBehaviour
{
	/// Element2D to base the dimensions on.
	public string elem2D;

	private HUDIcon hi;
	private HUDIcon bhi; // Background bar HUDIcon
	private float minVal;
	private float maxVal;

	private Rect fullRect;

	void Start()
	{
		// hi is created here, so Initialize and SetValue must only run after Start.
		hi = gameObject.AddComponent<HUDIcon>();

		fullRect = Master2D.Rectangle(elem2D);

		// Create background stuff.
		GameObject bgGO = new GameObject("bar_background");
		// Parented to the bar's parent rather than the bar, so the background is a sibling of the
		// bar.
		bgGO.transform.parent = gameObject.transform.parent;
		bgGO.layer = 12;
		bhi = bgGO.AddComponent<HUDIcon>();

		// Give it a background.
		bhi.useElement2D = false;
		bhi.rect = fullRect;
		bhi.depth = -1; // One step closer to the camera than the bar.
	}

	/**
	* Set how the bar shoud be configured.
	* @param minVal Minimum value.
	* @param maxVal Maximum value.
	* @param val Actual value.
	* @param color The colour fo the bar.
	* @param backColor The colour of the background.
	*/
	public void Initialize(float minVal, float maxVal, float val, Color color, Color backColor)
	{
		this.minVal = minVal;
		this.maxVal = maxVal;
		SetValue(val);

		hi.texture = GenTex(color);
		bhi.texture = GenTex(backColor);
	}

	/**
	* Change the displayed value.
	* @param val The new value.
	*/
	public void SetValue(float val)
	{
		// Caculate what % the bar should be shown.
		val = Mathf.Clamp(val, minVal, maxVal);
		// Example: min -10, max 10, val 0 shifts to the range 0..20 with val 10, giving 0.5.
		float clampMin = minVal;
		float clampMax = maxVal;
		if (minVal < 0) // Handle negative lower bounds.
		{
			clampMax += Mathf.Abs(clampMin);
			val += Mathf.Abs(clampMin);
			clampMin = 0;
		}
		// Equal minVal and maxVal make the divisor zero.
		float percent = (val - clampMin) / (clampMax - clampMin);

		hi.rect = new Rect(fullRect.x, fullRect.y, percent * fullRect.width, fullRect.height);
	}

	private Texture2D GenTex(Color color)
	{
		Texture2D t = new Texture2D(2, 2);
		// SetPixels needs width*height entries, so four colours for the 2x2 texture.
		Color[] cols = new Color[] { color, color, color, color } ;
		t.SetPixels(cols);
		t.Apply();
		return t;
	}

}
