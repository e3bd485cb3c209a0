/*
 * Poses the character's arm and body toward the grapple while it swings. Start polls the swing
 * state each frame: on entering a swing it sets the arm pose from the swing clip, eases body and
 * shoulder toward the grapple, then starts Rotate from the control direction and marks swinging;
 * on leaving, it eases the model back to face that direction. While swinging, LateUpdate
 * overwrites both rotations every frame before calling FollowBone.LateUpdate.
 */
using UnityEngine;
using System.Collections;

public class RotateCharacter : MonoBehaviour
{
	private const float rotateTime = 0.2f;

	public Char c;
	public Transform shoulder;
	public Transform model;

	private bool swinging;
	private Animation anim;
	private bool rotating;
	private bool interupt;

	IEnumerator Start()
	{
		anim = GetComponentInChildren<Animation>();

		while (true)
		{
			if (c.initGrapple.swingState == InitGrapple.State.Swinging)
			{
				if (!swinging)
				{
					yield return StartCoroutine(SetupArm());
					yield return StartCoroutine(LerpBeginRot());
				}

				if (!swinging)
				{
					Rotate(c.control.direction);
					swinging = true;
				}
			}
			else if (swinging)
			{
				StartCoroutine(LerpEndRot());
				swinging = false;
			}

			yield return null;
		}
	}

	void LateUpdate()
	{
		if (swinging)
		{
			Vector3 offset = Vector3.zero;
			float distance = Vector3.Distance(shoulder.position, c.grappleControl.transform.position);
			// Beyond distance 2 the offset is a full unit; closer in it shrinks, so at 1.5 it is
			// 0.7 and at 1 or less it is 0.4, since Lerp clamps its factor.
			if (distance > 2)
			{
				offset = new Vector3(1, 0, 0);
			}
			else
			{
				offset = Vector3.Lerp(new Vector3(1, 0, 0), new Vector3(0.4f, 0, 0), Mathf.Abs(distance - 2));
			}

			if (c.control.directionAsEnum == Direction.Left)
			{
				offset *= -1;
			}

			shoulder.rotation = GetArmRot(offset);
			model.rotation = GetBodyRot(offset);
		}

		FollowBone.LateUpdate();
	}

	IEnumerator LerpBeginRot()
	{
		Quaternion modelRotA = model.rotation;
		Quaternion armRotA = shoulder.rotation;
		Timer t = new Timer(rotateTime);
		while (t)
		{
			model.rotation = Quaternion.Lerp(modelRotA, GetBodyRot(Vector3.zero), t.progress);
			shoulder.rotation = Quaternion.Lerp(armRotA, GetArmRot(Vector3.zero), t.progress);
			yield return null;
		}
	}

	IEnumerator LerpEndRot()
	{
		Quaternion modelRotA = model.rotation;
		Quaternion modelRotB = Quaternion.LookRotation(c.control.direction);
		Timer t = new Timer(rotateTime);
		while (t)
		{
			model.rotation = Quaternion.Lerp(modelRotA, modelRotB, t.progress);
			yield return null;
		}
		model.rotation = Quaternion.LookRotation(c.control.direction);
	}

	Quaternion GetArmRot(Vector3 offset)
	{
		Vector3 up = (shoulder.position + offset - c.grappleControl.transform.position).normalized;
		Vector3 forward = Vector3.Cross(Vector3.Project(c.control.direction, Vector3.right), Vector3.up);
		return Quaternion.LookRotation(forward, up);
	}

	Quaternion GetBodyRot(Vector3 offset)
	{
		// The model's up is set to -up, so it points from the character toward the grapple.
		Vector3 up = (c.control.position + offset - c.grappleControl.transform.position).normalized;
		Vector3 forward = Vector3.Cross(up, model.right);
		return Quaternion.LookRotation(forward, -up);
	}

	public void Rotate(Vector3 fromRot)
	{
		if (fromRot == Vector3.zero)
			return;

		// A running rotation is cut short, and the new coroutine waits for it to clear rotating
		// before starting.
		if (rotating)
		{
			interupt = true;
		}

		StartCoroutine(_Rotate(fromRot));
	}

	IEnumerator _Rotate(Vector3 fromRot)
	{
		while (rotating)
		{
			yield return null;
		}

		rotating = true;
		Timer t = new Timer(rotateTime);
		Quaternion rotA = Quaternion.LookRotation(fromRot);
		while (t && !interupt)
		{
			model.rotation = Quaternion.Lerp(rotA, c.charGfx.transform.rotation, t.progress);
			yield return null;
		}
		model.rotation = c.charGfx.transform.rotation;
		rotating = false;
		interupt = false;
	}

	/// <summary>
	/// Plays the clip from its start for one frame so the arm takes that pose, then stops it.
	/// </summary>
	IEnumerator SetupArm()
	{
		anim.Play("grapple swing");
		anim["grapple swing"].normalizedTime = 0;
		yield return null;
		anim.Stop();
	}
}
