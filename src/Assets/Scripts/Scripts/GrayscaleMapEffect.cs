/*
 * Adds a pair of colours for the white and black ends of the gray ramp, which fade in real time
 * alongside the inherited strength fade.
 */
using UnityEngine;
using System.Collections;

// Maps the camera image's grays onto a ramp between blackColor and whiteColor, by strength. Draws nothing here.
public class GrayscaleMapEffect : CamImageEffect {

    public Texture textureRamp;
    public Color whiteColor = Color.white;
    public Color blackColor = Color.black;

    public void FadeColors(Color white, Color black, float duration) {
        // Stopping by name first lets a new fade replace a running one instead of both writing the
        // colours each frame; this works only because the coroutine is started by name.
        StopCoroutine("FadeColorsTo");
        StartCoroutine("FadeColorsTo", new ColorFade(white, black, duration));
    }

    private IEnumerator FadeColorsTo(ColorFade fade) {
        Color fromWhite = whiteColor;
        Color fromBlack = blackColor;
        Timer t = new Timer(fade.duration, true);
        while (t) {
            whiteColor = Color.Lerp(fromWhite, fade.white, t.progress);
            blackColor = Color.Lerp(fromBlack, fade.black, t.progress);
            yield return null;
        }
        whiteColor = fade.white;
        blackColor = fade.black;
    }

    private struct ColorFade {
        public Color white, black;
        public float duration;

        public ColorFade(Color white, Color black, float duration) {
            this.white = white;
            this.black = black;
            this.duration = duration;
        }
    }
}
