/*
 * Jitters this object's local position and rotation around a saved rest pose while the intensity
 * decays, then restores that pose. Shake picks a preset from settings by ShakeType index and saves
 * the rest pose, and Update then shakes the object each frame. The static action field holds the
 * most recently awakened instance.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {
  public ShakeSetings [] settings; 

	public static CameraShake action;
	Vector3 originPosition;
	Quaternion originRotation;
	float shake_decay = 0.002f;
	float shake_intensity = 0.1f;

	bool shaking;

	Transform _transform;

	void Awake()
	{
		action = this;
		_transform = transform;
	}

    public void Shake(ShakeType type)
    {
        // A shake that is already running is not restarted, so its saved rest pose is not
        // overwritten by a pose taken mid-shake.
        if (shaking)
        {
            return;
        }

        ShakeSetings settings = this.settings[(int)type];
 
        shake_decay = settings.shake_decay;
        shake_intensity = settings.baseShake_intensity;

        originPosition = _transform.localPosition;
        originRotation = _transform.localRotation;
        shaking = true;
    }

	void Update()
	{
		if (!shaking)
		{
			return;	
		}

		if (shake_intensity > 0)
		{
			_transform.localPosition = originPosition + Random.insideUnitSphere * shake_intensity;
			_transform.localRotation = new Quaternion(
				originRotation.x + Random.Range(-shake_intensity,shake_intensity) * .2f,
				originRotation.y + Random.Range(-shake_intensity,shake_intensity) * .2f,
				originRotation.z + Random.Range(-shake_intensity,shake_intensity) * .2f,
				originRotation.w + Random.Range(-shake_intensity,shake_intensity) * .2f);
			// The decay applies per frame, not per second: an intensity of 0.1 with a decay of
			// 0.002 lasts 50 frames.
			shake_intensity -= shake_decay;
		}
		else
        { 
			shaking = false;
			_transform.localPosition = originPosition;
			_transform.localRotation = originRotation;
		}
	}
}
