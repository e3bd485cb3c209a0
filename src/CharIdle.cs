/*
 * Counts time while the character's speed stays under 0.5 and, past timeToIdle, marks it idle and
 * zooms the camera in. Any faster movement resets the count and zooms back out.
 */
using UnityEngine;
using System.Collections;

public class CharIdle : MonoBehaviour 
{
	public bool idle { get; private set; }
	public float timeToIdle = 1;
	float idleTimer;

	public Char c;

	public void ResetIdleTime()
	{
		idleTimer = 0;
	}

	// Use this for initialization
	IEnumerator Start () 
	{
		while(true)
		{
			if(c.control.velocity.magnitude < 0.5f)
			{
				idleTimer += Time.deltaTime;
				// The else-if is reached only after ResetIdleTime drops the timer while the
				// character is still slow.
				if(idleTimer > timeToIdle && !idle)
				{
					idle = true;
					c.camDirector.zoomControl.SetZoom(1.0f, 3.0f);
				}
				else if(idleTimer < timeToIdle && idle)
				{
					idle = false;
					c.camDirector.zoomControl.SetZoom(0.0f, 0.5f);
				}
			}
			else
			{
				idleTimer = 0;
				if(idle)
				{
					idle = false;
					c.camDirector.zoomControl.SetZoom(0.0f, 0.5f);
				}
			}
						
			yield return null;
		}
	}
}
