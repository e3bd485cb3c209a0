using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
* Associates a Weapon with an icon for the HUD.
*/
[System.Serializable]
public class WeaponIconData
{
	public Weapons weapon;
	public Texture2D texture;
}

/**
 * The game HUD.
 * Controls all of the HUD icons as well as fading.
 */
public class HUD : MonoBehaviour
{
	// Static.
	public static HUD instance { get; private set; }

	// Constants.
	private const int fontSize = 50;
	/// <summary>
	/// Eight outline offsets of 4 pixels, one per compass direction. Each access builds a new
	/// array.
	/// </summary>
	private Vector2[] outLineOffsets { get { return new Vector2[] {new Vector2(4,-4), new Vector2(-4,-4), new Vector2(-4,4), new Vector2(4,4), new Vector2(4,0), new Vector2(-4,0), new Vector2(0,4), new Vector2(0,-4)}; } }
	private const int minHealthForFlash = 25;
	private const float maxFlashTime = 1.0f;
	private const float minFlashTime = 0.1f;

	/// Style.
	private Color textColor = new Color(1.0f, 0.9f, 0.05f);

	// HUDIcons for the static elements.
	/// The health bar HUDIcon.
	public HUDIcon healthBar;

	/// The "Score" HUDIcon.
	public HUDIcon scoreTitel;
	/// The "Ammo" HUDIcon.
	public HUDIcon ammoTitel;
	/// The "Weapon" HUDIcon.
	public HUDIcon weaponTitel;

	/// The HUDIcon to display the currently equipped weapon.
	public HUDIcon weaponIcon;

	/// The HUDIcon to display a portrait of the player.
	public HUDIcon portrait;

	/// The HUDIcon to display the name of the player.
	public HUDIcon charName;

	/// The score digit HUDIcons.
	public HUDIcon[] scoreDigits;

	/// The ammo digit HUDIcons.
	public HUDIcon[] ammoDigits;

	/// The icons for lives.
	public HUDIcon[] lifeIcons;

	/// The icons that should fade when hidden/shown.
	private Dictionary<HUDIcon, float> icons = new Dictionary<HUDIcon, float>();
	/// <summary>
	/// These weapon icons are also added to icons. RenderHUD multiplies their alpha by
	/// weaponDisplayAlpha as well.
	/// </summary>
	private Dictionary<HUDIcon, float> weaponDisplayIcons = new Dictionary<HUDIcon, float>();

	/// The current alpha for all of the icons, the individual alphas are relative to this.
	private float hudAlpha = 0;
	/// <summary>
	/// An extra alpha multiplier for the weapon icons. DoFlashWeapon resets it to 1 when a flash
	/// ends.
	/// </summary>
	private float weaponDisplayAlpha = 1;

	// Weapon displaying.
	/// Associaes weapon icons with weapons.
	public WeaponIconData[] weaponIcons;
	/// <summary>
	/// Built in Awake from weaponIcons. A weapon listed twice makes Add throw.
	/// </summary>
	private Dictionary<Weapons, Texture2D> _weaponIcons;

	/// The font to the texts.
	public Font font;
	private TextGenerator tg;

	private bool ammoHudActive = false;
	private bool displayWeapons = true;
	private bool scoreFlickering = false;

	private Translator translator;

	private Color scoreColor;

	/// The warning sound for low health.
	private ManagedClip beep;
	/// Runs from the last health change, the beep fades out over it.
	private Timer playBeep;

	private void Awake()
	{
		// Always points at the HUD that awoke last.
		instance = this;

		// Since this is a very static location, we can get the components at this point.
		tg = GameObject.FindGameObjectWithTag("TextGenerator").GetComponent<TextGenerator>();
		_weaponIcons = new Dictionary<Weapons, Texture2D>();
		foreach (WeaponIconData wid in weaponIcons)
		{
			_weaponIcons.Add(wid.weapon, wid.texture);
		}
	}

