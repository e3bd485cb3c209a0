/*
 * End-of-game screen. Initialize builds all the text styles, waits until Game.state reaches
 * GameOver or Victory, then calls Display. _Display stops game time, blocks the pause screen's
 * toggles, fades out the HUD and tints the camera with the dead or win settings. It shows the
 * mission result for at least three seconds, fades, computes the final score, then switches to the
 * stats view and the leaderboard. OnGUI draws whichever mode is current; from the stats view the
 * player can submit the score once or go back to the selection scene.
 */
using System.Collections;
using UnityEngine;

public class ResultScreen : GUIScreen {

    private enum ResultScreenMode { showResult, showStats };
    private ResultScreenMode mode;

    public string submitButtonText;
    public string mainButtonText;
    public string buttonStyleName;

    public string titleStyleName;
    public string title = "leaderboard";
    
    public string statsTitleStyleName;
    public string statsTitle = "stats";

    public string statsEntryStyleName;

    public CamShaderSettings deadSettings;
    public CamShaderSettings winSettings;

    public Element2D submitButton;
    public Element2D mainButton;

    private GUIStyle titleStyle;
    private GUIStyle scoreStyle;

    private GUIStyle statsTitleStyle;
    
    private GUIStyle statsEntryStyle;
    private GUIStyle statsEntryValueStyle;

    private GUIStyle buttonStyle;
    private GUIStyle feedbackStyle;

    private LeaderBoard leaderBoard;

    protected float totalScore;

    private bool committing = false;
    private bool committed = false;
    private bool navigating = false;

    protected override IEnumerator Initialize() {
        // A LeaderBoard must be among this object's children; it starts hidden.
        leaderBoard = GetComponentInChildren<LeaderBoard>();
        leaderBoard.FadeOut();

        buttonStyle = GUIStyles.GetStyle(buttonStyleName, GUIStyles.GetFont("commerce"));

        titleStyle = new GUIStyle(GUIStyles.GetStyle(titleStyleName, GUIStyles.GetFont("commerce")));
        titleStyle.alignment = TextAnchor.MiddleCenter;
        titleStyle.fontSize = 32;

        // Copied after titleStyle's alignment and size are set, so the score shares them but is
        // drawn in white.
        scoreStyle = new GUIStyle(titleStyle);
        scoreStyle.normal.textColor = Color.white;

        statsTitleStyle = new GUIStyle(GUIStyles.GetStyle(statsTitleStyleName, GUIStyles.GetFont("commerce")));
        statsTitleStyle.alignment = TextAnchor.MiddleCenter;

        statsEntryStyle = new GUIStyle(GUIStyles.GetStyle(statsEntryStyleName, GUIStyles.GetFont("bank")));
        statsEntryStyle.alignment = TextAnchor.MiddleRight;
        statsEntryStyle.fontSize = 15;

        // The value column keeps the size but uses another font and left alignment, so
        // right-aligned labels in column 0 face left-aligned values in column 2.
        statsEntryValueStyle = new GUIStyle(statsEntryStyle);
        statsEntryValueStyle.font = GUIStyles.GetFont("commerce");
        statsEntryValueStyle.alignment = TextAnchor.MiddleLeft;

        feedbackStyle = new GUIStyle(statsEntryStyle);
        feedbackStyle.alignment = TextAnchor.MiddleCenter;

        // Display runs only once the game ends; until then this coroutine polls every frame.
        while (Game.state != Game.State.GameOver && Game.state != Game.State.Victory) {
            yield return null;
        }

        Display();
    }

    public Coroutine Display() {
        return StartCoroutine(_Display());
    }

