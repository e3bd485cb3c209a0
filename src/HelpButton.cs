using UnityEngine;

/**
 * Shows a help/controls screen.
 */
public class HelpButton : HUDIconButton
{
	/// The hotkey.
	public KeyCode[] toggleWithKey = { KeyCode.Escape };

	protected override void OnClick()
	{
		// Without an object tagged Pause the click does nothing.
		GameObject pause = GameObject.FindGameObjectWithTag("Pause");
		if (pause != null)
		{
			PauseScreen screen = pause.GetComponent<PauseScreen>();
			screen.ToggleControls();
		}
	}

	void Update()
	{
		if (disabled)
			return; // Don't do stuff if we are disabled.

		// In case we have a nice-key.
		foreach (KeyCode k in toggleWithKey)
		{
			// Every listed key pressed this frame calls OnClick.
			if (Input.GetKeyDown(k))
			{
				OnClick();
			}
		}
	}
}
