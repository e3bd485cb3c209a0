using UnityEngine;

/**
* Clickable button that toggles fullscreen.
*/
public class FullscreenButton : HUDIconButton
{
	private Resolutions res;

	/// The icon when we are set to fullscreen.
	public Texture2D onIcon;
	/// The hover icon when we are set to fullscreen.
	public Texture2D onHover;
	/// The icon when we aren't on fullscreen.
	public Texture2D offIcon;
	/// The hover icon when we aren't on fullscreen.
	public Texture2D offHover;

	protected override void Initialize()
	{
		res = new Resolutions();
	}


	/// <summary>
	/// Checked every frame so the icons also follow fullscreen changes made outside this button.
	/// </summary>
	void Update()
	{
		if (!Screen.fullScreen)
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
		if(Screen.fullScreen)
		{
			// Leaving fullscreen keeps the current resolution; entering switches to the native
			// one.
			Screen.fullScreen = false;
		}
		else
		{
			Screen.SetResolution(res.nativeResolution.width, res.nativeResolution.height, true);
		}
	}
}
