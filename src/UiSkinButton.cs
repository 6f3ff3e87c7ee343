/*
 * Drives one skin button. Init decides whether the skin is unlocked and sets the sprites, the
 * level label and the purchase button to match. Pressing the button selects the skin through
 * SkinManager, but only once it is unlocked. A skin counts as unlocked when its id is Default,
 * when its achievement is flagged unlocked, or, for purchasable skins, when its PlayerPrefs id key
 * holds 1. OnButtonPurchase passes the id to SanboxAchievementController to start a purchase.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UiSkinButton : MonoBehaviour
{
    public bool canBePurchased;
    public GameObject iapButton;

    public string achievementID;
    public Image lockIndicator;

    public Sprite spriteIndicatorLocked;
    public Sprite spriteIndicatorUnlocked;

    public Sprite spriteLocked;
    public Sprite spriteUnlocked;
    public Sprite spriteSelected;

    public Text goalLabel;

    Image _image;
    bool _isUnlocked;

    void Awake()
    {
        _image = GetComponent<Image>();
        GetComponent<Button>().onClick.AddListener(OnButtonPressed);
    }

    void OnButtonPressed()
    {
        if(_isUnlocked == false)
        {
            Debug.LogError("Locked!");
            return;
        }

        // Selecting the skin that is already current is skipped, so onSkinChanged does not fire
        // again.
        if (SkinManager.CURRENT_SKIN != achievementID)
        {
            SkinManager.Instance.SelectNewSkin(achievementID);
        }
    }

    public void Init()
    {
        iapButton.SetActive(false);

        AchievementData achievementData = SandboxAchievements.Instance.GetAchievement(achievementID);

        // The Default check comes first, so the Default button unlocks without reading its
        // achievement entry.
        if(achievementID == "Default" || achievementData.isUnlocked)
        {
            UnlockButton();
            goalLabel.enabled = false;
        } else {

            if (canBePurchased)
            {
                if (PlayerPrefs.GetInt(achievementID, 0) == 1)
                {
                    UnlockButton();
                    return;
                }

                Product iapProduct = IapManager.Instance.GetProduct(achievementID);
                // The buy button appears only when the store returns the product and reports it as
                // available.
                if (iapProduct != null && iapProduct.availableToPurchase)
                {
                    iapButton.SetActive(true);
                }
            }

            goalLabel.enabled = true;
            goalLabel.text = "LVL " + achievementData.requiredValue;

            lockIndicator.sprite = spriteIndicatorLocked;

            if (_image != null)
            {
                _image.sprite = spriteLocked;
            }

            _isUnlocked = false;
        }
    }

    void UnlockButton()
    {
        goalLabel.enabled = false;
        // An unlocked button shows the selected sprite only when its id matches the skin that is
        // current at the time Init runs.
        _image.sprite = SkinManager.CURRENT_SKIN == achievementID ? spriteSelected : spriteUnlocked;
        lockIndicator.sprite = spriteIndicatorUnlocked;
        _isUnlocked = true;
    }

    public void OnButtonPurchase()
    {
        SanboxAchievementController.Instance.UnlockAchievementViaIAP(achievementID);
    }
}
