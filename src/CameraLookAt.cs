/*
 * Turns this object each frame toward the look-at target of the active skin's Player component,
 * which arrives through SkinManager's static skin-changed event.
 */
using UnityEngine;

public class CameraLookAt : MonoBehaviour
{
    Transform _targetObj;
    public int speed = 5;

    void Awake()
    {
        SkinManager.onSkinChanged += OnSkinChanged;
    }

    void OnSkinChanged(GameObject skin)
    {
        _targetObj = skin.GetComponent<Player>().lookAtTargetReference;
    }

    void Update()
    {
        Quaternion rot = Quaternion.LookRotation(_targetObj.transform.position - transform.position);
        // Slerp with speed times deltaTime eases the turn: at speed 5 and 60 fps, each frame
        // covers about 8% of the remaining angle.
        transform.rotation = Quaternion.Slerp(transform.rotation, rot, speed * Time.deltaTime);
    }

    void OnDestroy()
    {
        SkinManager.onSkinChanged -= OnSkinChanged;
    }
}
