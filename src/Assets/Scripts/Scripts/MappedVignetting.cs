using UnityEngine;
using System.Collections;

// Darkens the camera image through vignettingTexture, by strength. Draws nothing here.
public class MappedVignetting : MonoBehaviour {

    public Texture vignettingTexture;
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
