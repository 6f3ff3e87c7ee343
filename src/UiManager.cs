/*
 * Switches UI panels in response to game events, opening on the menu. All switching goes through
 * MController's SwitchPanel, and GetPanel lets callers fetch a panel as its concrete type.
 */
using System.Linq;
using MUI;
using UnityEngine;


public enum UiPanelType{
    Menu,
    InGame,
    Empty,
    Pause,
    GameOver,
    Revive,
    Achievements
}
  
    // manages transitions between UI panels
public class UiManager : MController<UiPanelType>
{
    
    void Start()
    {
        SwitchPanel(UiPanelType.Menu);
    }

    public void OnGameStarted()
    {
        SwitchPanel(UiPanelType.InGame);
    }

    public void OnGameCanceled()
    {
        SwitchPanel(UiPanelType.Menu);
    }

    public void OnGamePaused()
    {
        SwitchPanel(UiPanelType.Pause);
    }

    public void OnGameResumed()
    {
        SwitchPanel(UiPanelType.InGame);
    }

    public void OnKilled(bool allowRevive)
    {
        // Chooses the Revive panel when a revive is allowed, otherwise GameOver.
        SwitchPanel(allowRevive ? UiPanelType.Revive: UiPanelType.GameOver);
    }

    public void ShowEmptyPanel()
    {
        SwitchPanel(UiPanelType.Empty);
    }

    public T GetPanel<T>(UiPanelType panelType) where T:MView<UiPanelType>
    {
        // SingleOrDefault returns null when no panel matches and throws when several do; the as
        // cast also yields null on a type mismatch.
        return panels.SingleOrDefault(o=>o.Type == panelType) as T;
    }
}
