using UnityEngine;

public class Rotate : MonoBehaviour {
	public float x_Rot = 50;
	public float y_Rot = 0;
	public float z_Rot = 0;

	// Update is called once per frame
	void Update () {
	// Rates are degrees per second. Scaling by deltaTime keeps the spin independent of frame rate.
	float x = x_Rot * Time.deltaTime;
	float y = y_Rot * Time.deltaTime;
	float z = z_Rot * Time.deltaTime;

	 transform.Rotate(x, y, z);
	}
}
