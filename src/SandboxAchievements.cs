/*
 * Keeps one progress number in PlayerPrefs under SAVE_KEY and unlocks each achievement in the
 * shared SandboxLibrarySettings.achievementData list once that number reaches its requiredValue.
 * Awake restores the unlock flags. SetAchievementProgress stores a new value, unlocks the entries
 * it newly reaches and raises onAchievementUnlocked for each one. The query methods read the same
 * list and saved value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class SandboxAchievements : MSingleton<SandboxAchievements>
{
    public const string SAVE_KEY = "SandboxAchievementsSave";

    public Action<AchievementData> onAchievementUnlocked;

    public override void Awake()
    {
        base.Awake();
        
        foreach (AchievementData data in SandboxLibrarySettings.achievementData)
        {
            // An entry counts as unlocked if saved progress reaches its threshold or if its own id
            // key holds 1, so a single entry can be unlocked regardless of progress.
            if(PlayerPrefs.GetInt(SAVE_KEY, 0) >= data.requiredValue || PlayerPrefs.GetInt(data.achievementId, 0) == 1)
            {
                Debug.LogError(PlayerPrefs.GetInt(SAVE_KEY, 0) + " / " + data.requiredValue);
                data.isUnlocked = true;
            }
        }
    }

    public List<AchievementData> GetAvailableAchievements()
    {
        return SandboxLibrarySettings.achievementData.Where(o => !o.isUnlocked).ToList();
    }

    public void SetAchievementProgress(int value)
    {
        // The value replaces the saved progress rather than adding to it; entries whose flag is
        // already set are skipped, so they log no analytics event and raise no event again.
        PlayerPrefs.SetInt(SAVE_KEY, value);
        

        foreach (var item in SandboxLibrarySettings.achievementData)
        {
            if (item.isUnlocked == false)
            {
                if(item.requiredValue <= value)
                {
                    Analytics.CustomEvent("AchievementUnlocked", new Dictionary<string, object>() { { "achievementID", item.achievementId } });
                    item.isUnlocked = true;

                    if(onAchievementUnlocked != null)
                    {
                        onAchievementUnlocked(item);
                    }
                }
            }
        }
       
    }

    public AchievementData GetCurrentAchievement()
    {
        // Puts the lowest locked threshold first and returns null when no locked entry remains.
        List<AchievementData> available = GetAvailableAchievements().OrderBy(o=>o.requiredValue).ToList();

        AchievementData current = null;

        if(available.Count > 0)
        {
            current = available[0];  
        }

        return current;

    }

    public int GetCollectedValue()
    {
        return PlayerPrefs.GetInt(SAVE_KEY, 0);
    }

    public List<AchievementData> GetSortedListOfCompletedAchievements()
    {
        int currentAchievementValue = PlayerPrefs.GetInt(SAVE_KEY, 0);

        // Only thresholds are compared with saved progress here, so entries unlocked solely by
        // their id flag are left out.
        return SandboxLibrarySettings.achievementData.Where(o => o.requiredValue <= currentAchievementValue).OrderBy(o=>o.requiredValue).ToList();
    }

    public AchievementData GetAchievement(string achievementID)
    {
        return SandboxLibrarySettings.achievementData.Where(o => o.achievementId == achievementID).SingleOrDefault();
    }

}
