/*
 * Plays the death clip on the body that Goon.Destroy moved here, switches to the given shader,
 * fades the body out over half a second and then destroys itself.
 */
using UnityEngine;
using System.Collections;

public class GoonDeath : MonoBehaviour {
	
	public Shader shader;
	public string anim_die = "knock down";
	private Renderer renderer;
	private Animation anim;
	private Timer destroyTimer;
	
	IEnumerator Start () {
		anim = GetComponentInChildren<Animation>();
		anim.Stop();
		anim.CrossFade(anim_die);
		
		while(anim[anim_die].normalizedTime < 1)
			yield return null;
		
		yield return StartCoroutine(FadeOut(.5f));
		Destroy(gameObject);
	}
	
	IEnumerator FadeOut(float fadeTime){
		
		renderer = GetComponentInChildren<SkinnedMeshRenderer>();
		renderer.material.shader = shader;
		
		Timer t = new Timer(fadeTime);
		while(t){
			// Alpha falls from 1 to 0 as the timer progresses.
			renderer.material.SetColor("_Color", new Color(1,1,1,1 - t.progress));
			yield return null;
		}
	}
}
