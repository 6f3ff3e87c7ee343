/*
 * Shake type ids and serializable decay and intensity settings.
 */
using UnityEngine;

public enum ShakeType
{
    GetHit
}

[System.Serializable]
public struct ShakeSetings
{
    public float shake_decay;
    public float baseShake_intensity;
}
