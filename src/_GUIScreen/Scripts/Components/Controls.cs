using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Controls.
/// </summary>
public class Controls : Initializer
{
	/// <summary>
	/// The element2 d.
	/// </summary>
	public string element2D = "CONTROLS";
	/// <summary>
	/// The title element.
	/// </summary>
	public string titleElement = "PAUSE_HEADER";
	/// <summary>
	/// The resume element.
	/// </summary>
	public string resumeElement = "PAUSE_RESUME_BUTTON";
	/// <summary>
	/// The main menu element.
	/// </summary>
	public string mainMenuElement = "PAUSE_MAIN_MENU_BUTTON";
	/// <summary>
	/// The title identifier.
	/// </summary>
	public string titleID = "paused";
	/// <summary>
	/// The resume identifier.
	/// </summary>
	public string resumeID = "resume";
	/// <summary>
	/// The main menu identifier.
	/// </summary>
	public string mainMenuID = "main_menu";
	/// <summary>
	/// The mouse over.
	/// </summary>
	public string mouseOver = "mouseover";
	/// <summary>
	/// The click sound.
	/// </summary>
	public string clickSound = "mouseclick";
	/// <summary>
	/// The name of the text style.
	/// </summary>
	public string textStyle = "text_white_16";
	/// <summary>
	/// Info about a control
	/// </summary>
	[System.Serializable]
	public class Control
	{
		/// <summary>
		/// The text identifier.
		/// </summary>
		public string textID;
		/// <summary>
		/// Icon
		/// </summary>
		public Texture2D icon;
		/// <summary>
		/// Column
		/// </summary>
		public int column;
	}

	private struct FadeData
	{
		public float start;
		public float target;
		public float duration;
		public bool disableAfterFade;
		
		public FadeData(float start, float target, float duration, bool disableAfterFade)
		{
			this.start = start;
			this.target = target;
			this.duration = duration;
			this.disableAfterFade = disableAfterFade;
		}
	}
	
	/// <summary>
	/// Finished.
	/// </summary>
	bool _finished = false;
	
	/// <summary>
	/// Gets a value indicating whether this instance is finished.
	/// </summary>
	/// <value><c>true</c> if this instance is finished; otherwise, <c>false</c>.</value>
	public override bool finished
	{
		get { return _finished; }
	}
	
	/// <summary>
	/// The controls to display.
	/// </summary>
	public List<Control> controls;
	/// <summary>
	/// The show from start.
	/// </summary>
	public bool showFromStart = true;
	/// <summary>
	/// The fade in time.
	/// </summary>
	public float fadeInTime = 1.5f;
	private GUIStyle _textStyle;
	private GUIStyle imageStyle;
	
	private Translator translator;
	
	private bool _hidden = true;
	private bool _shown;
	private bool _activated;
	
