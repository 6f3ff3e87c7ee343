/*
 * Implemented by ObstacleManager and Player, which each turn progression into a speed.
 */
using UnityEngine;

public interface IProgressionObject
{
    void ApplyProgression(float progression, int sesionTime);
}
