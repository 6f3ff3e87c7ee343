/*
 * Serializable container for saved achievement progress, holding a list of entries that each pair
 * an achievement id with its current progress value.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AchievementSave
{
    public List<AchievementSaveEntry> savedAchievements = new List<AchievementSaveEntry>();

    [System.Serializable]
    public class AchievementSaveEntry
    {
        public string achievementId;
        public int currentValue;

        public AchievementSaveEntry(string achievementId, int currentValue)
        {
            this.achievementId = achievementId;
            this.currentValue = currentValue;
        }
    }
}