	private bool fading;
	private float fadeDuration = 0.3f;
	private bool ready;
	private float guiAlpha = 0f;


	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public override IEnumerator Initialize()
	{
		_finished = false;
		// Kept disabled so OnGUI does not run until ShowImpl turns the component on.
		enabled = false;

		translator = Localization.GetTranslator("localization");
		yield return Localization.WaitForTranslator();
		
		_textStyle = new GUIStyle(GUIStyles.GetStyle(textStyle, GUIStyles.GetFont("bank")));
		_textStyle.alignment = TextAnchor.UpperCenter;
		_textStyle.fontSize = 14;
		imageStyle = new GUIStyle();
		imageStyle.imagePosition = ImagePosition.ImageOnly;
		imageStyle.alignment = TextAnchor.MiddleCenter;

		ready = true;

		// Skipped once already shown. A Show call made before this point waits in ShowImpl until
		// ready is set.
		if (showFromStart && _hidden)
			Show();

		// _finished stays false until any fade started above has completed, so whatever waits on
		// it sees the controls fully shown.
		while (fading)
			yield return null;

		_finished = true;
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="Controls"/> is hidden.
	/// </summary>
	/// <value><c>true</c> if hidden; otherwise, <c>false</c>.</value>
	public bool hidden
	{
		get { return _hidden; }
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="Controls"/> is shown.
	/// </summary>
	/// <value><c>true</c> if shown; otherwise, <c>false</c>.</value>
	public bool shown
	{
		get { return _shown; }
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Controls"/> is activated.
	/// </summary>
	/// <value><c>true</c> if activated; otherwise, <c>false</c>.</value>
	public bool activated
	{
		get { return _activated; }
	}

	/// <summary>
	/// Toggle this instance.
	/// </summary>
	public void Toggle()
	{
		// Calls during a fade are ignored. When hidden, Show leaves _shown false until its fade
		// ends, so the Hide check below cannot fire in the same call.
		if (fading)
			return;

		if (_hidden)
			Show();

		if (_shown)
			Hide();
	}

	/// <summary>
	/// Show this instance.
	/// </summary>
	public void Show()
	{
		if (fading)
			return;
		
		// _activated changes at once, while shown and hidden only change after the fade completes.
		_activated = true;
		
		StartCoroutine("ShowImpl");
	}

	/// <summary>
	/// Shows the impl.
	/// </summary>
	/// <returns>The impl.</returns>
	private IEnumerator ShowImpl()
	{
		// Show may be called before Initialize has built the styles and translator, so wait for
		// those first.
		while (!ready)
			yield return null;
		
		// Set before fading so Show, Hide and Toggle ignore further calls until the fade ends.
		fading = true;
		enabled = true;
		
		yield return FadeIn();
		fading = false;
		
		_shown = true;
		_hidden = false;
	}

	/// <summary>
	/// Hide this instance.
	/// </summary>
	public void Hide()
	{
		if (fading)
			return;
		
		_activated = false;
		
		StartCoroutine("HideImpl");
	}

	/// <summary>
	/// Hides the impl.
	/// </summary>
	/// <returns>The impl.</returns>
	private IEnumerator HideImpl()
	{
		fading = true;
		
		yield return FadeOut();
		// Disabled only after the fade so OnGUI keeps drawing while alpha falls to zero.
		enabled = false;
		fading = false;
		
		_hidden = true;
		_shown = false;
	}

	/// <summary>
	/// Raises the GU event.
	/// </summary>
	private void OnGUI()
	{
		if (!ready)
			return;

		GUI.color = new Color(1f, 1f, 1f, guiAlpha);

		foreach (Control c in controls)
		{
			Rect imgPos = Master2D.Rectangle(element2D, c.column, 0);
			// The icon rectangle is always forced to 32 units high, whatever the element's own
			// size.
			imgPos.height = 32;
			Rect txtPos = Master2D.Rectangle(element2D, c.column, 2);
			GUI.Label(imgPos, c.icon, imageStyle);
			Master2D.TextWithDropShadow(txtPos, translator.Translate(c.textID), _textStyle);
		}
	}

	/// <summary>
	/// Fades the in.
	/// </summary>
	/// <returns>The in.</returns>
	public Coroutine FadeIn()
	{
		// Cancels any running fade so two never write guiAlpha at once. The new fade starts from
		// the current alpha.
		StopCoroutine("Fade");
		return StartCoroutine("Fade", 1f);
	}

	/// <summary>
	/// Fades the out.
	/// </summary>
	/// <returns>The out.</returns>
	public Coroutine FadeOut()
	{
		StopCoroutine("Fade");
		return StartCoroutine("Fade", 0f);
	}

	/// <summary>
	/// Fade the specified targetValue.
	/// </summary>
	/// <param name="targetValue">Target value.</param>
	private IEnumerator Fade(float targetValue)
	{
		float startingValue = guiAlpha;
		Timer t = new Timer(fadeDuration, true);
		
		while (t)
		{
			// Interpolates from the alpha at the start. For example, 0.4 towards 1 at progress 0.5
			// gives 0.7.
			guiAlpha = Mathf.Lerp(startingValue, targetValue, t.progress);
			yield return null;
		}
		
		// Snaps to the exact target, because the last loop step can stop short of it.
		guiAlpha = targetValue;
	}

	/// <summary>
	/// Faded the color.
	/// </summary>
	/// <returns>The color.</returns>
	/// <param name="c">C.</param>
	public Color FadedColor(Color c)
	{
		// A colour with alpha 0.8 at guiAlpha 0.5 comes out at 0.4.
		c.a *= guiAlpha;
		return c;
	}
}
