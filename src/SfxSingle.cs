/*
 * Plays one AudioSource at a random pitch between minPith and maxPith, either at once or after
 * delay seconds of real time, so the wait still passes when the time scale is zero.
 */
using UnityEngine;
using System.Collections;

public class SfxSingle : MonoBehaviour 
{
	public E_SFX_Single sfxType = E_SFX_Single.None;
	public AudioSource audioSource;
	public float minPith, maxPith;
	public float delay = 0f;

	public void Play()
    {
		audioSource.pitch = Random.Range (minPith, maxPith);

		if(delay > 0f)
        {
			StartCoroutine ("PlayDelayed");
		} else
        {
			audioSource.Play ();
		}
	}

	public void Pause()
    {
		audioSource.Pause ();
	}

	IEnumerator PlayDelayed()
    {
		yield return new WaitForSecondsRealtime (delay);
		audioSource.Play ();
	}
}
