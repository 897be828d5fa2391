/*
 * Bit-flag stat kinds; ALL combines the four bits into 15.
 */
namespace LiftOff.Stats
{
	public enum Stat
	{
		DIVE			= 1 << 0,
		FLOWERINGS		= 1 << 1,
		FOXFIRE			= 1 << 2,
		FLOWEROCKETS	= 1 << 3,

		ALL				= DIVE | FLOWERINGS | FOXFIRE | FLOWEROCKETS,

		FOXFIRES		= FOXFIRE
	}
}
