/*
 * Plays looping music tracks and crossfades between them. Start loads one ManagedClip per name in
 * trackIDs. The public methods start coroutines that share the running flag, so each fade waits
 * for the previous one to finish. currentClip and currentSource change only once a crossfade
 * completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Music : MonoBehaviour {

	private Dictionary<string,ManagedClip> tracks = new Dictionary<string, ManagedClip>();
	public List<string> trackIDs;

	private ManagedClip currentClip;
	private AudioSource currentSource;

	private bool running;

	private void Start(){
		foreach(string t in trackIDs){
			tracks.Add(t, ManagedAudio.GetClip(t));
		}
	}

	public Coroutine CrossFadeMusic(string clipname, float volume, float crossfadeDuration){

		// Asking for the track already playing starts nothing and returns null; an unknown name
		// throws from the dictionary lookup.
		if(currentClip == tracks[clipname]){
			return null;
		}

		return StartCoroutine(CrossfadeImpl(tracks[clipname], volume, crossfadeDuration));
	}

	public Coroutine FadeOutAll(float crossfadeDuration){
		// A null clip fades the current track out and leaves nothing playing.
		return StartCoroutine(CrossfadeImpl(null, 0, crossfadeDuration));
	}

	public Coroutine Fade(float to, float duration){
		return StartCoroutine(FadeImpl(to, duration));
	}

	private IEnumerator FadeImpl(float to, float duration){

		while(running){
			yield return null;
		}

		running = true;

		if(currentClip != null && currentSource != null){
			currentClip.FadeVolumeFor(currentSource, to, duration);
		}

		yield return new WaitForSeconds(duration);

		running = false;
	}

	private IEnumerator CrossfadeImpl(ManagedClip newClip, float to, float duration){

		while(running){
			yield return null;
		}

		running = true;

		if(currentClip != null && currentSource != null){
			currentClip.FadeVolumeFor(currentSource, 0, duration);
		}

		AudioSource newSource = null;

		if(newClip != null){
			newSource = newClip.PlayLooping(gameObject);
			newSource.volume = Channels.VolumeForClip(newClip, 0);
			newClip.FadeVolumeFor(newSource, to, duration);
		}

		yield return new WaitForSeconds(duration);

		// The old source is cleaned up only after the wait, so both tracks overlap for the whole
		// fade.
		if(currentClip != null && currentSource != null){
			currentClip.CleanUp(currentSource);
		}

		currentClip  = newClip;
		currentSource = newSource;

		running = false;
	}
}
