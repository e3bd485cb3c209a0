/*
 * Singleton that runs a level. Awake replaces any earlier instance, resets GameInfo at a level
 * start and spawns the selected or default player prefab at the spawn point. Start waits for level
 * initialization, then sets up the buttons, the HUD lives display, the fade-in and the music.
 * Waves register, then report completion, and the last one to complete starts Victory. Die runs a
 * slow-motion death sequence that either respawns the player or ends the game. The static state
 * tracks the result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Game : MonoBehaviour
{
	protected HUD hud;
	const float respawnDelay = 1;
	public static Game instance;
	protected List<Wave> wavesForCompletion;
	static Char character;
	#region Fields
    public GameObject defaultPlayerPrefab;
    public bool isLevelBegin = true;
    public Transform initialSpawnPoint;
    public float fadeDuration = 0.5f;
    public string music;
    public CamShaderSettings deadCamSettings;
    public CamShaderSettings winCamSettings;
    public static State state
    {
        get;
        private set;
    }
    #endregion
    #region Methods
	void Awake()
	{
		Fader.Maxxed();
		if(isLevelBegin)
		{
			GameInfo.ResetValues();
		}

		// Only the newest Game survives; the previous one's object is destroyed.
		if(instance != null)
		{
			Utils.SafeDestroy(instance.gameObject);
		}
		instance = this;
		state = State.Playing;
		
		// At a level start ResetValues has just cleared the stored prefab, so the inspector prefab
		// is used and stored; on later levels the stored one wins.
		if(GameInfo.defaultPlayer != null)
		{
			defaultPlayerPrefab = GameInfo.defaultPlayer;
		}
		
		GameInfo.defaultPlayer = defaultPlayerPrefab;
		GameObject player = CharacterSelection.selectedCharacter == null ? defaultPlayerPrefab : CharacterSelection.selectedCharacter.gamePrefab;
		
		GameObject playerInstance = (GameObject)Instantiate(player, initialSpawnPoint.position, initialSpawnPoint.rotation);
		character = playerInstance.GetComponent<Char>();
	}
	
    void OnDrawGizmos()
	{
	    Gizmos.color = Color.yellow;
	    Gizmos.DrawCube(initialSpawnPoint.transform.position, new Vector3(0.5f, 0.5f, 0.5f));
	}
	
	public void RegisterWave(Wave wave)
	{
		if(wavesForCompletion == null)
		{
			wavesForCompletion = new List<Wave>();
		}
		
		if(!wavesForCompletion.Contains(wave))
		{
			wavesForCompletion.Add(wave);
		}
	}
	
	public void RegisterWaveCompleted(Wave wave)
	{
		if(wavesForCompletion != null)
		{
			if(wavesForCompletion.Contains(wave))
			{
				wavesForCompletion.Remove(wave);
			}
			
			// A null list never triggers Victory, but once the list is empty any reported wave
			// starts it.
			if(wavesForCompletion.Count == 0)
			{
				StartCoroutine("Victory");
			}
		}
	}
	
	IEnumerator Start()
	{
		yield return LevelInitialization.WaitUntilReady();
		ButtonManager bm = GameObject.FindGameObjectWithTag("ButtonManager").GetComponent<ButtonManager>();
		bm.allowKeyboardSelect = false;
		AVButtons buttons = GameObject.FindGameObjectWithTag("AVButtons").GetComponent<AVButtons>();
		buttons.EnableAll();
		buttons.ShowAll();
		
		hud = GameObject.FindWithTag("HUD").GetComponentInChildren<HUD>();
		hud.UpdateLives(GameInfo.playerLives);

		Fader.FadeIn(0.5f);
		
		Music m = GameObject.FindGameObjectWithTag("Music").GetComponent<Music>();
		m.CrossFadeMusic(music, 1f, .2f);
	}
	
	public static void Die()
	{
		state = State.Dead;
		instance.StartCoroutine(instance._Die());
	}
	
	public void ResetScreenColor()
	{
		StopCoroutine("FadeScreenColor");
		
		GameObject mainCameraObject = GameObject.FindWithTag("MainCamera");
		GrayscaleMapEffect gme = mainCameraObject.GetComponent<GrayscaleMapEffect>();
		MappedVignetting mv = mainCameraObject.GetComponent<SupahNinjasCamEffect>().vignetteEffect;

		gme.FadeStrength(0, fadeDuration);
		mv.FadeStrength(0, fadeDuration);
	}

	/// <summary>
	/// Sets the replacement colors at once, fades the grayscale and vignette strengths over
	/// fadeDuration, then waits out a Timer of that length. It is started by name so
	/// ResetScreenColor can stop it.
	/// </summary>
	IEnumerator FadeScreenColor(CamShaderSettings camSettings)
	{
		GameObject mainCameraObject = GameObject.FindWithTag("MainCamera");
		GrayscaleMapEffect gme = mainCameraObject.GetComponent<GrayscaleMapEffect>();
		MappedVignetting mv = mainCameraObject.GetComponent<SupahNinjasCamEffect>().vignetteEffect;

		gme.FadeColors(camSettings.whiteReplacementColor, camSettings.blackReplacementColor, 0);
		gme.FadeStrength(camSettings.grayscaleMappingStrength, fadeDuration);
		mv.FadeStrength(camSettings.vignettingStrength, fadeDuration);

		Timer t = new Timer(fadeDuration, true);
		while(t)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Plays the hit animation, greys the screen, lowers sfx and music, and slows time to a tenth
	/// for a two-second Timer. Then a life is taken. With lives left, the screen fades to black and
	/// Respawn runs. Otherwise GameOver starts. Time scale and animation are restored in both
	/// cases.
	/// </summary>
	IEnumerator _Die()
	{
		character.animation.Play("gethit2");
		StartCoroutine("FadeScreenColor", deadCamSettings);
		Channels.FadeVolumeForChannel("sfx", 0.2f, 1f);
		Channels.FadeVolumeForChannel("music", 0.7f, 1f);
		Time.timeScale = 0.1f;
		
		Timer t = new Timer(2f, true);
		while(t)
		{
			yield return null;
		}
		
		GameInfo.playerLives--;
		
		// Example: with 5 lives the first death leaves 4 and respawns, while the fifth leaves 0
		// and ends the game.
		if(GameInfo.playerLives > 0)
		{
			Fader.color = Color.black;
			yield return Fader.FadeTo(1, 1f);
			Coroutines.Run(Respawn());
		}
		else
		{
			instance.StartCoroutine("GameOver");
		}
		
		instance.hud.UpdateLives(GameInfo.playerLives);

		Time.timeScale = 1f;
		character.animation.Stop("gethit2");
	}
		
	IEnumerator GameOver()
	{
		Fader.color = Color.black;
		Fader.FadeTo(0, 0.5f);
		yield return new WaitForSeconds(1f);
		state = State.GameOver;
		
		Scoring.instance.StopClock();
	}
	
	/// <summary>
	/// Sets Victory at once, whereas Victory itself sets it only after a one-second wait.
	/// </summary>
	public static void ForceVictory()
	{	
		state = State.Victory;
		instance.StartCoroutine("Victory");
	}
	
	public IEnumerator Victory()
	{
		Scoring.instance.StopClock();
		yield return new WaitForSeconds(1f);
		state = State.Victory;
	}
	
	/// <summary>
	/// Waits respawnDelay, undoes the death effects, returns to Playing and respawns the player
	/// before fading the black screen out.
	/// </summary>
	static IEnumerator Respawn()
	{
		yield return new WaitForSeconds(respawnDelay);

		instance.ResetScreenColor();
		Channels.FadeVolumeForChannel("sfx", 1f, 1f);
		Channels.FadeVolumeForChannel("music", 1f, 1f);
		Time.timeScale = 1f;
		
		state = State.Playing;
		character.player.Respawn();
		Fader.color = Color.black;
		Fader.FadeTo(0, 1f);
	}
    #endregion
    
    public enum State
    {
        Playing,
        Dead,
        GameOver,
        Victory
    }
}
