/*
 * Rope points register themselves by world position with a manager found by tag, and the manager
 * picks a grapple point for a position and facing direction. The search first considers points in
 * the facing direction at or above the position, then retries ignoring height; the nearest wins if
 * it lies within maxRange and is marked active, while DisablePoint marks one inactive. Activity is
 * shown through each point's particle emitter.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Renderer))]
public class RopePoint : MonoBehaviour
{
	public ParticleEmitter effectEmiter;
	private bool _active;

	private RopePointManager rpm;

	/// <summary>
	/// Write-only: true stops emission and false starts it; without an emitter only a warning is
	/// logged.
	/// </summary>
	public bool active
	{
		set
		{
			if (effectEmiter == null)
			{
				Debug.LogWarning("No effect emiter assigned to this rope-point");
				return;
			}

			if (value)
			{
				effectEmiter.emit = false;
			}
			else
			{
				effectEmiter.emit = true;
			}
		}
	}

	/// <summary>
	/// A second point at an already registered position is logged and not added.
	/// </summary>
	void Awake()
	{
		GameObject rpmgo = GameObject.FindWithTag("RopePointManager");
		rpm = rpmgo.GetComponent<RopePointManager>();
		rpm.AddPoint(this);
	}

}

public class RopePointManager : MonoBehaviour
{
	private const float xDirectionDeadzone = 0.2f;

	Dictionary<Vector3, RopePoint> points = new Dictionary<Vector3, RopePoint>();
	public float maxRange = 8.0f;

	public void AddPoint(RopePoint point)
	{
		Vector3 pos = point.transform.position;

		if (points.ContainsKey(pos))
		{
			Debug.LogError("Point allready in the list");
			return;
		}

		points.Add(pos, point);
	}

	public Vector3 GetPoint(Vector3 pos, Vector3 dir, out bool succes)
	{
		Vector3 closestPoint = Vector3.zero;
		// Points behind the facing direction are skipped unless within the deadzone: at pos.x 5
		// facing right, a point at 4.9 is kept and one at 4 is not.
		foreach (KeyValuePair<Vector3, RopePoint> i in points)
		{
			// Check direction.

			// Actually check the diference.
			if ((dir.x > 0 && i.Key.x < pos.x || dir.x < 0 && i.Key.x > pos.x) && Mathf.Abs(pos.x - i.Key.x) > xDirectionDeadzone)
				continue;

			// Is it the highest in the point list?
			if (pos.y > i.Key.y)
				continue;

			// Vector3.zero stands for "none found", so a point exactly at the origin is never
			// picked.
			if (closestPoint == Vector3.zero)
			{
				closestPoint = i.Key;
			}
			else if (Vector3.Distance(i.Key, pos) < Vector3.Distance(closestPoint, pos))
			{
				closestPoint = i.Key;
			}
		}

		// If we didn't find any point, redo the search, this time disregarding the height of the points.
		if (closestPoint == Vector3.zero)
		{
			foreach (KeyValuePair<Vector3, RopePoint> i in points)
			{
				// Check direction.

				// Actually check the diference.
				if (dir.x > 0 && i.Key.x < pos.x || dir.x < 0 && i.Key.x > pos.x)
					if (Mathf.Abs(pos.x - i.Key.x) > xDirectionDeadzone)
						continue;

				if (closestPoint == Vector3.zero)
				{
					closestPoint = i.Key;
				}
				else if (Vector3.Distance(i.Key, pos) < Vector3.Distance(closestPoint, pos))
				{
					closestPoint = i.Key;
				}
			}
		}

		if (closestPoint != Vector3.zero && Vector3.Distance(pos, closestPoint) <= maxRange)
		{
			succes = true;
			points[closestPoint].active = true;
			return closestPoint;
		}
		else
		{
			succes = false;
			return Vector3.zero;
		}
	}

	public void DisablePoint(Vector3 point)
	{
		if (!points.ContainsKey(point))
		{
			Debug.LogError("Point is not a registered rope point");
			return;
		}

		points[point].active = false;
	}
}
