/*
 * Pause overlay that freezes game time while either the controls panel or the quit dialog is open.
 * Initialize builds the text styles, presets the quit dialog and starts the ManagePause loop. Each
 * frame that loop derives the paused flag from the two panels; on a change it starts Pause or
 * Unpause for the controls panel, or switches the continue button for the dialog. Pause and
 * Unpause stop each other by name, so only the latest one runs, and each fades the HUD and the
 * camera grayscale and vignette effects. Quit stops the loop and disables the buttons.
 */
using System.Collections;
using UnityEngine;

public class PauseScreen : GUIScreen {

    private struct ShaderFadeInfo {
        public float duration;
        public float vignetteStrength;
        public float colorizeStrength;
        public Color whiteColor;
        public Color blackColor;

        public ShaderFadeInfo(float duration, float vignetteStrength, float colorizeStrength, Color whiteColor, Color blackColor) {
            this.duration = duration;
            this.vignetteStrength = vignetteStrength;
            this.colorizeStrength = colorizeStrength;
            this.whiteColor = whiteColor;
            this.blackColor = blackColor;
        }
    }

    // Paused

    private float timeScale = 1f;

    private bool _paused;
    public bool paused {
        get {
            return _paused;
        }
        // Acts only on a real change, so setting paused to true twice can't overwrite the saved
        // scale with 0; unpausing restores whatever scale ran before, e.g. 0.5 comes back as 0.5,
        // not 1.
        set {
            if (_paused != value) {
                _paused = value;
                if (value) {
                    timeScale = Time.timeScale;
                    Time.timeScale = 0;
                } else {
                    Time.timeScale = timeScale;
                }
            }
        }
    }

    // Gramps

    public DialogWriter dialog;
    public Vector2 dialogOffset;
    public Texture2D portrait;

    /// <summary>
    /// When false, ToggleQuit and ToggleControls do nothing; ResultScreen sets it to false when the
    /// results appear.
    /// </summary>
    public bool toggleAllowed = true;

    // General

    public string pauseTextStyle;
    public string buttonStyle;

    public Element2D continueButton;
    public string pauseText;
    public Element2D element2D;

    public CamShaderSettings camSettings;

    public int fontSize = 30;

    private GUIStyle pauseStyle;
    private GUIStyle _buttonStyle;

    private bool showButtons = true;
    private bool showQuit = false;

    private Controls _controls;
    /// <summary>
    /// Looked up by tag on first use and then cached, so an object tagged Controls must exist by
    /// the first read.
    /// </summary>
    private Controls controls {
        get {
            if (_controls == null) {
                _controls = GameObject.FindWithTag("Controls").GetComponent<Controls>();
            }
            return _controls;
        }
    }

    HUD _hud;
    private HUD hud {
        get {
            if (_hud == null) {
                // Same lazy lookup as controls, but searches the children of the HUD-tagged
                // object.
                _hud = GameObject.FindWithTag ("HUD").GetComponentInChildren<HUD> ();
            }

            return _hud;
        }
    }

    protected override IEnumerator Initialize() {

        pauseStyle = new GUIStyle(GUIStyles.GetStyle(pauseTextStyle, GUIStyles.GetFont("commerce")));
        pauseStyle.fontSize = fontSize;
        _buttonStyle = GUIStyles.GetStyle(buttonStyle, GUIStyles.GetFont("commerce"));

        dialog.SetDialog("gramp_dialog", "pause_text", "pause_quit", portrait, null, false);
        dialog.mode = DialogWriter.GrampsMode.quit;
        // Started by name so that Quit can stop it with StopCoroutine("ManagePause").
        StartCoroutine("ManagePause");
        yield break;
    }

    public void ToggleQuit() {
        if (!toggleAllowed) {
            return;
        }
        dialog.SetDialog("gramp_dialog", "pause_text", "pause_quit", portrait, null, false);
        dialog.Toggle();
        // When the dialog has just closed, the controls panel is hidden too, so neither panel
        // stays open and ManagePause then unpauses.
        if (!dialog.activated) {
            controls.Hide();
        }
    }
    public void ToggleControls() {
        if (!toggleAllowed) {
            return;
        }
        // Whichever way the controls panel goes, an open quit dialog is closed, so the two panels
        // never stay up together.
        controls.Toggle();
        if (controls.activated) {
            if (dialog.activated) {
                dialog.Toggle();
            }
        } else {
            if (dialog.activated) {
                dialog.Toggle();
            }
        }
    }
    
