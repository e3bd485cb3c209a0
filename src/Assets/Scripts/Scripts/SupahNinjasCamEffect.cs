/*
 * Switches the camera's vignette and grayscale mapping effects to new textures, strengths and
 * replacement colors, fading over a duration. Every SetEffect overload ends up in the
 * seven-argument one. That overload stops any running _SetEffect by name, starts a new one, and
 * returns a Coroutine that finishes once the fade time has passed.
 */
using UnityEngine;
using System.Collections;

public class SupahNinjasCamEffect : MonoBehaviour {

    public Texture2D defaultVignetteTexture;
    public Texture2D defaultColorCorrectionTexture;
    public MappedVignetting vignetteEffect;
    private GrayscaleMapEffect colorEffect;

    public float defaultFadeDuration = .5f;

    void Awake() {
        // The grayscale effect is looked up on this object or its children, while vignetteEffect
        // has to be assigned from outside.
        colorEffect = gameObject.GetComponentInChildren<GrayscaleMapEffect>();
    }

    public Coroutine SetEffect(CamShaderSettings css) {
        return SetEffect(css, defaultFadeDuration);
    }

    public Coroutine SetEffect(CamShaderSettings css, float duration) {
        // This overload passes defaultColorCorrectionTexture rather than any texture taken from
        // css.
        return SetEffect(css.vignettingTexture, css.vignettingStrength, defaultColorCorrectionTexture, css.whiteReplacementColor, css.blackReplacementColor, css.grayscaleMappingStrength, duration);
    }

    public Coroutine SetEffect(Texture2D vignetteTexture, float vignetteStrength, Texture2D colorCorrectionTexture, Color whiteColorReplacement, Color blackColorReplacement, float colorCorrectionStrength) {
        return SetEffect(vignetteTexture, vignetteStrength, colorCorrectionTexture, whiteColorReplacement, blackColorReplacement, colorCorrectionStrength, defaultFadeDuration);
    }

    public Coroutine SetEffect(Texture2D vignetteTexture, float vignetteStrength, Texture2D colorCorrectionTexture, Color whiteColorReplacement, Color blackColorReplacement, float colorCorrectionStrength, float fadeDuration) {
        // The coroutine is started by name because StopCoroutine with a string only stops
        // coroutines started with that same string. The parameters are packed into one Settings
        // value because that form passes a single argument.
        StopCoroutine("_SetEffect");
        Settings settings = new Settings(vignetteTexture, vignetteStrength, colorCorrectionTexture, whiteColorReplacement, blackColorReplacement, colorCorrectionStrength, fadeDuration);
        return StartCoroutine("_SetEffect", settings);
    }
    
    private IEnumerator _SetEffect(Settings settings) {
        // Textures switch immediately; only strengths and colors fade.
        vignetteEffect.vignettingTexture = settings.vignetteTexture;
        colorEffect.textureRamp = settings.colorCorrectionTexture;
        vignetteEffect.FadeStrength(settings.vignetteStrength, settings.fadeDuration);
        colorEffect.FadeStrength(settings.colorCorrectionStrength, settings.fadeDuration);
        colorEffect.FadeColors(settings.whiteColorReplacement, settings.blackColorReplacement, settings.fadeDuration);
        
        // This wait lets callers yield on the returned Coroutine until the fade duration has
        // passed.
        Timer t = new Timer(settings.fadeDuration, true);
        while (t) {
            yield return null;
        }
    }

    private struct Settings {
        public float fadeDuration;
        public float vignetteStrength;
        public float colorCorrectionStrength;
        public Color whiteColorReplacement;
        public Color blackColorReplacement;
        public Texture2D vignetteTexture;
        public Texture2D colorCorrectionTexture;

        public Settings(Texture2D vignetteTexture, float vignetteStrength, Texture2D colorCorrectionTexture, Color whiteColorReplacement, Color blackColorReplacement, float colorCorrectionStrength, float fadeDuration) {
            this.fadeDuration = fadeDuration;
            this.vignetteStrength = vignetteStrength;
            this.colorCorrectionStrength = colorCorrectionStrength;
            this.whiteColorReplacement = whiteColorReplacement;
            this.blackColorReplacement = blackColorReplacement;
            this.vignetteTexture = vignetteTexture;
            this.colorCorrectionTexture = colorCorrectionTexture;
        }
    }

}
