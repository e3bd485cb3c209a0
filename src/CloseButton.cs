using UnityEngine;

/**
 * Clickable close button.
 * Toggles the quit option on the pause screen.
 */
public class CloseButton : HUDIconButton
{
	/// The hotkey.
	public KeyCode[] toggleWithKey = { KeyCode.Escape };

	protected override void OnClick()
	{
		GameObject pause = GameObject.FindGameObjectWithTag("Pause");
		// Without an object tagged Pause the click does nothing.
		if (pause != null)
		{
			PauseScreen screen = pause.GetComponent<PauseScreen>();
			screen.ToggleQuit();
		}
	}

	void Update()
	{
		if (disabled)
			return; // Don't do stuff if we are disabled.

		// In case we have a nice-key.
		foreach (KeyCode k in toggleWithKey)
		{
			if (Input.GetKeyDown(k))
			{
				OnClick();
				// Stop at the first match so several listed keys pressed together toggle only once
				// per frame.
				break;
			}
		}
	}
}
