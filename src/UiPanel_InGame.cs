/*
 * In-game HUD. The score label follows GameManager.onScoreChanged, subscribed in Awake and removed
 * in OnDestroy. Hearts darken with hits, and the level bar shows the current and next level
 * numbers and a fill amount.
 */
using UnityEngine;
using MUI;
using UnityEngine.UI;

// controls game UI
public class UiPanel_InGame : MView<UiPanelType>
{
    public Text scoreLabel;
    public Image[] hearts;
    public Color heartColor;
    public Image progressBar;
    public Text nextLvlLabel;
    public Text currentLvlLabel;
    public override UiPanelType Type => UiPanelType.InGame;

    public void OnGetHit(int totalNumberOfHits)
    {
        // Darkens the first totalNumberOfHits hearts. With three hearts and one hit, heart 0 turns
        // black and the other two keep heartColor.
        for(int i = 0 ; i < hearts.Length; i++)
        {
            if(i < totalNumberOfHits){
                hearts[i].color = Color.black;
            }else{
                hearts[i].color = heartColor;
            }
        }
    }

    public void InitializeLevelBar(int currentLevel)
    {
            currentLvlLabel.text = currentLevel.ToString();
            // The next-level label is always the current level plus one.
            nextLvlLabel.text = (currentLevel + 1).ToString();
    }

    public void UpdateLevelBarProgress(float progress)
    {
        // Image.fillAmount is clamped to 0 to 1 by Unity.
        progressBar.fillAmount = progress;
    }

    public override void Awake()
    {
        base.Awake();
        GameManager.onScoreChanged += OnScoreUpdated;
    }

    void OnScoreUpdated(int value)
    {
        scoreLabel.text = value.ToString();
    }
    
    public void OnButtonPause()
    {
        GameManager.Instance.PauseGame();
    }

    void OnDestroy()
    {
        GameManager.onScoreChanged -= OnScoreUpdated;
    }
}
