/*
 * Serializable bundle of a vignetting texture and strength, two replacement colors and a grayscale
 * mapping strength. The constructor copies each argument into the field of the same name, taking
 * strength ahead of the colors.
 */
using UnityEngine;

[System.Serializable]
public class CamShaderSettings {

  public Texture2D vignettingTexture;
  public Color whiteReplacementColor;
  public Color blackReplacementColor;
  public float vignettingStrength;
  public float grayscaleMappingStrength;

  public CamShaderSettings(
    Texture2D vignettingTexture,
    float vignettingStrength,
    Color whiteReplacementColor,
    Color blackReplacementColor,
    float grayscaleMappingStrength
  ) {
    this.vignettingTexture = vignettingTexture;
    this.vignettingStrength = vignettingStrength;
    this.whiteReplacementColor = whiteReplacementColor;
    this.blackReplacementColor = blackReplacementColor;
    this.grayscaleMappingStrength = grayscaleMappingStrength;
  }
}
