/*
 * A pickup that, when its Action runs for a player, deals damage of the configured type with a
 * push of force along x, names itself as the sender, and plays a named hit sound. A looping clip
 * fetched in Init plays while the object is visible and is stopped when it is not.
 */
using UnityEngine;

public class HurtItem : Pickup
{
	public float damage = 10;
	public Damage.Type damageType;
	public float force = 20;

	public string soundEffectLoop;
	private ManagedClip soundLoop;
	private AudioSource source;
	public string hitSoundName;
	protected ManagedClip hitSound;

	protected override void Init()
	{
		base.Init();
		soundLoop = ManagedAudio.GetClip(soundEffectLoop);
	}

	protected override void Action(Player player)
	{
		Damage d = new Damage(damage, new Vector3(force, 0,0),true,false, damageType);
		d.sender = gameObject;
		player.DoDamage(d);

		if (hitSoundName != string.Empty)
			PlayHitSound();
	}
	
	/**
	* Plays using the hitSound install attribute.
	*/
	private void PlayHitSound()
	{
		// The clip is looked up again on every hit, and a null result skips playback.
		hitSound = ManagedAudio.GetClip(hitSoundName);
		if (hitSound != null)
			hitSound.PlayOnce(transform.position);
	}

	void OnBecameVisible()
	{
		if (enabled && gameObject.active && soundLoop != null)
			source = soundLoop.PlayLooping(transform.position);
	}

	void OnBecameInvisible()
	{
		if (enabled && gameObject.active && soundLoop != null)
		{
			foreach (AudioSource src in soundLoop.sources)
				src.Stop();
			soundLoop.CleanUp(source);
		}
	}
}
