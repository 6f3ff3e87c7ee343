/*
 * Main menu panel. On show it sets the level label and the new-skin indicator, asks for the next
 * video ad, subscribes to IAP events, hides the shop button, and hides the restore button on
 * Android. The IAP subscriptions are removed in Hide. Buttons start the game, open the leaderboard
 * or the achievements panel, toggle the shop, buy remove-ads or restore purchases. Each IAP
 * request shows a waiting screen that the matching callback hides.
 */
using UnityEngine;
using MUI;
using UnityEngine.UI;

// controls menu panel
public class UiPanel_Menu : MView<UiPanelType>
{
    public Image muteImage;
    public Sprite[] soundStatusSprites;
    public Text lvlLabel;
    public GameObject shopSubPanel;
    public GameObject removeAdsButton; 
    public GameObject waitingScreen; 
    public GameObject shopButton; 
    public GameObject restorePurchasesBtn;
    public Image soundIcon;
    public Sprite[] soundSprites;
    public UiManager uiManager;
    public GameObject newSkinIndicator;
    public override UiPanelType Type => UiPanelType.Menu;

    void Start()
    {
        // Set again in Show, so the label stays current after levelling up.
        lvlLabel.text = "LVL " + GameManager.Instance.currentPlayerLevel;

    }

    public override void Show()
    {
        newSkinIndicator.SetActive(PlayerPrefs.GetInt("newSkinAvailable", 0) == 1);
        
        SandboxVideoAds.SandboxVideoAdManager.Instance.ShowNextVideo();
        base.Show();

        lvlLabel.text = "LVL " + GameManager.Instance.currentPlayerLevel;

        // Subscribed per show and removed in Hide, so purchase results only reach the menu while
        // it is visible.
        IapManager.Instance.onPurchased += OnPurchased;
        IapManager.Instance.onPurchaseFailed += OnPurchaseFailed;


        // Logs an error-level message on every show while the shop button is hidden.
        Debug.LogError("Disable Shop");
        shopButton.SetActive(false);
        
        if(Application.platform == RuntimePlatform.Android)
            restorePurchasesBtn.SetActive(false);
    }

    public void OnButtonMute()
    {
        // OnOffSounds toggles sound and returns a flag that picks sprite index 1 when true, 0 when
        // false.
        if(SoundManager.OnOffSounds())
        {
            soundIcon.sprite = soundSprites[1];
        }else{
            soundIcon.sprite = soundSprites[0];
        }
    }

    public override void Hide()
    {
        IapManager.Instance.onPurchased -= OnPurchased;
        IapManager.Instance.onPurchaseFailed -= OnPurchaseFailed;
        
        base.Hide();
    }

    public void OnButtonStart()
    {
        GameManager.Instance.StartGame();
    }

    public void OnButtonLeaderboard()
    {
        SocialManager.Instance.ShowLeaderboard();
    }

    public void OnButtonOpenCloseShop()
    {
        // Rechecked on every toggle, so the remove-ads button disappears once the pro flag is set.
        removeAdsButton.SetActive(!SandboxLibrarySettings.IS_PRO);
        shopSubPanel.SetActive(!shopSubPanel.activeSelf);
    }

    public void OnButtonRestorePurchases()
    {
        waitingScreen.SetActive(true);
        IapManager.Instance.RestorePurchases(OnRestored);
    }

    public void OnButtonOpenAchievementPanel()
    {
        uiManager.SwitchPanel(UiPanelType.Achievements);
    }

    /// <summary>
    /// The waiting screen closes whether or not the restore succeeded.
    /// </summary>
    void OnRestored(bool success)
    {
        waitingScreen.SetActive(false);
    }

    public void OnButtonRemoveAds()
    {
        waitingScreen.SetActive(true);

        IapManager.Instance.BuyProductByID(SandboxLibrarySettings.IAP_REMOVE_ADS_ID);
    }

    /// <summary>
    /// Any purchase result closes the waiting screen. Only the remove-ads id unlocks pro and closes
    /// the shop.
    /// </summary>
    void OnPurchased(string id)
    {
        waitingScreen.SetActive(false);

        if(id == SandboxLibrarySettings.IAP_REMOVE_ADS_ID)
        {
            GameManager.Instance.UnlockProVersion();
            removeAdsButton.SetActive(false);
            shopSubPanel.SetActive(false);
        }

        // Checked after the unlock above, so the shop button also hides once pro is active.
        if(SandboxLibrarySettings.IS_PRO){
            shopButton.SetActive(false);
        }
    }

    void OnPurchaseFailed(string reason)
    {
        // The failure reason is not shown; only the waiting screen is dismissed.
        waitingScreen.SetActive(false);
    }
}
