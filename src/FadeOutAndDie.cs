/*
 * After fadeAfterSeconds, swaps the shader on the child skinned mesh's material and fades its
 * colour alpha from 1 to 0 over fadeTime, then destroys the material instance and the GameObject.
 */
using UnityEngine;
using System.Collections;

public class FadeOutAndDie : MonoBehaviour {
	public  Shader 	shader;
	public	float	fadeAfterSeconds = 3;
	public	float	fadeTime		 = 1;
	
	// Use this for initialization
	void Start () {
		StartCoroutine("CleanUp");
	}
	
	IEnumerator CleanUp() 
	{
		yield return new WaitForSeconds(fadeAfterSeconds);
		Renderer rennie = GetComponentInChildren<SkinnedMeshRenderer>();
		rennie.material.shader = shader;
		Timer t = new Timer(fadeTime);
		while (t) {
			rennie.material.SetColor("_Color", new Color(1,1,1,1-t.progress));
			yield return null;
		}
		rennie.material.SetColor("_Color", new Color(1,1,1,0));		
		Destroy(rennie.material);
		Utils.SafeDestroy(gameObject);
	}
}
