/*
 * Keeps a camera's viewport matched to a named 2D element's rectangle, turning the element's
 * top-left GUI y into the bottom-left pixel y a camera uses.
 */
using UnityEngine;

public class Element2DViewport : MonoBehaviour {

	public string element2DIdentifier;
	private Element2D elem;
	public Camera affectedCamera;
	private Rect rect;

	void Start() {
		elem = Master2D.GetElement2D(element2DIdentifier);
		if (affectedCamera == null) {
			affectedCamera = GetComponentInChildren<Camera>();
		}
	}

	Rect From(Rect f) {
		// Example: with a screen height of 600, y 100 and height 200 give y 300.
		f.y = Screen.height - f.height - f.y;
		return f;
	}

	void Update() {
		if (rect != From(elem.rect)) {
			affectedCamera.pixelRect 	= From(elem.rect);
			rect			 			= From(elem.rect);				
		}
	}
}
