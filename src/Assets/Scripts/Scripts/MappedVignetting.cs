using UnityEngine;
using System.Collections;

// Darkens the camera image through vignettingTexture, by strength. Draws nothing here.
public class MappedVignetting : CamImageEffect {

    public Texture vignettingTexture;
}
