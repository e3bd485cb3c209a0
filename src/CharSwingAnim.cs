/*
 * Polls every frame and, when swing control is active and the grapple reports Swinging, restarts
 * PlayHangAnim in the hanging state. Any other frame sets state to None, which ends that
 * coroutine's loop. PlayHangAnim pins the clip at time 0 while hanging, then fades it out over the
 * clip's fade-in time and stops it.
 */
using UnityEngine;
using System.Collections;

public class CharSwingAnim : MonoBehaviour 
{
	public Char c;

	const string anim_swingHang = "grapple swing noArm";

    enum State
    {
        None,
        idle,
        hanging
    }

    State state;

    Animation anim;
	// Use this for initialization
	IEnumerator Start () 
	{
        anim = GetComponentInChildren<Animation>();

		while(true)
		{
            if(c.control.swingControl &&
               c.initGrapple.swingState == InitGrapple.State.Swinging)
            {
                if(state != State.hanging)
                {
                    state = State.hanging;
                    StopCoroutine("PlayHangAnim");
                    StartCoroutine("PlayHangAnim");

                }
            }
            else
            {
                if(state != State.None)
                {
                    state = State.None;
                }
            }

			yield return null;
		}
	}

    IEnumerator PlayIdleAnim()
    {
        yield break;
    }

    IEnumerator PlayHangAnim()
    {
        anim.CrossFade(anim_swingHang);

        // Resetting normalizedTime each frame keeps the clip posed at its first frame.
        while(state == State.hanging)
        {
            anim[anim_swingHang].normalizedTime = 0;
            yield return null;
        }

        anim.Blend(anim_swingHang, 0, c.animProperties.GetFadeInTime(anim_swingHang));
        yield return new WaitForSeconds(c.animProperties.GetFadeInTime(anim_swingHang));
        anim.Stop(anim_swingHang);
    }
}
