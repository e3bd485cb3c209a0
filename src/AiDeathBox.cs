/*
 * Trigger volume that calls Destroy on the Goon of any collider tagged Enemy.
 */
using UnityEngine;

public class AiDeathBox : MonoBehaviour
{
	void OnTriggerEnter(Collider target)
	{
		if(target.gameObject.tag == "Enemy")
		{
			Goon goon = target.gameObject.GetComponent<Goon>();
			goon.Destroy();
		}
	}
}
