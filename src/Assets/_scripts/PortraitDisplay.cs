/*
 * Draws the chosen character's large portrait scaled to fit portraitElement and tinted by the fade
 * alpha, falling back to defaultPortrait when there is no character or no image.
 */
using UnityEngine;
using System.Collections;

public class PortraitDisplay : CharacterDisplay {

    public int depth;
    public Texture2D defaultPortrait;
    
    public Element2D portraitElement;

    protected override IEnumerator Initialize() {
        FadeIn();
        yield break;
    }

	private void OnGUI () {

        GUI.depth = depth;
		GUI.color = FadedColor (Color.white);

        Texture2D portrait = (character == null || character.largeImage == null) ? defaultPortrait : character.largeImage;

        GUI.DrawTexture(portraitElement.rect, portrait, ScaleMode.ScaleToFit);
	}
}
