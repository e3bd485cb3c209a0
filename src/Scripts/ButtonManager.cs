/*
 * Picks one active button each frame from a registered list: the one under the mouse, or, while
 * the mouse is still and keyboard selection is allowed, one reached by stepping with the
 * Horizontal and Vertical axes. Buttons are registered by name with a fixed rect or by an
 * Element2D identifier whose rect is read live. GUI code then asks IsSelected, IsBeingClicked or
 * WasClicked by name, and hover and click sounds play through ManagedAudio clips.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonManager : MonoBehaviour
{
	private enum SelectionType
	{
		mouse,
		keyboard
	}

	/// <summary>
	/// When dealing with gamepads, you want some sort of button to be pressed to actually
	/// select a button, right?
	/// </summary>
	public List<KeyCode> selectKeys;



	// Fields
	//=============================================
	private Vector2 lastKey = Vector2.zero;
	private Vector2 lastMouse = Vector2.zero;
	/// <summary>
	/// Input.mousePosition counts y up from the bottom; flipping it matches the top-down GUI rects.
	/// </summary>
	public Vector2 mousePosition { get {
			Vector2 mousePos = Input.mousePosition;
			mousePos.y = Screen.height - mousePos.y;
			return mousePos;
	} }

	private List<ButtonInfo> buttons = new List<ButtonInfo>();
	private ButtonInfo activeButton = null;
	private ButtonInfo lastButton = null;

	public bool allowKeyboardSelect = true;

	public List<string> buttonsDebug;

	public void SubscribeButton(string identifier, Rect r)
	{
		buttonsDebug.Add(identifier);
		buttons.Add(new ButtonInfo(identifier, r));
	}

	public void SubscribeButton(string element2D)
	{
		buttonsDebug.Add(element2D);
		buttons.Add(new ButtonInfo(element2D));
	}

	public void SubscribeButton(string identifier, Rect r, string mouseOverSound, string clickSound)
	{
		buttonsDebug.Add(identifier);
		buttons.Add(new ButtonInfo(identifier, r, mouseOverSound, clickSound));
	}

	public void SubscribeButton(string element2D, string mouseOverSound, string clickSound)
	{
		buttonsDebug.Add(element2D);
		buttons.Add(new ButtonInfo(element2D, mouseOverSound, clickSound));
	}

	/// <summary>
	/// Only the first entry with that name is removed, and the active and last buttons are cleared
	/// when they named it.
	/// </summary>
	public void UnsubscribeButton(string identifier)
	{
		buttonsDebug.Remove(identifier);
		int index = -1;
		for (int i = 0; i < buttons.Count; i++)
		{
			if (buttons[i].name == identifier)
			{
				index = i;
				break;
			}
		}
		if (index >= 0)
		{
			if (activeButton != null && activeButton.name == identifier)
			{
				activeButton = null;
			}
			if (lastButton != null && lastButton.name == identifier)
			{
				lastButton = null;
			}
			buttons.RemoveAt(index);
		}
	}

	public bool IsSelected(string s)
	{
		return activeButton != null && activeButton.name == s;
	}

	public bool IsBeingClicked(string s)
	{
		bool keyDown = false;
		foreach (KeyCode k in selectKeys)
		{
			if (Input.GetKey(k))
				keyDown = true;
		}

		// True on every frame the left mouse button or any select key is held while s is active.
		return IsSelected(s) && (Input.GetMouseButton(0) || keyDown);
	}

	public bool WasClicked(string s)
	{
		bool keyUp = false;
		foreach (KeyCode k in selectKeys)
		{
			if (Input.GetKeyUp(k))
				keyUp = true;
		}
		// A release this frame on the active button; the click sound plays here.
		bool click = IsSelected(s) && (Input.GetMouseButtonUp(0) || keyUp);
		if (click)
		{
			activeButton.PlayClick();
		}
		return click;
	}

	/// <summary>
	/// Unlike Mathf.Sign, which gives 1 for 0, this gives 0 for 0.
	/// </summary>
	private float Sign(float num)
	{
		if (num < 0)
			return -1;
		else if (num > 0)
			return 1;
		else
			return 0;
	}

	/// <summary>
	/// Gets the keyboard-based menufocus change direction this frame based on the input axes.
	/// </summary>
	/// <returns>The selection direction.</returns>
	private Vector2 GetInputVector()
	{
		Vector2 selectDir = Vector2.zero;

		Vector2 curKey = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
		// A step is taken only when the axis sign changes, so holding a direction moves once: last
		// 0 and current 1 compare 1 with 0 and give x = 1; holding 1 next frame matches and gives
		// 0; resting at 0 compares 1 with 0 but yields Sign(0) = 0. Vertical is negated because
		// screen y grows downward.
		if ((Mathf.Sign(curKey.x) != Sign(lastKey.x)))
		{
			selectDir.x = Sign(curKey.x);
		}
		if ((Mathf.Sign(curKey.y) != Sign(lastKey.y)))
		{
			selectDir.y = -Sign(curKey.y);
		}
		lastKey = curKey;

		return selectDir;
	}

	private ButtonInfo GetKeyboardSelect()
	{
		Vector2 dir = GetInputVector();
		if (dir == Vector2.zero)
			return activeButton;
		Vector2 activeCenter = activeButton == null ? new Vector2(Screen.width/2f, Screen.height/2f) : Utils.Center(activeButton.rect);
		float ratio = Mathf.Infinity;
		ButtonInfo ret = activeButton;
		foreach (ButtonInfo b in buttons)
		{
			if (b == activeButton)
				continue;
			Vector2 center = Utils.Center(b.rect);
			// proj has length |cos| of the angle between the direction to b and dir; buttons
			// behind are skipped.
			Vector2 proj = Vector3.Project((center - activeCenter).normalized, dir);
			if (Sign(Vector2.Dot(proj, dir)) < 0)
				continue;
			// Distance squared over cos squared favors near, aligned buttons: 100 px straight
			// ahead scores 10000, 100 ahead and 100 aside scores 20000/0.5 = 40000. Perpendicular
			// buttons score infinity and a same-center one NaN, so neither wins; with no candidate
			// the active button stays.
			float curRatio = (center - activeCenter).sqrMagnitude / proj.sqrMagnitude;
			if (curRatio < ratio)
			{
				ratio = curRatio;
				ret = b;
			}
		}
		return ret;
	}

	private ButtonInfo GetMouseSelect()
	{
		// First match in registration order; null when none, so moving off every button clears the
		// selection.
		foreach (ButtonInfo b in buttons)
		{
			if (b.Contains(mousePosition))
				return b;
		}
		return null;
	}

	private void Update()
	{
		if (buttons.Count > 0)
		{
			// A mouse move of over one pixel, or disabled keyboard selection, lets the mouse
			// decide; otherwise the keyboard may move the current choice.
			if ((mousePosition - lastMouse).sqrMagnitude > 1 || !allowKeyboardSelect)
				activeButton = GetMouseSelect();
			else
				activeButton = GetKeyboardSelect();
			// The hover sound plays only when the active button changes to a non-null one.
			if (lastButton != activeButton && activeButton != null)
				activeButton.PlayOver();
			lastButton = activeButton;
			lastMouse = mousePosition;
		}
	}

	private class ButtonInfo
	{
		private Element2D element;
		private Rect nonElement;

		private ManagedClip over;
		private ManagedClip click;
		private Texture2D pixel;

		public readonly string name;

		/// <summary>
		/// The Element2D is looked up once here; if none is found the entry uses an empty rect.
		/// </summary>
		public ButtonInfo(string element2DID)
		{
			nonElement = new Rect();
			name = element2DID;
			element = Master2D.GetElement2D(element2DID);
		}

		public ButtonInfo(string n, Rect r)
		{
			name = n;
			element = null;
			nonElement = r;
		}

		public ButtonInfo(string n, Rect r, string mouseOverSound, string clickSound)
		{
			over = ManagedAudio.GetClip(mouseOverSound);
			click = ManagedAudio.GetClip(clickSound);
			name = n;
			element = null;
			nonElement = r;
		}

		public ButtonInfo(string element2D, string mouseOverSound, string clickSound)
		{
			over = ManagedAudio.GetClip(mouseOverSound);
			click = ManagedAudio.GetClip(clickSound);
			name = element2D;
			element = Master2D.GetElement2D(name);
			nonElement = new Rect();
		}

		public ButtonInfo(string element2DID, Texture2D pixelPrecise)
		{
			nonElement = new Rect();
			name = element2DID;
			element = Master2D.GetElement2D(element2DID);
			pixel = pixelPrecise;
		}
		
		public ButtonInfo(string n, Rect r, Texture2D pixelPrecise)
		{
			name = n;
			element = null;
			nonElement = r;
			pixel = pixelPrecise;
		}
		
		public ButtonInfo(string n, Rect r, Texture2D pixelPrecise, string mouseOverSound, string clickSound)
		{
			over = ManagedAudio.GetClip(mouseOverSound);
			click = ManagedAudio.GetClip(clickSound);
			name = n;
			element = null;
			nonElement = r;
			pixel = pixelPrecise;
		}
		
		public ButtonInfo(string element2D, Texture2D pixelPrecise, string mouseOverSound, string clickSound)
		{
			over = ManagedAudio.GetClip(mouseOverSound);
			click = ManagedAudio.GetClip(clickSound);
			name = element2D;
			element = Master2D.GetElement2D(name);
			nonElement = new Rect();
			pixel = pixelPrecise;
		}
		

		public Rect rect
		{
			get
			{
				return element == null ? nonElement : element.rect;
			}
		}

		private Timer lastClickPlay;
		public void PlayClick()
		{
			// A new timer is made per play, and the sound is skipped while the previous timer
			// still converts to true.
			if (click != null && !lastClickPlay)
			{
				lastClickPlay = new Timer(0.1f, true);
				click.PlayOnce();
			}
		}

		private Timer lastOverPlay;
		public void PlayOver()
		{
			if (over != null && !lastOverPlay)
			{
				lastOverPlay = new Timer(0.1f, true);
				over.PlayOnce();
			}
		}

		public bool Contains(Vector2 mouse)
		{
			bool withinRect = rect.Contains(mouse);
			if (withinRect)
			{
				if (pixel == null)
					return true;
				return true;
			}
			return false;
		}
	}
}
