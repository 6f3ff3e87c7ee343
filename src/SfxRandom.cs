/*
 * Plays a random clip from clips at a random pitch between minPith and maxPith, and ignores
 * requests while its AudioSource is still playing.
 */
using UnityEngine;

public class SfxRandom : MonoBehaviour 
{
	public E_SfxRandomType sfxRandomType = E_SfxRandomType.none;
	public AudioSource audioSource;
	public AudioClip[] clips;
	public float minPith, maxPith;
	public float volumeOveride = 1;

	public void Play()
    {
		if(audioSource.isPlaying)
        {
			return;
		}

		audioSource.pitch = Random.Range (minPith, maxPith);
		audioSource.volume = volumeOveride;
		audioSource.clip = clips [Random.Range (0, clips.Length)];
		audioSource.Play ();
	}
}
