using UnityEngine;
using System.Collections.Generic;

/**
* Button-group used in the airvent level.
* Manages the placement, colour, and disabling of the buttons.
*/
public class AVButtons : MonoBehaviour
{
	/**
	* The parts that makes up each button.
	*/
	[System.Serializable]
	public class Button
	{
		/// The identifier of the button.
		public string identifier;
		/// The button itself.
		public HUDIconButton button;

		public Button(string identifier, HUDIconButton button)
		{
			this.identifier = identifier;
			this.button = button;
		}
	}

	/// The buttons.
	public Button[] buttons;

	/// The icon that acts as a decoration behind the buttons.
	public HUDIcon backgroundBar;

	/// The margin between the button and the end of the background.
	private float bgMargin = 20;

	/// The buttons that currently is visible, the position they have, is the index in the list.
	private List<string> visibleButtons = new List<string>();

	/**
	* Awake.
	*/
	void Awake()
	{
		foreach (Button b in buttons)
		{
			visibleButtons.Add(b.identifier);
		}
	}

	/**
	* Start.
	*/
	void Start()
	{
		float buttonX = Master2D.Rectangle("AV_BUTTON_" + (buttons.Length - 1)).x;
		float bgX = Master2D.Rectangle("AV_BG").x;
		bgMargin = buttonX - bgX;
	}

	/**
	* Disables to button so it cannot be pressed.
	* @param identifier The identifier of the button.
	*/
	public void DisableButton(string identifier)
	{
		Button b = GetButton(identifier);
		b.button.disabled = true;
	}

	/**
	* Disable all the buttons.
	*/
	public void DisableAll()
	{
		foreach (Button b in buttons)
		{
			b.button.disabled = true;
		}
	}

	/**
	* Enables a disabled button so it can be pressed.
	* @param identifier The identifier of the button.
	*/
	public void EnableButton(string identifier)
	{
		Button b = GetButton(identifier);
		b.button.disabled = false;
	}

	/**
	* Enable all the buttons.
	*/
	public void EnableAll()
	{
		foreach (Button b in buttons)
		{
			b.button.disabled = false;
		}
	}

	/**
	* Hides the button.
	* @param identifier The identifier of the button.
	*/
	public void HideButton(string identifier)
	{
		if (visibleButtons.Remove(identifier))
		{
			Button b = GetButton(identifier);
			b.button.alpha = 0;
			b.button.disabled = true;
			Rearrange();
		}
	}

	/**
	* Shows the button.
	* @param identifier The identifier of the button.
	*/
	public void ShowButton(string identifier)
	{
		if (!visibleButtons.Contains(identifier))
		{
			Button b = GetButton(identifier);
			b.button.alpha = 1;
			b.button.disabled = false;
			visibleButtons.Add(identifier);
			Rearrange();
		}
	}

	/**
	* Shows all hidden buttons.
	*/
	public void ShowAll()
	{
		bool rearrange = false;
		foreach (Button b in buttons)
		{
			if (!visibleButtons.Contains(b.identifier))
			{
				b.button.alpha = 1;
				b.button.disabled = false;
				rearrange = true;
				visibleButtons.Add(b.identifier);
			}
		}

		if(rearrange)
			Rearrange();
	}

	/**
	* Moves the buttons around as needed. Usually called after a button has been hidden or shown.
	*/
	protected void Rearrange()
	{
		int index = 0;
		foreach (Button b in buttons)
		{
			if (visibleButtons.Contains(b.identifier))
			{
				b.button.Relocate("AV_BUTTON_" + index);
				index++;
			}
		}

		if (index > 0)
		{
			string last = "AV_BUTTON_" + (index - 1);
			Element2D e = Master2D.GetElement2D("AV_BG");
			Rect r = e.rect;
			r.x = Master2D.Rectangle(last).x - bgMargin;
			e.rect = r;

			backgroundBar.alpha = 1;
			backgroundBar.dirty = true;
			backgroundBar.UpdatePosition();
		}
		else
		{
			backgroundBar.alpha = 0;
		}
	}

	/**
	* Gets a button.
	* @param identifier The identifier of the button.
	*/
	protected Button GetButton(string identifier)
	{
		Button r = null;

		// Search for it.
		foreach (Button b in buttons)
		{
			if (b.identifier == identifier)
			{
				r = b;
				break;
			}
		}

		if (r == null)
		{
			Debug.LogError("No AVButton with identifier '" + identifier + "'");
		}

		return r;
	}
}
