/*
 * Plays music and sound effects through the two AudioSources on its GameObject, held in static
 * fields so the static mute methods can reach them. Music passes between the two sources through
 * coroutines that ramp one volume up while the other goes down, and shared flags let callers cut
 * running fades short on their next frame. Effects are one-shots on the second source. Awake must
 * run before any static mute call, and any channel number other than 1 means the second source.
 */
using UnityEngine;
using System.Collections;

public class AudioManager : MonoBehaviour
{
	private static bool muteMusic;
	private AudioClip[] soundTracks;
	private float fadeLength = 2f;
	private int currentSourceActive = 1;
	private bool soundRunning = true;
	private static AudioSource source1;
	private static AudioSource source2;
	private int currentTrack;
	/// <summary>
	/// True from Interrupt until EndInterrupt; it blocks a second interrupt, and when it changes it
	/// aborts fades begun before the change.
	/// </summary>
	private bool interrupted;
	private bool stopFadeUp;
	private bool stopFadeDown;
	
	public static AudioManager instance;
	
	private AudioClip oneShotCiclo;
	private bool oneShotCicloIniciado = false;
	private float espaciadoOneShotCiclo = 0.2f;
	private bool pararOneShotCiclo = false;


	void Awake ()
	{
		instance = this;
		
		// Needs at least two AudioSource components on this object; the first becomes channel 1.
		source1 = GetComponents<AudioSource> () [0];
		
		source2 = GetComponents<AudioSource> () [1];
		
		// A stored 1 means muted.
		if (PlayerPrefs.HasKey ("audio")) {
			SetMuteAudio (PlayerPrefs.GetInt ("audio") == 1);
		}
		
		if (PlayerPrefs.HasKey ("musica")) {
			SetMuteMusica (PlayerPrefs.GetInt ("musica") == 1);
		}
	}

	private static bool muteAudio = false;
	
	/// <summary>
	/// Cycles soundTracks on alternating sources, waiting track length minus fadeLength so the next
	/// crossfade overlaps the end: a 60 s track with fadeLength 2 hands over at 58 s.
	/// </summary>
	private IEnumerator Fadeover ()
	{
		while (soundRunning) {
			currentTrack++;
			if (currentTrack >= soundTracks.Length)
				currentTrack = 0;
			
			Debug.Log ("next track: " + currentTrack);
			
			if (currentSourceActive == 1) {
				Debug.Log ("switching to source 2");
				source2.PlayOneShot (soundTracks [currentTrack]);
				currentSourceActive = 2;
				StartCoroutine (FadeUpDown (source2, source1, fadeLength));
			} else {
				Debug.Log ("switching to source 1");
				source1.PlayOneShot (soundTracks [currentTrack]);
				currentSourceActive = 1;
				StartCoroutine (FadeUpDown (source1, source2, fadeLength));
			}
			
			Debug.Log ("waiting for end...");
			yield return new WaitForSeconds (soundTracks [currentTrack].length - fadeLength);
		}
	}

	/// <summary>
	/// Crossfades to the clip on the idle source over 1 s and pauses the music source without
	/// changing currentSourceActive. It then waits clip length minus 2 s before EndInterrupt, so a
	/// 5 s clip keeps the music away for 4 s.
	/// </summary>
	private IEnumerator Interrupt (AudioClip with)
	{
		Debug.Log ("interrupting");
		if (interrupted)
			yield break;
		
		interrupted = true;
		
		if (currentSourceActive == 1) {
			source2.PlayOneShot (with);
			StartCoroutine (FadeUpDown (source2, source1, 1f));
		} else {
			source1.PlayOneShot (with);
			StartCoroutine (FadeUpDown (source1, source2, 1f));
		}
		
		yield return new WaitForSeconds (1f);
		
		float waitfor = with.length - 2f;
		
		if (currentSourceActive == 1) {
			source1.Pause ();
			if (waitfor > 0)
				yield return new WaitForSeconds (waitfor);
			
			StartCoroutine (EndInterrupt ());
		} else {
			source2.Pause ();
			if (waitfor > 0)
				yield return new WaitForSeconds (waitfor);
			
			StartCoroutine (EndInterrupt ());
		}
	}