    private IEnumerator _Display() {
        PauseScreen pause = GameObject.FindGameObjectWithTag("Pause").GetComponent<PauseScreen>();
        // Pause toggles and game time stay off for the rest of this screen.
        pause.toggleAllowed = false;
        Time.timeScale = 0;

        EnableButton(submitButton.identifier);
        EnableButton(mainButton.identifier);
        // fadeDuration is set to 0 only for this call so the leaderboard vanishes at once, then
        // restored for the FadeIn later on.
        float lf = leaderBoard.fadeDuration;
        leaderBoard.fadeDuration = 0f;
        leaderBoard.FadeOut();
        leaderBoard.fadeDuration = lf;
        mode = ResultScreenMode.showResult;

        GameObject hud = GameObject.FindWithTag("HUD");
        hud.GetComponentInChildren<HUD>().Fade(0f, fadeDuration);
        
        // Any state other than GameOver, which here means Victory, gets winSettings.
        CamShaderSettings settings = (Game.state == Game.State.GameOver) ? deadSettings : winSettings;
        // Started by name with an argument so ResetScreenColor can stop it by name.
        StartCoroutine("FadeScreenColor", settings);

        // The timer starts before FadeIn, so the three seconds include the fade-in; if the fade
        // takes longer, the wait loop ends at once.
        Timer timer = new Timer(3f, true);
        yield return FadeIn();

        while (timer) {
            yield return null;
        }

        yield return FadeOut();

        // Example: score 1234.7 on a victory with timeBonus 300 gives Floor(1534.7) = 1534, while
        // a loss gives 1234. A victory also records a played game for the selected level, when one
        // is set.
        totalScore = Scoring.instance.score;
        if (Game.state == Game.State.Victory) {
            if (LevelSelection.selectedLevel != null) {
                GameSettings.AddGameForLevel(LevelSelection.selectedLevel.id.ToString());
            }
            totalScore += Scoring.instance.timeBonus;
        }
        totalScore = Mathf.Floor(totalScore);

        mode = ResultScreenMode.showStats;
        
        leaderBoard.FadeIn();
        yield return FadeIn();
        // Keeps the coroutine returned by Display running until this component is disabled.
        while (enabled) {
            yield return null;
        }
    }

    public Coroutine FadeScreenToRed() {
        // Returns the coroutine so callers can yield until the fade time has passed.
        return StartCoroutine("FadeScreenColor", deadSettings);
    }

    public void ResetScreenColor() {
        StopCoroutine("FadeScreenColor");

        GameObject cam = GameObject.FindWithTag("MainCamera");
        GrayscaleMapEffect fx = cam.GetComponent<GrayscaleMapEffect>();
        MappedVignetting vg = cam.GetComponent<SupahNinjasCamEffect>().vignetteEffect;

        fx.FadeStrength(0f, fadeDuration);
        vg.FadeStrength(0f, fadeDuration);
    }

    /// <summary>
    /// Works like PauseScreen's FadeScreenColor, but takes the settings as an argument.
    /// </summary>
    private IEnumerator FadeScreenColor(CamShaderSettings camSettings) {
        GameObject cam = GameObject.FindWithTag("MainCamera");
        GrayscaleMapEffect fx = cam.GetComponent<GrayscaleMapEffect>();
        MappedVignetting vg = cam.GetComponent<SupahNinjasCamEffect>().vignetteEffect;

        fx.FadeColors(camSettings.whiteReplacementColor, camSettings.blackReplacementColor, 0f);
        fx.FadeStrength(camSettings.grayscaleMappingStrength, fadeDuration);
        vg.FadeStrength(camSettings.vignettingStrength, fadeDuration);

        Timer t = new Timer(fadeDuration, true);

        while(t) {
            yield return null;
        }
    }

    private void OnGUI() {

        GUI.color = FadedColor(Color.white);

        switch(mode) {
            case ResultScreenMode.showResult:
                RenderResult();
            break;
            case ResultScreenMode.showStats:
                RenderStats();
            break;
        }
    }

    private void RenderResult() {
        string resultText = ((Game.state == Game.State.GameOver) ? "mission_failed" : "mission_completed");

        // Four diagonal offsets of 1.5 units draw the black outline on every side of the text.
        float t = 1.5f;
        Vector2[] shadows = new Vector2[4] { 
             new Vector2(t, -t),
             new Vector2(t, t),
             new Vector2(-t, t),
             new Vector2(-t, -t)
        };
        Master2D.TextWithOutline(Master2D.Rectangle("RESULT_BAR"), translator.Translate(resultText), titleStyle, Color.black, shadows);
    }

