using UnityEngine;
using System.Collections;

// A camera image effect whose strength fades in real time, so that it also fades while the game is paused. Draws nothing here.
public abstract class CamImageEffect : MonoBehaviour {

    public float strength = 0f;

    public void FadeStrength(float target, float duration) {
        StopCoroutine("FadeStrengthTo");
        StartCoroutine("FadeStrengthTo", new Vector2(target, duration));
    }

    private IEnumerator FadeStrengthTo(Vector2 fade) {
        float from = strength;
        Timer t = new Timer(fade.y, true);
        while (t) {
            strength = Mathf.Lerp(from, fade.x, t.progress);
            yield return null;
        }
        strength = fade.x;
    }
}
