/*
 * Pause panel whose buttons either resume the game or cancel it through GameManager.
 */
using UnityEngine;
using MUI;

public class UiPanel_Pause : MView<UiPanelType>
{
    public override UiPanelType Type => UiPanelType.Pause;
    
    public void OnButtonResume()
    {
        GameManager.Instance.ResumeGame();
    }

    public void OnButtonCancel()
    {
        GameManager.Instance.CancelGame();
    }
}
