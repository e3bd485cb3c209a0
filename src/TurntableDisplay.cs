/*
 * Starts the legacy Animation component playing the named turntable clip from its first frame at
 * animationSpeed, fading it in over fadeDuration seconds.
 */
using UnityEngine;

public class TurntableDisplay : MonoBehaviour {

    public string turntableAnimation;
    public float animationSpeed = 0.6f;

    public float fadeDuration = 0.4f;

    void Start () {
        animation.Stop();

        var state = animation[turntableAnimation];
        // A normalized time of 0 is the start of the clip.
        state.normalizedTime = 0;
        state.speed = animationSpeed;
        animation.CrossFade(turntableAnimation, fadeDuration);
    }
}