    private void RenderStats() {
        Master2D.Image("LOGO");
        Master2D.Image("STATS_SCREEN_BG");

        string resultText = ((Game.state == Game.State.GameOver) ? "mission_failed" : "mission_completed");

        float t = 1.5f;
        Vector2[] shadows = new Vector2[4] {
             new Vector2(t, -t),
             new Vector2(t, t),
             new Vector2(-t, t),
             new Vector2(-t, -t)
        };
        Master2D.TextWithOutline(Master2D.Rectangle("SCREEN_TITLE"), translator.Translate(resultText), titleStyle, Color.black, shadows);
        Master2D.TextWithOutline(Master2D.Rectangle("SCORE_FIELD"), translator.Translate("score") + ": " + totalScore, scoreStyle, Color.black, shadows);
        Master2D.TextWithOutline(Master2D.Rectangle("STATS_TITLE"), translator.Translate("stats"), statsTitleStyle);

        // The stats rows are drawn only when a Scoring instance exists, although they are read
        // from GameInfo.playerStats.
        if (Scoring.instance != null) {
            int rows = 0;
            foreach (var stat in GameInfo.playerStats) {
                // Each stat takes one row of the STATS_TABLE layout: the translated label in
                // column 0 and the value in column 2.
                Master2D.TextWithDropShadow(Master2D.Rectangle("STATS_TABLE", 0, rows), translator.Translate("stats_" + stat.Key) + ":", statsEntryStyle);

                string value = stat.Value.ToString();

                // The "time" stat is shown as a clock through FormatTime; every other stat uses
                // plain ToString.
                if (stat.Key == "time") {
                    value = FormatTime(stat.Value);
                }
                Master2D.TextWithDropShadow(Master2D.Rectangle("STATS_TABLE", 2, rows), value, statsEntryValueStyle);
                rows++;
            }
        }

        // Greys out both buttons while a submission runs; reset to true at the end so later GUI is
        // not affected.
        GUI.enabled = !navigating && !committing;
        // After a submission finishes, the submit button is replaced by a plain "score_submitted"
        // label.
        if (!committed) {
            Master2D.TextWithDropShadow(submitButton.identifier, translator.Translate(submitButtonText), buttonStyle, Color.white, new Vector2(-1, -2));
            // Starting only when not committing keeps repeated clicks from submitting twice;
            // committed then hides the button for good.
            if (bm.IsBeingClicked(submitButton.identifier) && !committing) {
                StartCoroutine("SubmitScore");
            }
        } else {
            Master2D.TextWithDropShadow(submitButton.identifier, translator.Translate("score_submitted"), feedbackStyle);
        }

        Master2D.TextWithDropShadow(mainButton.identifier, translator.Translate(mainButtonText), buttonStyle, Color.white, new Vector2(-1, -2));
        if (bm.IsBeingClicked(mainButton.identifier)) {
            // Load begins by disabling all buttons before fading out.
            StartCoroutine(Load("_SelectionScreen"));
        }
        GUI.enabled = true;
    }

    private IEnumerator SubmitScore() {
        committing = true;

        Highscores scores = GameObject.FindWithTag("Highscores").GetComponent<Highscores>();
        scores.SubmitScore((int)totalScore,0);

        // The random 0.5–1.5 s wait only delays the switch to the submitted state; it is not tied
        // to any result from SubmitScore.
        Timer timer = new Timer(Random.Range(0.5f, 1.5f), true);
        while (timer) {
            yield return null;
        }

        committing = false;
        committed = true;
        DisableButton(submitButton.identifier);
    }

    private IEnumerator Load(string scene) {
        DisableAllButtons();
        // The fader is cleared, the screen fades out over 0.5 s, and the scene loads only after
        // the fade ends.
        FaderOnGUI.Clear();

        yield return FaderOnGUI.FadeOut(0.5f);
        yield return Utils.LoadScene(scene);
    }

    private static string FormatTime(float time) {
        // Example: 3725 s gives hours 1, minutes (3725 % 3600) / 60 = 2 and seconds 5, so
        // "1:02:05"; 125 s gives "2:05", with minutes left unpadded when there are no hours.
        int hours = Mathf.FloorToInt(time / 3600);
        int minutes = Mathf.FloorToInt((time % 3600f) / 60);
        int seconds = Mathf.FloorToInt(time % 60);

        return (hours > 0) ? hours.ToString() + ":" + minutes.ToString("00") + ":" + seconds.ToString("00") : minutes.ToString() + ":" + seconds.ToString("00");
    }
}
