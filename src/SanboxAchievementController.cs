/*
 * Shows a waiting screen while an achievement is bought through IapManager and hides it when the
 * purchase succeeds or fails. On success it also refreshes the achievements panel if that panel is
 * visible. Whenever SandboxAchievements reports an unlock, it sets the newSkinAvailable
 * PlayerPrefs flag to 1. Handlers are subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class SanboxAchievementController : MSingleton<SanboxAchievementController>
{
    public GameObject waitingScreen;
    public UiPanel_Achievements achievementsPanel;

    void Start()
    {
        IapManager.Instance.onPurchased += OnPurchased;
        IapManager.Instance.onPurchaseFailed += OnPurchaseFailed;
        SandboxAchievements.Instance.onAchievementUnlocked += OnAchievementDone;
    }

    public void UnlockAchievementViaIAP(string iapID)
    {
        waitingScreen.SetActive(true);
        IapManager.Instance.BuyProductByID(iapID);     
    }

    void OnPurchased(string itemID)
    {
        // The purchased item id is not checked, so any successful purchase hides the screen and
        // triggers the refresh.
        waitingScreen.SetActive(false);

        if (achievementsPanel.isVisible)
        {
            achievementsPanel.Refresh();
        }
    }

    void OnPurchaseFailed(string itemID)
    {
        waitingScreen.SetActive(false);
    }

    void OnAchievementDone(AchievementData achievement)
    {
        PlayerPrefs.SetInt("newSkinAvailable", 1);
    }

    void OnDestroy()
    {
        SandboxAchievements.Instance.onAchievementUnlocked -= OnAchievementDone;
        IapManager.Instance.onPurchased -= OnPurchased;
        IapManager.Instance.onPurchaseFailed -= OnPurchaseFailed;
    }
}
