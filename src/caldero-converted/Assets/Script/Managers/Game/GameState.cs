/*
 * Game state ids starting at NULL = -1; OPTIONS_MENU is -2, below NULL.
 */
namespace LiftOff.Defs
{
	public enum GameState
	{
		NULL = -1,
		BASE,

		TITLE,
		LEVEL_SELECT,
		SHOP,
		SOCIAL,
		LOCAL_RESULTS,

		LOADING,
		CONTROLS,

		MAX,

		CUTSCENE = BASE,
		OPTIONS_MENU = NULL - 1,
		SHOP_MENU = SHOP
	}
}
