using UnityEngine;

// Labels of the native overlays (NativeExtern.UI_SetLabelText / UI_SetLabelHidden), by the overlay's label index (UIKitX.Overlay).

/// <summary>
/// Labels of the global overlay (view 0) that the title and the shop show.
/// </summary>
public enum TitleLabels
{
	TITLE_COMPONENT = UIKitX.Overlay.Global.HEADER,
	NEW_ASSIGNMENT = UIKitX.Overlay.Global.CUTSCENE_LOWER,
}

/// <summary>
/// Labels of the results menu (social overlay, view 4): its two tabs and its title.
/// </summary>
public enum ResultsMenuLabels
{
	BONUS_STAR_OVERLAY = UIKitX.Overlay.Social.FB_ACHIEVEMENTS_TAB,
	STAR_BONUS_TEXT = UIKitX.Overlay.Social.FB_HIGHSCORES_TAB,
	RESULTS_OVERLAY_TEXT = UIKitX.Overlay.Social.TITLE,
}

/// <summary>
/// Labels of the options overlay (view 1).
/// </summary>
public enum SettingsMenuLabels
{
	CREDITS = UIKitX.Overlay.Options.CREDITS,
}

/// <summary>
/// Labels of the shop overlay (view 2): the overlay text comes after all the shop's own labels.
/// </summary>
public enum ShopMenuLabels
{
	OVERLAY_TEXT = UIKitX.Overlay.Shop.MAX,
}

/// <summary>
/// Labels of the social overlay (view 4).
/// </summary>
public enum SocialMenuLabels
{
	OVERLAY_TEXT = UIKitX.Overlay.Social.TITLE,
}
