/*
 * Main selection menu. Awake resets the time scale and sets the full-screen fader to its maxed
 * state. Initialize then enables the start button, crossfades the music, hides the help and close
 * AV buttons, fades in and hides the controls panel. Clicking the button fades out both selection
 * panels and the screen, shows all AV buttons again and loads the selected level's scene.
 */
using System.Collections;
using UnityEngine;

public class SelectionScreen : GUIScreen {

    public int guiDepth = 1;

    public CharacterSelection characterSelection;
    public LevelSelection levelSelection;
    
    public string music;
    
    public string button;
    public string buttonStyleName;
    public Element2D buttonElement;

    private GUIStyle textStyle;
    private GUIStyle buttonStyle;

    private bool navigating;

    private Rect screenRect {
        get {
            return new Rect(0f, 0f, Screen.width, Screen.height);
        }
    }

    private void Awake() {
        // The pause and result screens can leave the time scale at 0, so it is reset when this
        // scene starts.
        Time.timeScale = 1f;
        FaderOnGUI.Maxxed();
    }

    protected override IEnumerator Initialize() {
        bm.allowKeyboardSelect = true;
        EnableButton(buttonElement.identifier);
        buttonStyle = GUIStyles.GetStyle(buttonStyleName, GUIStyles.GetFont("commerce"));

        Music m = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
        m.CrossFadeMusic(music, 1f, 1f);

        AVButtons av = GameObject.FindGameObjectWithTag("AVButtons").GetComponent<AVButtons>();
        av.HideButton("help");
        av.HideButton("close");

        FaderOnGUI.FadeIn(fadeDuration);
        FadeIn();

        GameObject.FindWithTag("Controls").GetComponent<Controls>().Hide();
        yield break;
    }
	
	private void OnGUI () {

        GUI.depth = guiDepth;
        GUI.color = FadedColor(Color.white);
        GUI.enabled = !navigating;

        Master2D.TextWithDropShadow(buttonElement.identifier, translator.Translate(button), buttonStyle, Color.white, new Vector2(-1.5f, -3f));
        if (bm.IsBeingClicked(buttonElement.identifier)) {
            // LevelSelection.selectedLevel must already be set by the time the button is clicked.
            StartCoroutine(Load(LevelSelection.selectedLevel.scene));
        }
        GUI.enabled = true;
	}

    private IEnumerator Load(string scene) {
        // navigating greys out the button during the load, so it can't start a second load.
        navigating = true;
        DisableAllButtons();
        characterSelection.FadeOut();
        levelSelection.FadeOut();
        yield return FaderOnGUI.FadeOut(1f);

        AVButtons av = GameObject.FindGameObjectWithTag("AVButtons").GetComponent<AVButtons>();
        av.ShowAll();

        yield return Utils.LoadScene(scene);
    }
}
