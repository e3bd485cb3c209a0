using UnityEngine;
using System.Collections.Generic;

// keeps an object on a bone; RotateCharacter calls FollowBone.LateUpdate() after it has turned the bones
public class FollowBone : MonoBehaviour
{
	public Transform bone;

	/// <summary>
	/// Only enabled followers are listed, because OnDisable removes them. LateUpdate moves only
	/// these.
	/// </summary>
	private static List<FollowBone> followers = new List<FollowBone>();

	void OnEnable()
	{
		followers.Add(this);
	}

	void OnDisable()
	{
		followers.Remove(this);
	}

	public static void LateUpdate()
	{
		foreach (FollowBone f in followers)
		{
			if (f.bone != null)
			{
				f.transform.position = f.bone.position;
				f.transform.rotation = f.bone.rotation;
			}
		}
	}
}
