/*
 * Serializable record of one achievement: its id, display name, unlock flag and the value needed
 * to unlock it.
 */
using UnityEngine;

[System.Serializable]
public class AchievementData
{
    public string achievementId;
    public string achievementName;
    public bool isUnlocked;
    public int requiredValue;
}
