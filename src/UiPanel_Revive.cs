/*
 * Revive offer panel. Each show re-enables the revive button, and pressing it hides the button
 * before GameManager tries the revive, blocking a second press until the next show.
 */
using UnityEngine;
using MUI;

public class UiPanel_Revive : MView<UiPanelType>
{
    public GameObject reviveButton;
    public override UiPanelType Type => UiPanelType.Revive;

    public override void Show()
    {
        base.Show();
        reviveButton.SetActive(true);
    }

    public void OnButtonCancelRevive()
    {
        GameManager.Instance.OnButtonCancelRevive();
    }

    public void OnButtonTryToRevive()
    {
        reviveButton.SetActive(false);
        GameManager.Instance.TryToRevive();
    }
}