    public void Quit() {
        // Stopping the loop leaves paused and Time.timeScale at whatever values they had.
        StopCoroutine("ManagePause");
        DisableAllButtons();
    }
    public void HideControls() {
        controls.Hide();
    }

    private bool controlsWasActive = false;
    private bool dialogWasActive = false;
    private IEnumerator ManagePause() {
        while (true) {
            if (controls.activated || dialog.activated) {
                paused = true;
            } else {
                paused = false;
            }

            // Compared with last frame's state, so Pause or Unpause starts only on a transition,
            // not every frame.
            if (controlsWasActive != controls.activated) {
                if (controls.activated) {
                    StartCoroutine("Pause");
                } else {
                    StartCoroutine("Unpause");
                }
            }
            // Opening the dialog disables every button, including continue; closing it re-enables
            // only continue.
            if (dialogWasActive != dialog.activated) {
                if (dialog.activated) {
                    DisableAllButtons();
                } else {
                    EnableButton(continueButton.identifier);
                }
            }

            // Both flags start false, so a panel that is already open on the first frame counts as
            // a change.
            dialogWasActive = dialog.activated;
            controlsWasActive = controls.activated;
            yield return null;
        }
    }

    private IEnumerator Pause() {
        // Stopping Unpause by name lets a quick reopen cancel a fade-out that is still running.
        StopCoroutine("Unpause");

        if (!showQuit) {
            showButtons = true;
        }
        showQuit = false;

        bm.allowKeyboardSelect = true;
        EnableButton(continueButton.identifier);
        StartCoroutine("FadeScreenColor");
        hud.Fade(0f, fadeDuration);
        // Finishes only when the screen's own fade-in completes.
        yield return FadeIn();
    }
    
    private IEnumerator Unpause() {
        StopCoroutine("Pause");
        
        bm.allowKeyboardSelect = false;
        DisableAllButtons();
        ResetScreenColor();
        hud.Fade(1f, fadeDuration);
        ResetScreenColor();
        yield return FadeOut();
        // These flags are reset only after FadeOut ends, so a Pause that starts during the fade
        // stops this coroutine before the reset.
        showButtons = true;
        showQuit = false;
    }

    public void ResetScreenColor() {
        // Stops a running FadeScreenColor, then fades both camera effects back to strength 0 over
        // fadeDuration.
        StopCoroutine("FadeScreenColor");

        GameObject cam = GameObject.FindWithTag("MainCamera");
        GrayscaleMapEffect fx = cam.GetComponent<GrayscaleMapEffect>();
        MappedVignetting vg = cam.GetComponent<SupahNinjasCamEffect>().vignetteEffect;

        fx.FadeStrength(0f, fadeDuration);
        vg.FadeStrength(0f, fadeDuration);
    }
    
    private IEnumerator FadeScreenColor() {
        GameObject cam = GameObject.FindWithTag("MainCamera");
        GrayscaleMapEffect fx = cam.GetComponent<GrayscaleMapEffect>();
        MappedVignetting vg = cam.GetComponent<SupahNinjasCamEffect>().vignetteEffect;

        // Replacement colours are set with duration 0, then only the strengths fade, so the tint
        // grows in gradually with no colour sweep.
        fx.FadeColors(camSettings.whiteReplacementColor, camSettings.blackReplacementColor, 0f);
        fx.FadeStrength(camSettings.grayscaleMappingStrength, fadeDuration);
        vg.FadeStrength(camSettings.vignettingStrength, fadeDuration);

        // The loop only waits out fadeDuration, keeping the coroutine alive while the fades play.
        Timer t = new Timer(fadeDuration, true);

        while(t) {
            yield return null;
        }
    }

    private void OnGUI() {

        // Everything drawn below is tinted by the screen's current fade alpha.
        GUI.color = FadedColor(Color.white);

        Master2D.Image("LOGO");

        Master2D.TextWithDropShadow(element2D, translator.Translate(pauseText), pauseStyle, Color.black, new Vector2(2f, 2f));

        if (showButtons) {
            Master2D.TextWithDropShadow(continueButton.identifier, translator.Translate("pause_continue_game"), _buttonStyle, Color.white, new Vector2(-1, -2));
            // Clicking continue toggles the controls panel off; ManagePause sees that change and
            // unpauses.
            if (bm.IsBeingClicked(continueButton.identifier)) {
                ToggleControls();
            }
        }
    }
}
