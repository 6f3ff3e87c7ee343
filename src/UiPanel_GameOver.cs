/*
 * Each time it shows, plays applause and displays the final score. A new high score is stored in
 * GameManager, persisted under "_highscore" and marked with a badge. The score is also reported to
 * SocialManager.
 */
using UnityEngine;
using MUI;
using UnityEngine.UI;

// controls game over panel
public class UiPanel_GameOver : MView<UiPanelType>
{
    public Text finalScoreLabel;
    public GameObject highscoreObj;
    public GameObject sandboxAd;
    public override UiPanelType Type => UiPanelType.GameOver;
    
    public override void Show()
    {
        base.Show();

        SoundManager.Instance.PlaySingleSfx(E_SFX_Single.Aplause);

        var score = GameManager.Instance.score;
        finalScoreLabel.text = score.ToString();

        // Only a strictly higher score counts; equalling the record hides the badge.
        if(score > GameManager.Instance.highScore){
            GameManager.Instance.highScore = score;
            PlayerPrefs.SetInt("_highscore", score);
            highscoreObj.SetActive(true);
        }else{
            highscoreObj.SetActive(false);
        }

        SocialManager.Instance.ReportScore(score);
    }

    public void OnButtonCancel()
    {
        GameManager.Instance.CancelGame();
    }

    

}
