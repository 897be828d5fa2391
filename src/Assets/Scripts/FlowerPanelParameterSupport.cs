using UnityEngine;

/// <summary>
/// Where the in-game notice (objective, second chance) is shown on the native overlays: the gameplay overlay and its label.
/// </summary>
public enum FlowerPanelParameterSupport
{
	Notice_Root = UIKitX.Overlay.Indices.GAMEPLAY,
	Notice_BG = UIKitX.Overlay.Indices.GAMEPLAY,
	Notice_Text = UIKitX.Overlay.Gameplay.CUTSCENE,
}
