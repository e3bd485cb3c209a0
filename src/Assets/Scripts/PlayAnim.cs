/*
 * Sets the named clip's speed, then crossfades into it on start.
 */
using UnityEngine;

public class PlayAnim : MonoBehaviour {

	public string anim;
	public float fadeInTime;
	public float speed;

	void Start () {

		animation[anim].speed = speed;
		animation.CrossFade(anim, fadeInTime);

	}
}