	/// <summary>
	/// Each icon may be registered once per dictionary, since a repeated Add throws. The weapon
	/// icons are copied into icons afterwards.
	/// </summary>
	private IEnumerator Start()
	{
		weaponDisplayIcons.Add(ammoTitel, ammoTitel.alpha);
		weaponDisplayIcons.Add(weaponTitel, weaponTitel.alpha);
		weaponDisplayIcons.Add(weaponIcon, weaponIcon.alpha);
		foreach (HUDIcon hic in ammoDigits)
		{
			weaponDisplayIcons.Add(hic, hic.alpha);
		}

		icons.Add(healthBar, healthBar.alpha);
		icons.Add(scoreTitel, scoreTitel.alpha);
		foreach (HUDIcon hic in scoreDigits)
		{
			icons.Add(hic, hic.alpha);
		}
		foreach (HUDIcon hic in lifeIcons)
		{
			icons.Add(hic, hic.alpha);
		}

		icons.Add(portrait, portrait.alpha);
		icons.Add(charName, charName.alpha);
		foreach (KeyValuePair<HUDIcon, float> wdi in weaponDisplayIcons)
		{
			icons.Add(wdi.Key, wdi.Value);
		}

		// Text textures are built only after level initialization and the translator are ready.
		yield return LevelInitialization.WaitUntilReady();

		// Set the text of the static icons.
		translator = Localization.GetTranslator("localization");
		yield return Localization.WaitForTranslator();
		scoreTitel.texture = tg.GetText(translator.Translate("score"), font, fontSize, textColor, Color.black, outLineOffsets);
		weaponTitel.texture = tg.GetText(translator.Translate("weapon"), font, fontSize, textColor, Color.black, outLineOffsets);
		charName.texture = tg.GetText(translator.Translate(CharacterSelection.selectedCharacter != null ? CharacterSelection.selectedCharacter.name : "Mike"), font, fontSize, textColor, Color.black, outLineOffsets);
		ammoTitel.texture = tg.GetText("X", font, fontSize, Color.white, Color.black, outLineOffsets);
		// Ammo parts stay hidden until a weapon that uses ammo is shown.
		DisableAmmo();

		// Init static icons.
		if (CharacterSelection.selectedCharacter == null)
			portrait.texture = null;
		else
			portrait.texture = CharacterSelection.selectedCharacter.gamePortrait;
		UpdateHealth(GameInfo.playerHealth);
		UpdateLives(GameInfo.playerLives);

		StartCoroutine("RenderHUD");
		StartCoroutine(FlashHealthControl());
		// hudAlpha starts at 0, so the HUD fades in over half a second.
		Fade(1, 0.5f);
		beep = ManagedAudio.GetClip("beep");
	}

	private IEnumerator FlashHealthControl()
	{
		while (true)
		{
			// Flashes only while health is above 0 and below minHealthForFlash. Each flash
			// completes before health is checked again.
			if (GameInfo.playerHealth < minHealthForFlash && GameInfo.playerHealth > 0)
			{
				// The flash period runs from minFlashTime toward maxFlashTime as the ratio of
				// health to minHealthForFlash grows.
				yield return StartCoroutine(FlashHealth(Mathf.Lerp(minFlashTime, maxFlashTime, GameInfo.playerHealth / minHealthForFlash)));
			}
			yield return null;
		}
	}

	private IEnumerator FlashHealth(float time)
	{
		// Flashes through the alpha of the material's _AddColor, using half the time to fade in
		// and half to fade out.
		Color col = healthBar.renderer.material.GetColor("_AddColor");
		Timer t;

		// Fade in.
		t = new Timer(time / 2, true);
		while (t)
		{
			col.a = t.progress;
			healthBar.renderer.material.SetColor("_AddColor", col);
			yield return null;
		}

		// Beep, getting quieter the longer ago the health changed.
		if (playBeep)
		{
			// Volume is 1 for the first half of playBeep's window, which UpdateHealth sets to 5 s.
			// It then falls linearly: progress 0.75 gives 0.5.
			beep.PlayOnce(playBeep.progress < 0.5f ? 1 : 1 - Mathf.Abs((0.5f - playBeep.progress) * 2));
		}

		// Fade out.
		t = new Timer(time / 2, true);
		while (t)
		{
			col.a = 1 - t.progress;
			healthBar.renderer.material.SetColor("_AddColor", col);
			yield return null;
		}
		col.a = 0;
		healthBar.renderer.material.SetColor("_AddColor", col);
	}

	private struct FadeData
	{
		public float alpha, duration;
		public FadeData(float alpha, float duration) { this.alpha = alpha; this.duration = duration; }
	}

	/**
	* Fades the HUD.
	* A fade that is already running is stopped and replaced by the new one.
	* @param alpha The alpha value to fade to.
	* @param duration How long the fade should take in seconds.
	*/
	public void Fade(float alpha, float duration)
	{
		// Stopping by name works only because FadeImpl is started by name.
		if (fading)
		{
			StopCoroutine("FadeImpl");
		}

		StartCoroutine("FadeImpl", new FadeData(alpha, duration));
	}