	private IEnumerator EndInterrupt ()
	{
		if (!interrupted)
			yield break;
		
		interrupted = false;
		
		if (currentSourceActive == 1) {
			source1.Play ();
			StartCoroutine (FadeUpDown (source1, source2, 1f));
			yield return new WaitForSeconds (1f);
			source2.Stop ();
		} else {
			source2.Play ();
			StartCoroutine (FadeUpDown (source2, source1, 1f));
			yield return new WaitForSeconds (1f);
			source1.Stop ();
		}
	}

	/// <summary>
	/// Linear ramp of deltaTime/duration per frame, so duration 2 at 50 fps takes 100 frames; the
	/// final assignments pin exact values after the last step overshoots.
	/// </summary>
	public IEnumerator FadeUpDown (AudioSource up, AudioSource down, float duration)
	{
		float myVolume = 0f;
		bool interruptedAtStart = interrupted;
		while (myVolume < 1f) {
			myVolume += Time.deltaTime / duration;
			up.volume = myVolume;
			down.volume = 1 - myVolume;
			yield return 0;
			
			if (interrupted != interruptedAtStart)
				yield break;
		}
		up.volume = 1;
		down.volume = 0;
	}

	/// <summary>
	/// Stops while interrupted is set, or on stopFadeUp, which it clears so only one fade is
	/// cancelled.
	/// </summary>
	private IEnumerator FadeUp (AudioSource up, float duration)
	{
		float myVolume = 0f;
		while (myVolume < 1f) {
			myVolume += Time.deltaTime / duration;
			up.volume = myVolume;
			yield return 0;
			
			if (interrupted)
				yield break;
			
			if (stopFadeUp) {
				stopFadeUp = false;
				yield break;
			}
		}
		up.volume = 1;
	}

	/// <summary>
	/// Always starts from full volume whatever the current level, and stops the source once it is
	/// silent.
	/// </summary>
	private IEnumerator FadeDown (AudioSource down, float duration)
	{
		float myVolume = 0f;
		while (myVolume < 1f) {
			myVolume += Time.deltaTime / duration;
			down.volume = 1 - myVolume;
			yield return 0;
			if (interrupted)
				yield break;
			
			if (stopFadeDown) {
				stopFadeDown = false;
				yield break;
			}
		}
		down.volume = 0;
		down.Stop ();
	}

	/// <summary>
	/// The clip is assigned even while muted, so unmuting in SetMuteMusica plays it.
	/// </summary>
	public void PlayUp (int channel, AudioClip clip, float durationIn)
	{
		if (channel == 1) {
			source1.clip = clip;
			if(muteMusic) { return;}
			source1.Play ();
		} else {
			source2.clip = clip;
			if(muteMusic) { return;}
			source2.Play ();
		}
		StartCoroutine (FadeUp (channel == 1 ? source1 : source2, durationIn));
	}

	public void PlayDown (int channel, float durationIn, bool stopFadeUp)
	{
		this.stopFadeUp = stopFadeUp;
		StartCoroutine (FadeDown (channel == 1 ? source1 : source2, durationIn));
	}

	public void PlayUpDown (int channelUp, int channelDown, AudioClip clip, float durationIn)
	{
		// Both flags are cleared first and PlayDown gets false, so the fade-in started here
		// survives.
		this.stopFadeUp = false;
		this.stopFadeDown = false;
		PlayUp (channelUp, clip, durationIn);
		PlayDown (channelDown, durationIn, false);
	}

	public void PlayUpDown (AudioClip clip, float durationIn)
	{
		this.stopFadeUp = false;
		this.stopFadeDown = false;
		// The new clip goes onto source 1 when source 1 is already playing, otherwise onto source
		// 2.
		if (source1.isPlaying) {
			PlayUp (1, clip, durationIn);
			PlayDown (2, durationIn, false);
		} else {
			PlayUp (2, clip, durationIn);
			PlayDown (1, durationIn, false);
		}
	}

	public void SetLoop (int channel, bool loop)
	{
		if (channel == 1) {
			source1.loop = loop;
		} else {
			source2.loop = loop;
		}
	}

	/// <summary>
	/// If the same clip is already assigned, even to a stopped source, nothing restarts.
	/// </summary>
	public void PlayUpComparerLoop (int channel, bool loop, AudioClip clip, float durationIn)
	{
		if (channel == 1) {
			if (source1.clip == clip) {
				return;
			}
			source1.loop = loop;
			PlayUp (channel, clip, durationIn);
		} else {
			if (source2.clip == clip) {
				return;
			}
			source2.loop = loop;
			PlayUp (channel, clip, durationIn);
		}
	}

