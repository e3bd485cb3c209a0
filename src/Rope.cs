/*
 * Draws a textured two-point line from the Character transform to the Hook transform, refreshing
 * both ends every frame.
 */
using UnityEngine;

public class Rope : MonoBehaviour
{
	public Transform Hook;
	public Transform Character;
	public Texture2D texture;
	public float width = 0.025f;
	public Color color;

	private LineRenderer line;

	void Start()
	{
		line = gameObject.AddComponent<LineRenderer>();
		line.SetVertexCount(2);
		line.SetWidth(width, width);
		line.SetColors(color, color);
		line.material = new Material(Shader.Find("Simple/OpaqueNoFog"));
		line.material.SetTexture("_MainTex", texture);
		line.material.color = new Color(1, 1, 1, 0);

		// SwitchOn runs at once and then every second, re-enabling the line if it was turned off.
		InvokeRepeating("SwitchOn", 0, 1);
	}

	void SwitchOn()
	{
		if (!line.enabled)
		{
			line.enabled = true;
		}
	}

	void LateUpdate()
	{
		line.SetPosition(0, Character.position);
		line.SetPosition(1, Hook.position);
	}

}
