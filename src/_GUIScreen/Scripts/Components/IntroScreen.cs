using UnityEngine;
using System.Collections;

/// <summary>
/// IntroScreen.
/// </summary>
public class IntroScreen : GUIScreen
{
	/// <summary>
	/// The button text.
	/// </summary>
	public string buttonText;
	/// <summary>
	/// The name of the button element.
	/// </summary>
	public string buttonElement;
	/// <summary>
	/// The name of the button style.
	/// </summary>
	public string buttonStyle;
	/// <summary>
	/// The image elements.
	/// </summary>
	public GUIImage[] imageElements = new GUIImage[0];
	/// <summary>
	/// The name of the music.
	/// </summary>
	public string music;

	/// <summary>
	/// The av buttons.
	/// </summary>
	private AVButtons av;

	private void Awake()
	{
		// Runs in Awake, ahead of Start and Initialize, so the FaderOnGUI.FadeIn call in
		// Initialize starts from this state.
		FaderOnGUI.Maxxed();
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	protected override IEnumerator Initialize()
	{
		av = GameObject.FindGameObjectWithTag("AVButtons").GetComponent<AVButtons>();
		av.HideButton("help");
		av.HideButton("close");

		Music m = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		m.CrossFadeMusic(music, 1f, 1.5f);

		EnableButton(buttonElement);
		
		// A zero duration brings the screen's own alpha to full. The visible transition comes from
		// FaderOnGUI.
		FadeIn(0f);

		yield return FaderOnGUI.FadeIn(fadeDuration);
	}

	private void OnGUI()
	{
		GUI.color = FadedColor(Color.white);
		
		foreach (GUIImage e in imageElements)
		{
			GUI.DrawTexture(Master2D.Rectangle(e.element), e.texture, e.scaleMode);
		}

		string text = translator.Translate(buttonText);
		GUIStyle style = GUIStyles.GetStyle(buttonStyle, GUIStyles.GetFont("commerce"));
		Master2D.TextWithDropShadow(buttonElement, text, style, Color.white, new Vector2(-1.5f, -3f));

		if (bm.IsBeingClicked(buttonElement))
			StartCoroutine(Load());
	}

	private IEnumerator Load()
	{
		// Buttons are dropped before the fade so further clicks cannot start Load again.
		DisableAllButtons();

		yield return FaderOnGUI.FadeOut(fadeDuration);

		av.ShowAll();

		// Loads the next scene in build order.
		yield return Utils.LoadScene(Application.loadedLevel + 1);
	}
}