	bool fading = false;
	private IEnumerator FadeImpl(FadeData fd)
	{
		fading = true;
		Timer timer = new Timer(fd.duration, true);
		// Starts from the current alpha, so a replacing fade continues without a jump.
		float start = hudAlpha;
		while (timer)
		{
			hudAlpha = Mathf.Lerp(start, fd.alpha, timer.progress);
			yield return null;
		}
		hudAlpha = fd.alpha;
		fading = false;
	}

	/**
	* Renders all text so they have the correct alpha.
	*/
	private IEnumerator RenderHUD()
	{
		while (true)
		{
			foreach (KeyValuePair<HUDIcon, float> kvp in icons)
			{
				HUDIcon hic = kvp.Key;
				// The final alpha is startAlpha times hudAlpha, times weaponDisplayAlpha for
				// weapon icons: 0.8 × 0.5 × 1 = 0.4. This is written every frame, so change
				// startAlpha rather than alpha.
				if (weaponDisplayIcons.ContainsKey(hic))
				{
					hic.alpha = hic.startAlpha * weaponDisplayAlpha * hudAlpha;
				}
				else
				{
					hic.alpha = hic.startAlpha * hudAlpha;
				}
			}

			yield return null;
		}
	}

	/**
	* Updates the HUD to fit the specified weapon.
	* @param weapon The weapon that should be displayed.
	*/
	public void UpdateWeapon(Weapon weapon)
	{
		// weapon.name is used directly as the Weapons key.
		if (_weaponIcons.ContainsKey(weapon.name))
		{
			weaponIcon.texture = _weaponIcons[weapon.name];
		}
		else
		{
			Debug.LogError(string.Format("Missing weapon icon for {0} in HUD", weapon.ToString()));
		}

		// The ammo parts are toggled only when useAmmo differs from the current state.
		if (!ammoHudActive && weapon.useAmmo)
		{
			EnableAmmo();
		}
		else if (ammoHudActive && !weapon.useAmmo)
		{
			DisableAmmo();
		}

		if (weapon.useAmmo)
		{
			// A weapon with useAmmo must be a WeaponWithAmmo, otherwise the cast throws.
			UpdateAmmo(((WeaponWithAmmo)weapon).ammo);
		}

		FlashWeapon();
	}

	/**
	* Updates the HUD to display the correct health.
	* Changes the shader value of the health bar.
	* @param health The new value of the health/
	*/
	public void UpdateHealth(float health)
	{
		// Every health change restarts the 5 s window in which the low-health beep plays.
		playBeep = new Timer(5);
		// The bar is cut at the health fraction: 50 of a 100 maximum gives 0.5.
		healthBar.renderer.material.SetFloat("_AlphaCut", health / GameInfo.playerMaxHealth);
	}

	/**
	* Updates the HUD to display the correct amount of lives.
	*/
	public void UpdateLives(int lives)
	{
		// The "lifeIcons" array is sorted first to last to be visible.
		for (int i = 0; i < lifeIcons.Length; i++)
		{
			HUDIcon hic = lifeIcons[i];
			// Icon i is visible when i < lives. Zero or negative lives hide them all, and lives
			// beyond the array length add nothing.
			hic.startAlpha = i < lives ? 1 : 0;
		}
	}

	/**
	* Updates the HUD to display the correct score.
	* Makes the digits flicker, since that looks ultra cool.
	*/
	public void UpdateScore(uint score)
	{
		// A score change during a flicker updates the digits but does not restart the flicker.
		if (!scoreFlickering)
		{
			StartCoroutine(FlickerScore(minFlashTime, 0.05f, Color.yellow));
		}
		HUDIcon.WriteDigits(scoreDigits, (int)score, true, HUDIcon.Align.right);
	}

	/**
	* Flickers the score a bit, only visible when getting a match bonus.
	* @param time How long the flicker should be.
	* @param fadeTime How quickly to fade between the colors at the beginning and end of the flicker.
	* @param color The "end" color.
	*/
	private IEnumerator FlickerScore(float time, float fadeTime, Color color)
	{
		scoreFlickering = true;

		// The first digit's color is the one restored afterwards. SetScoreColor keeps all digits
		// the same.
		Color startColor = scoreDigits[0].mainColor;

		yield return StartCoroutine(FadeScoreColor(startColor, color, fadeTime));

		Timer t = new Timer(time, true);
		while (t)
		{
			SetScoreColor(color);
			yield return null;
		}

		yield return StartCoroutine(FadeScoreColor(color, startColor, fadeTime));

		scoreFlickering = false;
	}

