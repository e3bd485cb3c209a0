using UnityEngine;

/**
 * Clickable audio on/off button.
 * Used in the menu screens.
 */
public class AudioButton : HUDIconButton
{
	/// The texture when audio is on.
	public Texture2D onIcon;
	/// The texture when audio is on and the mouse is hovering the button.
	public Texture2D onHover;
	/// The texture when audio is off.
	public Texture2D offIcon;
	/// The texture when audio is off and the mouse is hovering the button.
	public Texture2D offHover;

	protected override void Initialize()
	{
		UpdateIcons();
	}

	/// <summary>
	/// Any audio mode other than off shows the on textures.
	/// </summary>
	void UpdateIcons()
	{
		if (GameSettings.audioMode == GameSettings.AudioMode.off)
		{
			icon = offIcon;
			mouseOverIcon = offHover;
		}
		else
		{
			icon = onIcon;
			mouseOverIcon = onHover;
		}
	}

	protected override void OnClick()
	{
		GameSettings.ToggleAudio();
		// Refresh after toggling so the icons show the new mode at once.
		UpdateIcons();
	}
}
