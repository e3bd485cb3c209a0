using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RagdollReturner
{
	public GameObject ragdoll;
}

public static class Ragdoll
{
	// instantiates ragdollPrefab with each bone placed like the source's bone of the same name
	public static Coroutine CreateAlignedRagdoll(GameObject source, GameObject ragdollPrefab, RagdollReturner result)
	{
		return Coroutines.Run(Create(source, ragdollPrefab, result));
	}
	
	static IEnumerator Create(GameObject source, GameObject ragdollPrefab, RagdollReturner result)
	{
		GameObject ragdoll = (GameObject)Object.Instantiate(ragdollPrefab, source.transform.position, source.transform.rotation);
		
		Dictionary<string, Transform> bones = new Dictionary<string, Transform>();
		foreach(Transform bone in source.GetComponentsInChildren<Transform>())
		{
			// If the source has several bones with the same name, the last one enumerated is used.
			bones[bone.name] = bone;
		}
		foreach(Transform bone in ragdoll.GetComponentsInChildren<Transform>())
		{
			Transform sourceBone;
			// The ragdoll root is skipped; it keeps the source position and rotation given at
			// Instantiate.
			if(bone != ragdoll.transform && bones.TryGetValue(bone.name, out sourceBone))
			{
				bone.position = sourceBone.position;
				bone.rotation = sourceBone.rotation;
			}
		}
		
		// result is filled before the yield, so a caller yielding on the returned Coroutine can
		// read it afterwards.
		result.ragdoll = ragdoll;
		yield return null;
	}
}
