using UnityEngine;
using System.Collections;

/// <summary>
/// LoadingScreen.
/// </summary>
public class LoadingScreen : GUIScreen
{
	/// <summary>
	/// The level to load.
	/// </summary>
	public static string levelToLoad = "_IntroScreen";

	/// <summary>
	/// The loading progress.
	/// </summary>
	protected float loadingProgress = 0f;
	
	/// <summary>
	/// The progress bar.
	/// </summary>
	public HUDIcon progressBar;
	
	/// <summary>
	/// The camera shader settings.
	/// </summary>
	public CamShaderSettings shaderSettings;

	/// <summary>
	/// The offset of the shadow.
	/// </summary>
	public Vector2 shadowOffset = new Vector2(2f, 4f);
	/// <summary>
	/// The name of the text style.
	/// </summary>
	public string textStyle;

	/// <summary>
	/// The GUI element images.
	/// </summary>
	public GUIImage[] imageElements = new GUIImage[0];

	/// <summary>
	/// The GUI style.
	/// </summary>
	protected GUIStyle guiStyle;
	
	/// <summary>
	/// The controls.
	/// </summary>
	Controls controls;
	/// <summary>
	/// The progress material.
	/// </summary>
	protected Material progressMaterial;

	/// <summary>
	/// The main camera cam effect.
	/// </summary>
	SupahNinjasCamEffect camEffect;

	private void Awake()
	{
		GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		camEffect = mainCamera.GetComponent<SupahNinjasCamEffect>();
		
		// Kept so CheckProgress can drive the bar through the material's _AlphaCut value.
		progressMaterial = progressBar.overrideMaterial;
		
		FaderOnGUI.Maxxed();
	}
	
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	protected override IEnumerator Initialize()
	{
		controls = GameObject.FindGameObjectWithTag("Controls").GetComponent<Controls>();
		
		guiStyle = new GUIStyle(GUIStyles.GetStyle(textStyle, GUIStyles.GetFont("commerce")));
		guiStyle.fontSize = 22;

		AVButtons av = GameObject.FindGameObjectWithTag("AVButtons").GetComponent<AVButtons>();
		av.HideButton("help");
		av.HideButton("close");

		// Start, and so Initialize, only completes once the level has streamed and the scene
		// switch has begun.
		yield return StartCoroutine("LoadLevel", levelToLoad);
	}

	/// <summary>
	/// Load the level.
	/// </summary>
	/// <param name="level">The name of the level to load.</param>
	private IEnumerator LoadLevel(string level)
	{
		// Polling starts first so streaming is tracked while the fades run. The Coroutine is
		// yielded on later to wait for it.
		Coroutine levelLoading = StartCoroutine(CheckProgress());

		SetCamShader(shaderSettings);

		// The screen's own GUI appears at once. The visible transition comes from FaderOnGUI.
		FadeIn(0f);
		controls.Show();

		yield return FaderOnGUI.FadeIn(fadeDuration);

		// If streaming already finished during the fade in, this continues on the next frame.
		yield return levelLoading;

		yield return FaderOnGUI.FadeOut(fadeDuration);

		AVButtons av = GameObject.FindGameObjectWithTag("AVButtons").GetComponent<AVButtons>();
		av.ShowAll();

		// Hides this screen's GUI at once before the scene switch.
		FadeOut(0f);

		// Not yielded, so this coroutine ends as the load begins.
		Utils.LoadScene(levelToLoad);
	}

	/// <summary>
	/// Checks the loading progress.
	/// </summary>
	private IEnumerator CheckProgress()
	{
		while (!Application.CanStreamedLevelBeLoaded(levelToLoad))
		{
			loadingProgress = Application.GetStreamProgressForLevel(levelToLoad);

			// Only materials that have an _AlphaCut property are driven; others are left
			// untouched.
			if (progressMaterial.HasProperty("_AlphaCut"))
				progressMaterial.SetFloat("_AlphaCut", loadingProgress);

			yield return null;
		}
		
		// Forced to 1 because the last reading taken inside the loop may be below full.
		loadingProgress = 1f;
		if (progressMaterial.HasProperty("_AlphaCut"))
			progressMaterial.SetFloat("_AlphaCut", 1f);
	}

	/// <summary>
	/// Raises the GU event.
	/// </summary>
	private void OnGUI()
	{
		GUI.color = FadedColor(Color.white);

		foreach (GUIImage e in imageElements)
		{
			GUI.DrawTexture(Master2D.Rectangle(e.element), e.texture, e.scaleMode);
		}

		string loadingText = translator.Translate("loading");
		// For example, a progress of 0.456 is shown as "46%".
		string loadingPercentage = Mathf.RoundToInt(loadingProgress * 100f).ToString() + "%";

		Master2D.TextWithDropShadow("LOADING_TEXT", 
		                            loadingText,
		                            guiStyle,
		                            Color.black,
		                            shadowOffset);
		Master2D.TextWithDropShadow("LOADING_PERCENTAGE", 
		                            loadingPercentage,
		                            guiStyle,
		                            Color.black,
		                            shadowOffset);
	}
	
	/// <summary>
	/// Sets the cam shader.
	/// </summary>
	/// <param name="settings">Shader settings.</param>
	protected void SetCamShader(CamShaderSettings settings)
	{
		SetCamShader(settings, 0f);
	}
	
	/// <summary>
	/// Sets the cam shader.
	/// </summary>
	/// <param name="settings">Shader settings.</param>
	/// <param name="duration">Duration.</param>
	protected void SetCamShader(CamShaderSettings settings, float duration)
	{
		camEffect.SetEffect(settings, duration);
	}
}
