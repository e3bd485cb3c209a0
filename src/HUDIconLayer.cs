/*
 * Keeps a static registry of all icons, and each layer camera recomputes the icons whose layerID
 * matches its own. Before culling it marks every icon dirty if camera position, rotation,
 * projection or screen size changed since its previous call. It also moves icons of other layers
 * to Unity layer 0 and restores their saved layers after rendering.
 */
using System.Collections.Generic;
using UnityEngine;
public class HUDIconLayer : MonoBehaviour {
	Vector3 pos;
	Quaternion rot;
	Matrix4x4 pro;

	[HideInInspector]
	public Camera HUDCamera;
	[HideInInspector]
	public Transform HUDTransform;
	public int layerID;

	static List<HUDIcon> icons = new List<HUDIcon>();
	/// <summary>
	/// Holds the Unity layers to restore in OnPostRender. Register uses Add, so registering the
	/// same icon twice throws.
	/// </summary>
	static Dictionary<HUDIcon, int> iconLayers = new Dictionary<HUDIcon, int>();

	public static void Register(HUDIcon icon) {
		icons.Add(icon);
		iconLayers.Add(icon, icon.gameObject.layer);
	}

	public static void Unregister(HUDIcon icon) {
		icons.Remove(icon);
		iconLayers.Remove(icon);
	}

	void Awake() {
		HUDCamera = camera;
		HUDTransform = transform;
	}

	void Start() {
		Master2D.SubscribeToResolutionUpdates(this);
	}

	void Recalculate(HUDIcon icon)
	{
		if (icon.layerID == layerID)
		{
			if (icon.layer==null )
				icon.layer = this;

			icon.UpdatePosition();
		}
	}

    void OnResolutionChanged()
    {
		foreach(HUDIcon icon in icons) {
			Recalculate(icon);
		}
	}

	int width, height;
	void OnPreCull()
	{
		Vector3 currentPos = HUDTransform.position;
		Quaternion currentRot = HUDTransform.rotation;
		Matrix4x4 curPro = camera.projectionMatrix;
		
		foreach(HUDIcon icon in icons) {

			if(icon.layerID != layerID) {
				iconLayers[icon] = icon.gameObject.layer;
				icon.gameObject.layer = 0;
			}
			
		
			// Compares with the values stored at the end of this camera's previous OnPreCull.
			if(pos != currentPos || rot != currentRot || pro != curPro || width != Screen.width || height != Screen.height)
				icon.dirty = true;
			Recalculate(icon);
		}
		width=Screen.width;
		height=Screen.height;
		pro = curPro;
		pos = currentPos;
		rot = currentRot;
	}

    void OnPostRender()
    {
		foreach (HUDIcon icon in icons)
		{
			if(icon.layerID != layerID) {
				icon.gameObject.layer = iconLayers[icon];
			}
		}
    }
}
