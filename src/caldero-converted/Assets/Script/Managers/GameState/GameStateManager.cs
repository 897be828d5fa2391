/*
 * Font, control scheme, language and popup layout choices; LANG pins codes 0 to 10, and ENGLISH
 * equals EN.
 */
namespace LiftOff.Defs
{
	public enum FontMesh
	{
		SINGLE_SLEEVE,
		BIG_BIMBO,
		KITSU
	}

	public enum Controls
	{
		NORMAL,
		X_FLIP,
		Y_FLIP,
		XY_FLIP,
		CONTROLLER
	}

	public enum LANG : int
	{
		EN	= 0,
		FR	= 1,
		IT	= 2,
		DE	= 3,
		ES	= 4,
		JA	= 5,
		KO	= 6,
		RU	= 7,
		FN	= 8,
		CH	= 9,
		BPT = 10,

		ENGLISH = EN,
	}

	public enum PopupLayout
	{
		CONSUMABLE,
		DATA_WIPE,
		ITEM_UNLOCK,
		UPGRADE,
		DLC,
		CONTROLS
	}
}
