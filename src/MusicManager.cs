/*
 * Plays looping music clips chosen by name from the clips list, crossfading between two
 * AudioSources that are added on first enable. Each play swaps the sources, so source1 holds the
 * incoming track and source2 the outgoing one. A coroutine then raises source1 from 0 to the
 * target volume while source2 fades from its current level, and source2 is stopped at the end.
 * StopMusic fades both sources out together and then stops them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Managed audio streaming to play music or crossfade between music.
/// </summary>
public class MusicManager : TelletiaManagerTemplate<MusicManager> {
	
	public float defaultFadeTime = 3.0f;
	public float defaultVolume = 1.0f;

	public List<AudioClip> clips = new List<AudioClip>();

	private AudioSource source1;
	private AudioSource source2;
	/// <summary>
	/// Guards Init so that enabling the object again does not add another pair of AudioSources.
	/// </summary>
	private bool isInit = false;

	#region MonoBehaviour function

	private void OnEnable()
	{
		Init ();
	}

	private void Update()
	{
	}

	#endregion

	private void Init()
	{
		if (isInit) {
			return;
				}

		source1 = this.gameObject.AddComponent<AudioSource>();
		source2 = this.gameObject.AddComponent<AudioSource>();
		source1.loop = true;
		source2.loop = true;
		isInit = true;
	}

	private void SwapAudio()
	{
		AudioSource temp = source1;
		source1 = source2;
		source2 = temp;
	}

	/// <summary>
	/// Plays an audio by name with default values.
	/// </summary>
	/// <param name="clipName">Clip name.</param>
	public void PlayAudio(string clipName)
	{
		// Matches the exact clip name, and the first match wins. An unknown name logs an error and
		// leaves the current music playing.
		AudioClip clip = clips.Find ((obj) => obj.name == clipName);
		if (clip == null) {
			Debug.LogError("Cannot find clip by name " + clipName);
			return;
				}
		PlayAudio(clip, defaultFadeTime, defaultVolume);
	}

	private void PlayAudio(AudioClip clip, float fadeTime, float volume)
	{
		// A fade still running would keep driving the swapped sources.
		StopAllCoroutines();
		StartCoroutine(PlayAudioCoroutine(clip, fadeTime, volume));
	}

	private IEnumerator PlayAudioCoroutine(AudioClip clip, float fadeTime, float volume)
	{
		SwapAudio();
		// Captured before the loop so the outgoing track fades from whatever level it had,
		// including a partial level left by an interrupted fade.
		float source2Volume = source2.volume;

		source1.volume = 0;
		source1.clip = clip;
		source1.Play ();

		float startTime = Time.time;
		float t = 0;
		do 
		{
			// The fraction of fadeTime that has passed, clamped to 0..1. With fadeTime 3 and 1.5 s
			// elapsed, t is 0.5, so source1 plays at half the target volume and source2 at half
			// its starting volume.
			t = Mathf.Clamp01((Time.time - startTime)/fadeTime);
			source1.volume = t * volume;
			source2.volume = (1-t) * source2Volume;

			yield return new WaitForEndOfFrame();
		} while (t < 1);

		source2.Stop ();
	}

	/// <summary>
	/// Stops the music by fade time.
	/// </summary>
	/// <param name="fadeTime">Fade time.</param>
	public void StopMusic(float fadeTime = 3.0f)
	{
		StartCoroutine(StopMusicCoroutine(fadeTime));
	}

	public IEnumerator StopMusicCoroutine(float fadeTime)
	{
		// Each starting volume is captured so both sources reach zero together after fadeTime.
		float source1Volume = source1.volume;
		float source2Volume = source2.volume;

		float startTime = Time.time;
		float t = 0;
		do 
		{
			t = Mathf.Clamp01((Time.time - startTime)/fadeTime);
			source1.volume = (1-t) * source1Volume;
			source2.volume = (1-t) * source2Volume;

			yield return new WaitForEndOfFrame();
		} while (t < 1);

		source1.Stop();
		source2.Stop();
	}
}
