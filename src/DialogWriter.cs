/*
 * Draws a modal dialog box with IMGUI that slides and fades in, types out its translated text, and
 * closes on a key or a button. SetDialog fills in the title, text, portraits and mode before Show
 * is called. Show and Hide run ShowImpl and HideImpl, which start the slide (Animate) and the
 * alpha fade (Fade) together and wait only on the fade, while OnGUI reads currOffset and guiAlpha
 * every frame. In hints mode the dialog pauses the game by zeroing Time.timeScale and locking the
 * pause screen; in quit mode it offers continue and quit buttons instead. While a transition runs,
 * the fading flag makes Show, Hide and Toggle ignore calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;

public class DialogWriter : MonoBehaviour {
	public enum GrampsMode { hints, quit };

	public Texture2D		background;
	public KeyCode[]		closeOnKey;

	public string			backgroundStyleName;
	public string			titleStyleName;
	public string			textStyleName;
	public string			buttonStyleName;

	public string			clicksound = "buttonclick";
	public string			hoversound = "buttonhover";
	public string			box = "DIALOG_BOX";
	public string			bg = "DIALOG_BG";
	public string			titleFrame = "DIALOG_TITLE";
	public string			textFrame = "DIALOG_TEXT";
	public string			buttonFrame = "DIALOG_BUTTON";		
	public string			contButton = "DIALOG_CONTINUE";	
	public string			quitButton = "DIALOG_QUIT";		
	public string			portraitFrame = "DIALOG_PORTRAIT";
	public string			altPortraitFrame = "DIALOG_ALTPORTRAIT";			
	/// <summary>
	/// Hidden resting position of the dialog. Every rectangle is shifted by currOffset, which
	/// AnimateIn eases from here to (0,0) and AnimateOut eases back, so with (0,200) the box slides
	/// 200 GUI pixels up into place.
	/// </summary>
	public Vector2			offset = new Vector2(0, 200);
	private Vector2			currOffset = Vector2.zero;

	private string			title;
	private string			text;
	private string			button;
	private string			screenText;
	private Translator		translator;

	private Texture2D		portrait;
	private Texture2D		altPortrait;
	private Char			c;
	private GUIStyle		backgroundStyle;
	private GUIStyle		titleStyle;
	private GUIStyle		textStyle;
	private GUIStyle		buttonStyle;
	private ButtonManager 	bm;
	private string			uniqueID;
	/// <summary>
	/// Time scale saved by ShowImpl before pausing, and restored when the dialog closes.
	/// </summary>
	private float			timeScale = 1.0f;

	private bool 		_shown;
	public bool 		hidden {get {return _hidden;}}
	public bool 		shown {get {return _shown;}}
	public bool 		activated {get {return _activated;}}

	private bool 		_hidden = true;
	private bool 		_activated = false;
	private bool 		fading;
	private GrampsMode	_mode;
	public GrampsMode	mode {
		get {return _mode;}
		set {_mode = value;}
	}

	/// <summary>
	/// True only on the frame a key in closeOnKey is first pressed; _Dialog polls it once per
	/// frame.
	/// </summary>
	private bool shouldClose {
		get {
			foreach (KeyCode key in closeOnKey) {
				if (Input.GetKeyDown(key)) {
					return true;
				}
			}
			return false;					
		}
	}

	private PauseScreen pauseScreen;
	private IEnumerator Start() {
		// The component is disabled at once so OnGUI draws nothing until ShowImpl enables it;
		// styles and the ButtonManager are fetched only after the translator and the level are
		// ready.
		enabled = false;
		pauseScreen = GameObject.FindWithTag("Pause").GetComponentInChildren<PauseScreen>();
		translator = Localization.GetTranslator("localization");
		yield return Localization.WaitForTranslator();

		backgroundStyle = GUIStyles.GetStyle(backgroundStyleName, GUIStyles.GetFont("commerce"));
		titleStyle		= GUIStyles.GetStyle(titleStyleName, GUIStyles.GetFont("commerce"));		
		textStyle		= GUIStyles.GetStyle(textStyleName , GUIStyles.GetFont("bank"));
		buttonStyle		= GUIStyles.GetStyle(buttonStyleName, GUIStyles.GetFont("commerce"));

		yield return LevelInitialization.WaitUntilReady();

		bm = GameObject.FindGameObjectWithTag("ButtonManager").GetComponent<ButtonManager>();
		mode = GrampsMode.hints;		
		currOffset = offset;
	}

	public void Toggle() {
		// Show runs ShowImpl synchronously up to its first yield, so _shown is still false at the
		// second check and the same call does not immediately hide the dialog again.
		if (fading) return;
		if (_hidden) {
			Show();
		}
		if (_shown) {
			Hide();
		}
	}
	
	public void Show() {
		if (fading) return;
		_activated = true;
		StartCoroutine("ShowImpl");
	}
	
	private IEnumerator ShowImpl() {
		fading = true;
		screenText = string.Empty;
		enabled = true;		

		// Hints mode freezes gameplay: the current time scale is kept for restoring, and the pause
		// screen cannot be toggled while the dialog is up.
		if (mode == GrampsMode.hints) {
			bm.SubscribeButton(buttonFrame, "buttonhover", "buttonclick");
			pauseScreen.toggleAllowed = false;
			timeScale = Time.timeScale;
			Time.timeScale = 0;
		} else {
			bm.SubscribeButton(contButton, "buttonhover", "buttonclick");
			bm.SubscribeButton(quitButton, "buttonhover", "buttonclick");		
		}

		// The slide runs alongside the fade, but only the 0.3 second fade is awaited before the
		// text starts typing and the dialog counts as shown.
		StartCoroutine("AnimateIn");
		yield return FadeIn();
		StartCoroutine("_Dialog");
		fading = false;
		_shown = true;
		_hidden = false;
	}

	public void Hide() {
		if (fading) return;
		_activated = false;
		StartCoroutine("HideImpl");
	}
	
	private IEnumerator HideImpl() {
		fading = true;		
		StartCoroutine("AnimateOut");
		yield return FadeOut();

		// This undoes ShowImpl's mode-specific setup by reading mode again, so mode must be the
		// same at Hide as it was at Show for the subscriptions to match.
		if (mode == GrampsMode.hints) {
			bm.UnsubscribeButton(buttonFrame);	
			pauseScreen.toggleAllowed = true;			
			Time.timeScale = timeScale;
		} else {
			bm.UnsubscribeButton(contButton);	
			bm.UnsubscribeButton(quitButton);					
		}

		// Disabling the component ends the _Dialog loop and stops OnGUI from drawing.
		enabled = false;
		fading = false;
		_hidden = true;	
		_shown = false;
	}

	
	public void SetDialog(string title, string text, string button, Texture2D portrait, Texture2D altPortrait, bool isGameDialog) {
		this.title		= title;
		this.text 		= text;
		this.button		= button;
		this.portrait 	= portrait;
		this.altPortrait = altPortrait;
		// Game dialogs get the single hints button; other dialogs get continue and quit.
		mode = isGameDialog ? GrampsMode.hints : GrampsMode.quit;
	}

	private IEnumerator _Dialog() {	
		bm.SubscribeButton(buttonFrame, hoversound, clicksound);

		// Closing keys are honoured only after the typing has finished or been skipped.
		yield return StartCoroutine(AnimateText());
		while (enabled) {
			if (shouldClose) {
				Hide();
			}
			yield return null;
		}
		// Reached once HideImpl disables the component and the loop exits; the time scale is
		// restored only if the pause screen is not paused.
		if (!pauseScreen.paused) {
			Time.timeScale = timeScale;
		}
		if (pauseScreen) {
			pauseScreen.toggleAllowed	= true;
		}
		bm.UnsubscribeButton(buttonFrame);										
	}
	
	private IEnumerator AnimateText() {
		float 			timePerCharacter = 0.02f;
		string			content = translator.Translate(text);
		StringBuilder	sb 		= new StringBuilder(string.Empty, content.Length);
		screenText	= string.Empty;				

		// One frame passes first, so a key press from the frame the typing started does not skip
		// it.
		yield return null;
		
		// Reveals one character per 0.02 seconds, taking at least one frame per character, so a
		// 50-character line takes about one second; any key press shows the whole text at once.
		for (int i = 0; i < content.Length; i++) {			
			Timer t = new Timer(timePerCharacter, true);
			while (t && !Input.anyKeyDown) {
				yield return null;
			}
			if (Input.anyKeyDown) {
				yield return null;
				screenText = content;
				break;
			}	
			
			sb.Append(content[i]);
			screenText = sb.ToString();
		}
	}

	private void OnGUI() {
		// Every element is tinted with the current fade alpha, and the depth of -100 draws it in
		// front of GUI with greater depth values.
		GUI.color = FadedColor(Color.white);		
		GUI.depth = -100;	

		Rect f = Master2D.Rectangle(box);
		f.x += currOffset.x;
		f.y += currOffset.y;
		GUI.Label(f, string.Empty, backgroundStyle);

		if (background != null) {
			GUI.DrawTexture(Master2D.Rectangle(bg), background, ScaleMode.ScaleToFit);
		}
		
		f = Master2D.Rectangle(titleFrame);
		f.x += currOffset.x;
		f.y += currOffset.y;
		Master2D.TextWithOutline(f, translator.Translate(title) + ":", titleStyle);		

		f = Master2D.Rectangle(textFrame);		
		f.x += currOffset.x;
		f.y += currOffset.y;
		Master2D.TextWithOutline(f, screenText, textStyle);

		// An alternate portrait replaces the normal one and is drawn in its own frame.
		if (altPortrait != null) {
			f = Master2D.Rectangle(altPortraitFrame);
			f.x += currOffset.x;
			f.y += currOffset.y;
			GUI.DrawTexture(f, altPortrait);
		} else {
			f = Master2D.Rectangle(portraitFrame);
			f.x += currOffset.x;
			f.y += currOffset.y;
			if (portrait != null) {
				GUI.DrawTexture(f, portrait);
			}
		}

		if (mode == GrampsMode.hints) {
			f = Master2D.Rectangle(buttonFrame);
			f.x += currOffset.x;
			f.y += currOffset.y;		
			Master2D.TextWithDropShadow(f, translator.Translate(button), buttonStyle, Color.white, new Vector2(-1.5f, -3));
			// In hints mode, clicking the button closes the dialog through Toggle.
			if (bm.IsBeingClicked(buttonFrame))	Toggle();
		} else {
			f = Master2D.Rectangle(quitButton);
			f.x += currOffset.x;
			f.y += currOffset.y;
			Master2D.TextWithDropShadow(f, translator.Translate("pause_quit_game"), buttonStyle, Color.white, new Vector2(-1.5f, -3));
			if (bm.IsBeingClicked(quitButton)) 	{
				// The quitting flag stops repeated OnGUI calls from starting QuitGame more than
				// once.
				if (!quitting) {
					StartCoroutine(QuitGame());
				}
			}
			f = Master2D.Rectangle(contButton);
			f.x += currOffset.x;
			f.y += currOffset.y;
			Master2D.TextWithDropShadow(f, translator.Translate("pause_continue_game"), buttonStyle, Color.white, new Vector2(-1.5f, -3));
			if (bm.IsBeingClicked(contButton)) {
				Toggle();
				pauseScreen.HideControls();
			} 
		}	
	}
	
	public IEnumerator AnimateIn() {
		yield return StartCoroutine("Animate", new Vector2(0, 0));
	}
	
	public IEnumerator AnimateOut() {
		yield return StartCoroutine("Animate", offset);		
	}
	 
	private float fadeDuration = 0.3f;
	private IEnumerator Animate(Vector2 targetOffset) {
		Vector2 src = currOffset;
		Vector2 dst = targetOffset;
		Timer timer = new Timer(fadeDuration, true);
		while (timer) {
			// Progress is eased before interpolating, so the slide slows down as it nears the
			// target.
			currOffset = Vector2.Lerp(src, dst, EasingFunction.easeOut.Ease(timer.progress));
			yield return null;
		}
		currOffset = targetOffset;
	}

	private float guiAlpha;
	public Coroutine FadeIn() {
		// Any running fade is stopped first so the new one starts from the current alpha; for
		// example, fading in from 0.4 covers the remaining 0.6 over the full 0.3 seconds.
		StopCoroutine("Fade");
		return StartCoroutine("Fade", 1f);
	}
	
	public Coroutine FadeOut() {
		StopCoroutine("Fade");
		return StartCoroutine("Fade", 0f);
	}

	private IEnumerator Fade(float targetValue) {
		float startingValue = guiAlpha;
		Timer t = new Timer(fadeDuration, true);
		while (t) {
			guiAlpha = Mathf.Lerp(startingValue, targetValue, t.progress);
			yield return null;
		}
		guiAlpha = targetValue;
	}
	
	public Color FadedColor(Color c) {
		// Example: with guiAlpha at 0.5, white becomes (1,1,1,0.5).
		c.a *= guiAlpha;
		return c;
	}

	private bool 		quitting = false;
	private IEnumerator QuitGame() {
		quitting = true;
		// Hides the dialog and lets the pause screen quit, then fades the screen out over half a
		// second before loading the selection scene.
		Hide();
		if (pauseScreen) {
			pauseScreen.Quit();
		}
		FaderOnGUI.Clear();
		yield return FaderOnGUI.FadeOut(0.5f);		
		yield return Utils.LoadScene("_SelectionScreen");
	}

}
