using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// GUIScreen.
/// </summary>
public abstract class GUIScreen : MonoBehaviour
{
	/// <summary>
	/// The name of the translator subject.
	/// </summary>
	public string translatorSubject = "localization";
	/// <summary>
	/// The name of the hover sound.
	/// </summary>
	public string hoversound = "buttonhover";
	/// <summary>
	/// The name of the click sound.
	/// </summary>
	public string clicksound = "buttonclick";

	/// <summary>
	/// Bundles Fade's arguments because a coroutine started by name takes a single parameter.
	/// </summary>
	private struct FadeInfo
	{
		public float fadeDuration;
		public float targetValue;
		public bool disableAfterFade;
		
		public FadeInfo(float fadeDuration, float targetValue, bool disableAfterFade)
		{
			this.fadeDuration = fadeDuration;
			this.targetValue = targetValue;
			this.disableAfterFade = disableAfterFade;
		}
	}
	
	/// <summary>
	/// GUIImage data
	/// </summary>
	[System.Serializable]
	public class GUIImage
	{
		/// <summary>
		/// The name of the GUIElement.
		/// </summary>
		public string element;
		/// <summary>
		/// The texture of the image
		/// </summary>
		public Texture2D texture;
		/// <summary>
		/// The scaling mode.
		/// </summary>
		public ScaleMode scaleMode;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="GUIScreen+GUIImage"/> class.
		/// </summary>
		/// <param name="element">Element.</param>
		/// <param name="texture">Texture.</param>
		/// <param name="scaleMode">Scale mode.</param>
		public GUIImage(string element, Texture2D texture, ScaleMode scaleMode)
		{
			this.element = element;
			this.texture = texture;
			this.scaleMode = scaleMode;
		}
	}
	
	/// <summary>
	/// The fade duration.
	/// </summary>
	public float fadeDuration = 0.5f;
	
	/// <summary>
	/// The GUI alpha.
	/// </summary>
	protected float guiAlpha;
	/// <summary>
	/// The translator.
	/// </summary>
	protected Translator translator;
	
	/// <summary>
	/// The button manager.
	/// </summary>
	private ButtonManager _bm;
	/// <summary>
	/// The active buttons.
	/// </summary>
	List<string> activeButtons = new List<string>();

	/// <summary>
	/// Gets the button manager.
	/// </summary>
	/// <value>The button manager.</value>
	protected ButtonManager bm
	{
		get
		{
			// Looked up by tag and cached. The property returns null while no tagged object
			// exists, and the search repeats on every access until one is found.
			if (_bm == null)
			{
				GameObject go = GameObject.FindGameObjectWithTag("ButtonManager");
				if (go)
					_bm = go.GetComponent<ButtonManager>();
			}
			
			return _bm;
		}
	}
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected IEnumerator Start()
	{
		// Disabled so subclass OnGUI code does not run before the translator and Initialize are
		// ready. Fade enables it again.
		enabled = false;
		guiAlpha = 0;
		
		translator = Localization.GetTranslator(translatorSubject);
		translator.myCase = Translator.Case.Upper;
		
		// Initialize runs only after translations have loaded and the level reports ready, so
		// subclasses can rely on both there.
		yield return Localization.WaitForTranslator();

		yield return LevelInitialization.WaitUntilReady();

		yield return StartCoroutine(Initialize());
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	protected virtual IEnumerator Initialize()
	{
		yield break;
	}

	/// <summary>
	/// Enables the button.
	/// </summary>
	/// <param name="id">Identifier.</param>
	protected void EnableButton(string id)
	{
		// activeButtons mirrors the manager's subscriptions, so calling this every frame
		// subscribes a button only once.
		if (!activeButtons.Contains(id))
		{
			activeButtons.Add(id);
			bm.SubscribeButton(id, hoversound, clicksound);
		}
	}
	
	/// <summary>
	/// Disables the button.
	/// </summary>
	/// <param name="id">Identifier.</param>
	protected void DisableButton(string id)
	{
		// Remove returns false for ids not in the list, so unknown or already disabled ids never
		// reach the manager.
		if (activeButtons.Remove(id))
		{
			bm.UnsubscribeButton(id);
		}
	}

	/// <summary>
	/// Disables all buttons.
	/// </summary>
	protected void DisableAllButtons()
	{
		// When no manager can be found, nothing is unsubscribed and the list is left as it is.
		if (bm != null)
		{
			while (activeButtons.Count > 0)
			{
				// Always index 0, because each call shrinks the list until the loop ends.
				DisableButton(activeButtons[0]);
			}
		}		
	}

	/// <summary>
	/// Fades the in.
	/// </summary>
	/// <returns>The in.</returns>
	public Coroutine FadeIn()
	{
		return FadeIn(fadeDuration);
	}
	/// <summary>
	/// Fades the in.
	/// </summary>
	/// <returns>The in.</returns>
	/// <param name="duration">Duration.</param>
	public Coroutine FadeIn(float duration)
	{
		StopCoroutine("Fade");
		return StartCoroutine("Fade", new FadeInfo(duration, 1f, false));
	}

	/// <summary>
	/// Fades the out.
	/// </summary>
	/// <returns>The out.</returns>
	public Coroutine FadeOut()
	{
		return FadeOut(fadeDuration);
	}
	/// <summary>
	/// Fades the out.
	/// </summary>
	/// <returns>The out.</returns>
	/// <param name="duration">Duration.</param>
	public Coroutine FadeOut(float duration)
	{
		// Fading out disables the screen by default. Fading in never does.
		return FadeOut(duration, true);
	}
	/// <summary>
	/// Fades the out.
	/// </summary>
	/// <returns>The out.</returns>
	/// <param name="disableAfterFade">If set to <c>true</c> disable after fade.</param>
	public Coroutine FadeOut(bool disableAfterFade)
	{
		return FadeOut(fadeDuration, disableAfterFade);
	}
	/// <summary>
	/// Fades the out.
	/// </summary>
	/// <returns>The out.</returns>
	/// <param name="duration">Duration.</param>
	/// <param name="disableAfterFade">If set to <c>true</c> disable after fade.</param>
	public Coroutine FadeOut(float duration, bool disableAfterFade)
	{
		StopCoroutine("Fade");
		return StartCoroutine("Fade", new FadeInfo(duration, 0f, disableAfterFade));
	}

	/// <summary>
	/// Fade with the specified fade info.
	/// </summary>
	/// <param name="info">Fade info.</param>
	private IEnumerator Fade(FadeInfo info)
	{
		// Enabled first so OnGUI draws during the fade, including a fade out started on a disabled
		// screen.
		enabled = true;
		
		float startingValue = guiAlpha;
		
		Timer t = new Timer(info.fadeDuration, true);
		while (t)
		{
			guiAlpha = Mathf.Lerp(startingValue, info.targetValue, t.progress);
			yield return null;
		}
		
		guiAlpha = info.targetValue;

		// Disabling stops OnGUI once alpha has reached zero.
		if (info.disableAfterFade)
			enabled = false;
	}

	/// <summary>
	/// Faded the color.
	/// </summary>
	/// <returns>The color.</returns>
	/// <param name="c">C.</param>
	public Color FadedColor(Color c)
	{
		c.a *= guiAlpha;
		return c;
	}
}
