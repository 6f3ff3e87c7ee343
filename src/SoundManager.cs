/*
 * A persistent sound hub that finds sound components by enum type in its three lists and plays
 * them, and keeps a global mute flag in PlayerPrefs. Instance creates the object from the
 * Prefabs/SoundManager resource on first use. Awake keeps the first instance across scene loads
 * and destroys later copies. Muting goes through AudioListener.pause, and volume changes fade over
 * 0.7 seconds of real time.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour 
{
  private static SoundManager instance;

	public List<SfxSeqence> sfxSeqences = new List<SfxSeqence>();
	public List<SfxSingle> sfxSinleSounds = new List<SfxSingle>();
	public List<SfxRandom> sfxRandomSounds = new List<SfxRandom>();

    public static SoundManager Instance 
    {
        get 
        {
            if (instance != null) 
            {
                return instance;
            }

            // Instantiating runs the new object's Awake immediately, which sets instance before it
            // is returned, provided the prefab carries this component.
            Instantiate(Resources.Load("Prefabs/SoundManager"), Vector3.zero, Quaternion.identity);

            return instance;
        }
    }
	
	void Awake()
    {
        if (instance == null) 
        {
            instance = this;
            InitSoundManager();
            DontDestroyOnLoad(gameObject);
        } 
        else 
        {
            Destroy(gameObject);
		}
	}

    public static bool OnOffSounds() 
    {
        // Toggles the mute and returns the new paused state, so a result of true means sound is
        // now off.
        AudioListener.pause = !AudioListener.pause;
        PlayerPrefs.SetInt("soundPause", AudioListener.pause ? 1 : 0);

        return AudioListener.pause;
    }

    public static bool IsSoundOn() 
    {
        return !AudioListener.pause;
    }

    void InitSoundManager() 
    {
        AudioListener.pause = PlayerPrefs.GetInt("soundPause", 0) == 1;
        PlayerPrefs.SetInt("soundPause", AudioListener.pause ? 1 : 0);

        if (!AudioListener.pause) 
        {
            // Starting from zero and fading to 1 makes sound fade in at startup when it is not
            // muted.
            AudioListener.volume = 0f;
            SetMasterVolume(1f);
        }
    }

    public void PlaySfxSeqence(E_SFX_Seqence seqenceType, float resetSeqenceAfter = 0)
    {
			 // SingleOrDefault throws if two entries share a type, so each type may appear at most
			 // once per list.
			 SfxSeqence foundClip = sfxSeqences.SingleOrDefault(o=>o.seqenceType == seqenceType);

			if(foundClip != null)
            {
				foundClip.Play (resetSeqenceAfter);
			}
		}

    public void PlaySingleSfx(E_SFX_Single type) 
    {
                SfxSingle foundClip = sfxSinleSounds.SingleOrDefault (o => o.sfxType == type);

        if(foundClip != null)
        {
            foundClip.Play ();
        } else
        {
            Debug.LogError("Cant find the single sount : " + type);
        }
	}

    public void PlaySingleSfx(E_SFX_Single type, float delay)
    {
        SfxSingle foundClip = sfxSinleSounds.SingleOrDefault(o => o.sfxType == type);

        if (foundClip != null)
        {
            // The delay stays stored on that component and also applies to later calls made
            // without a delay.
            foundClip.delay = delay;
            foundClip.Play();
        }
        else
        {
            Debug.LogError("Cant find the single sount : " + type);
        }
    }

    public void PauseSingleFx(E_SFX_Single type)
    {
        SfxSingle foundClip = sfxSinleSounds.SingleOrDefault(o => o.sfxType == type);

        if (foundClip != null)
        {
            foundClip.Pause();
        }
        else
        {
            Debug.LogError("Cant find the single sount : " + type);
        }
    }

    public void PlayRandomSfx(E_SfxRandomType type)
    {
				SfxRandom foundClip = sfxRandomSounds.SingleOrDefault(o=>o.sfxRandomType == type);

		if(foundClip != null)
        {
			foundClip.Play ();
		}
	}

	public void SetMasterVolume(float target) 
    {
		// Stopping the coroutine by name cancels any fade in progress, so the newest target wins.
		StopCoroutine("SetMasterVolumeCorutine");
		StartCoroutine("SetMasterVolumeCorutine", target);
	}

	private IEnumerator SetMasterVolumeCorutine(float target) 
    {
		float seconds = 0.7f;
		float startTime = Time.realtimeSinceStartup;
		float startValue = AudioListener.volume;
		while (Time.realtimeSinceStartup < startTime + seconds) 
        {
			// For example, fading from 0 to 1, at 0.35 seconds in the volume is 0.5.
			AudioListener.volume = Mathf.Lerp(startValue, target, (Time.realtimeSinceStartup - startTime) / seconds);
			yield return null;
		}
		AudioListener.volume = target;
	}
}