	public void StopAudio (int channel)
	{
		if (channel == 1) {
			source1.Stop ();
		} else {
			source2.Stop ();
		}
	}

	private IEnumerator DelayStop (AudioSource source)
	{
		yield return new WaitForSeconds (0.2f);
		source.Stop ();
	}

	public void PlayDown (float durationIn, bool stopFadeUp)
	{
		if (source1.isPlaying && source2.isPlaying) {
			StartCoroutine (FadeDown (source1, durationIn));
			StartCoroutine (FadeDown (source2, durationIn));
			this.stopFadeUp = stopFadeUp;
		} else {
			PlayDown (source1.isPlaying ? 1 : 2, durationIn, stopFadeUp);
		}
	}
	
	
	
	/// <summary>
	/// PlayOneShot scales by source 2's volume, so music fades on that source change effect
	/// loudness too.
	/// </summary>
	public void PlayOneShot (AudioClip clip)
	{
		if (muteAudio) {
			return;
		}
		
		source2.PlayOneShot(clip, 1f);
	}
	
	
	
	public void PlayOneShotVol (AudioClip clip, float volume)
	{
		if (muteAudio) {
			return;
		}
		
		source2.PlayOneShot(clip, volume);
	}
	
	
	
	/// <summary>
	/// Mute is checked at call time only.
	/// </summary>
	public void PlayOneShot (AudioClip clip, float delay)
	{
		if (muteAudio) {
			return;
		}
		
		StartCoroutine (SonidoConDelay (clip, delay));
	}



	private IEnumerator SonidoConDelay (AudioClip clip, float delay)
	{
		yield return new WaitForSeconds (delay);
		source2.PlayOneShot(clip, 1f);
	}
	
	
	
	/// <summary>
	/// Updates the clip and spacing even while the loop runs, but starts it only once; a new
	/// spacing applies from the next gap. The loop is started by name so StopCoroutine with the
	/// same string can end it.
	/// </summary>
	public void PlayOneShotCiclo (AudioClip c, float espaciado)
	{
		if (muteAudio) {
			return;
		}
		
		oneShotCiclo = c;
		espaciadoOneShotCiclo = espaciado;
		pararOneShotCiclo = false;
		
		if (oneShotCicloIniciado) {
			return;
		}
		
		oneShotCicloIniciado = true;
		
		StartCoroutine ("CicloOneShot");
	}
	
	
	
	public void StopOneShotCiclo ()
	{
		pararOneShotCiclo = true;
		oneShotCicloIniciado = false;
		StopCoroutine ("CicloOneShot");
	}
	
	
	
	private IEnumerator CicloOneShot ()
	{
		while (!pararOneShotCiclo) {
			source2.PlayOneShot(oneShotCiclo, 1f);
			Debug.Log("WOLA");
			yield return new WaitForSeconds (espaciadoOneShotCiclo);
		}
	}

	public bool IsPlaying (int channel)
	{
		if (channel == 1) {
			return source1.isPlaying;
		} else {
			return source2.isPlaying;
		}
	}

	public void FadeDown (int channel, float durationOut)
	{
		StartCoroutine (FadeDown (channel == 1 ? source1 : source2, durationOut));
	}

	public void SetVolume (int channel, float val)
	{
		if (channel == 1) {
			source1.volume = val;
		} else {
			source2.volume = val;
		}
	}
	
	
	
	/// <summary>
	/// Also drives NGUITools.soundVolume so UI sounds follow the same switch.
	/// </summary>
	public static void SetMuteAudio (bool st)
	{
		if(st) { NGUITools.soundVolume = 0;}
		else { NGUITools.soundVolume = 1; }
		
		muteAudio = st;
	}
	
	
	
	public static void SetMuteMusica (bool st)
	{
		
		// Muting pauses only looping sources; unmuting calls Play on both sources whatever their
		// state.
		if(st) { if(source1.loop) source1.Pause();}
		else {source1.Play();}
		
		if(st) { if(source2.loop) source2.Pause();}
		else {source2.Play();}
		
		muteMusic = st;
	}
	
	
	
	public static bool GetMuteMusica() {
		return muteMusic;
	}



	public static bool GetMuteAudio() {
		return muteAudio;
	}
}