	private IEnumerator FadeScoreColor(Color startColor, Color toColor, float time)
	{
		Timer t = new Timer(time, true);
		while (t)
		{
			SetScoreColor(Color.Lerp(startColor, toColor, t.progress));
			yield return null;
		}
		SetScoreColor(toColor);
	}

	/**
	* Sets the score color.
	* @param color The color to set the score to.
	*/
	private void SetScoreColor(Color color)
	{
		foreach (HUDIcon hi in scoreDigits)
		{
			hi.mainColor = color;
		}
	}

	/**
	* Updates the HUD to display the correct ammo.
	*/
	public void UpdateAmmo(int amount)
	{
		HUDIcon.WriteDigits(ammoDigits, amount, false, HUDIcon.Align.left);
	}

	/**
	* Enables and display the HUD parts relevant for ammo.
	*/
	private void EnableAmmo()
	{
		// While the weapon display is hidden, only the flag is recorded. EnableWeaponDisplay shows
		// the ammo parts later.
		if (displayWeapons)
		{
			foreach (HUDIcon hic in ammoDigits)
			{
				hic.gameObject.active = true;
			}
			ammoTitel.gameObject.active = true;
		}

		ammoHudActive = true;
	}

	/**
	* Disables and hides the HUD parts relevant for ammo.
	*/
	private void DisableAmmo()
	{
		foreach (HUDIcon hic in ammoDigits)
		{
			hic.gameObject.active = false;
		}
		ammoTitel.gameObject.active = false;

		ammoHudActive = false;
	}

	/**
	* Hides the HUD parts relevant for weapons.
	*/
	public void DisableWeaponDisplay()
	{
		displayWeapons = false;

		ammoTitel.gameObject.active = false;
		weaponTitel.gameObject.active = false;
		weaponIcon.gameObject.active = false;
		foreach (HUDIcon hic in ammoDigits)
		{
			hic.gameObject.active = false;
		}
	}

	/**
	* Displays the HUD parts relevant for weapons.
	*/
	public void EnableWeaponDisplay()
	{
		displayWeapons = true;

		weaponTitel.gameObject.active = true;
		weaponIcon.gameObject.active = true;
		if (ammoHudActive) // Let the 'ammo' stuff be handled seperately.
		{
			ammoTitel.gameObject.active = true;
			foreach (HUDIcon hic in ammoDigits)
			{
				hic.gameObject.active = true;
			}
		}
	}

	/**
	* Show the weapon HUD icons and fades them out.
	* It flicker, when they just appear again!
	*/
	private void FlashWeapon()
	{
		// Flashes only while the weapon display is hidden and the multiplier is at 1.
		if (!displayWeapons && weaponDisplayAlpha == 1)
		{
			StartCoroutine(DoFlashWeapon());
		}
	}

	/**
	* Show the weapon HUD icons and fades them out.
	* It flicker, when they just appear again!
	*/
	private IEnumerator DoFlashWeapon()
	{
		// Turns the objects on but keeps displayWeapons false, so the display counts as hidden
		// throughout. The sequence is a 0.2 s fade in, a 0.5 s hold and a 0.2 s fade out.
		EnableWeaponDisplay();
		displayWeapons = false;
		yield return StartCoroutine(LerpWeaponDisplayAlpha(0, 1, 0.2f));
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(LerpWeaponDisplayAlpha(1, 0, 0.2f));
		DisableWeaponDisplay();
		// Resets to 1 so the icons are at full alpha when the display is next enabled.
		weaponDisplayAlpha = 1;
	}

	/**
	* Lerps the weaponDisplayAlpha over time.
	* @param a start value.
	* @param b end value.
	* @param time how long the lerp should take.
	*/
	private IEnumerator LerpWeaponDisplayAlpha(float a, float b, float time)
	{
		weaponDisplayAlpha = a;
		Timer t = new Timer(time);
		while (t)
		{
			weaponDisplayAlpha = Mathf.Lerp(a, b, t.progress);
			yield return null;
		}
		weaponDisplayAlpha = b;
	}
}
