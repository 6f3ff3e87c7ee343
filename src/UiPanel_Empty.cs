/*
 * Blank panel shown through the Empty panel type.
 */
using UnityEngine;
using MUI;

public class UiPanel_Empty : MView<UiPanelType>
{
    public override UiPanelType Type => UiPanelType.Empty;
}
