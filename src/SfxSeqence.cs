/*
 * Plays its clips one after another across calls: each Play starts the next clip after delay
 * seconds and wraps to the first clip after the last. A positive resetSeqenceAfter rewinds to the
 * first clip after that many seconds, unless another Play stops the pending coroutine first. Pitch
 * and volume are set at once, even before the delayed clip starts.
 */
using UnityEngine;
using System.Collections;

public class SfxSeqence : MonoBehaviour 
{
	public E_SFX_Seqence seqenceType = E_SFX_Seqence.none;
	public AudioSource audioSource;
	public AudioClip[] seqenceClips;
	public int currentClip = 0;
	public Coroutine currentCoroutine;
	public float minPith, maxPith;
	public float delay = 0f;
	public float volumeOveride = 1;

	public void Play (float resetSeqenceAfter)
    {
		audioSource.pitch = Random.Range (minPith, maxPith);
		audioSource.volume = volumeOveride;

		if(currentCoroutine != null)
        {
			StopCoroutine (currentCoroutine);
		}

		currentCoroutine = StartCoroutine (ResetDelayed (resetSeqenceAfter));
	}

	IEnumerator ResetDelayed(float resetSeqenceAfter)
    {
		yield return new WaitForSeconds (delay);

		if(currentClip == seqenceClips.Length)
        {
			currentClip = 0;
		}

			audioSource.clip = seqenceClips [currentClip];
			audioSource.Play ();
			currentClip++;

		if(resetSeqenceAfter > 0f)
        {
			yield return new WaitForSeconds (resetSeqenceAfter);
			currentClip = 0;
		}

		currentCoroutine = null;
	}
}
