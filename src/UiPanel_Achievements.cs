/*
 * Fills a progress bar with one equal share per completed achievement, plus a partial share toward
 * the current one. Each show hides the music band button and clears the newSkinAvailable flag,
 * then refreshes. Skin-change events are handled only between Show and OnHided, and each refresh
 * also reinitializes the skin buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using MUI;
using UnityEngine.UI;


// Controls achievements UI panel
public class UiPanel_Achievements : MView<UiPanelType>
{
    public bool isVisible = false;
    public UiManager uiManager;
    public Image mainBar;
    public GameObject btnMusicBand;

    public List<UiSkinButton> skinButtons = new List<UiSkinButton>();

    public override UiPanelType Type => UiPanelType.Achievements;

    public void OnButtonBack()
    {
        uiManager.SwitchPanel(UiPanelType.Menu);
    }
    
    
    public override void Show()
    {
        isVisible = true;
        btnMusicBand.SetActive(false);

        if(PlayerPrefs.GetInt("newSkinAvailable", 0) == 1)
            PlayerPrefs.SetInt("newSkinAvailable", 0);

        // Paired with the unsubscribe in OnHided.
        SkinManager.onSkinChanged += OnSkinChanged;

        base.Show();
        Refresh();
    }

    void OnSkinChanged(GameObject skin)
    {
        Refresh();
    }

    public void Refresh()
    {
        float progress = 0;
        int achCount = SandboxLibrarySettings.achievementData.Count;
        // Each achievement owns 1/count of the bar; with four achievements that is 0.25.
        float length = 1f/achCount;
        var unlocked = SandboxAchievements.Instance.GetSortedListOfCompletedAchievements();
        int numUnlocked = unlocked.Count;
        AchievementData achD =SandboxAchievements.Instance.GetCurrentAchievement();


        // Example: 4 achievements, one unlocked with a required value of 10, the current one
        // needing 30, and 20 collected. That gives 0.25 + (10 × 100 / 20) × 0.25 / 100 = 0.375.
        progress = numUnlocked * length;

        if(achD != null && !achD.isUnlocked)
        {
            int prevAchV = 0;

            // Partial progress is measured from the last unlocked threshold, or from 0 when none
            // is unlocked.
            if(numUnlocked > 0)
                prevAchV = unlocked[unlocked.Count-1].requiredValue;

            int currAchV = achD.requiredValue;
            int currV = SandboxAchievements.Instance.GetCollectedValue();

            int denum = currAchV - prevAchV;
            int num = currV - prevAchV;

            float currentAchProgress = num*100f/denum;

            progress += (currentAchProgress * length)/100f;
        }

        mainBar.fillAmount = progress;

        skinButtons.ForEach(o=>o.Init());
    }

    /// <summary>
    /// Restores the music band button and stops skin-change refreshes while hidden.
    /// </summary>
    public override void OnHided()
    {
        isVisible = false;
        btnMusicBand.SetActive(true);

        SkinManager.onSkinChanged -= OnSkinChanged;

        base.OnHided();
    }
}
