/*
 * Shop enums for modes, item categories, tabs and accessory modes.
 */
using UnityEngine;
using LiftOff.Defs;

namespace LiftOff.Shop
{
	public enum SHOP_MODE
	{
		SELECT = 0,
		DESELECT,
		PURCHASE
	}
	
	/// <summary>
	/// Lists the three firework categories and then the five accessory categories, so MAX is 8.
	/// </summary>
	public enum SHOP_TYPE
	{
		Particles,
		BurstEffects,
		Colors,
		Head,
		Face,
		Upper,
		Shirt,
		Lower,
		MAX
	}
	
	public enum SHOP_FIREWORKS
	{
		PARTICLES = 0,
		BURST_EFFECTS,
		COLORS,
		MAX
	}

	public enum SHOP_ACCESSORIES
	{
		HEAD = 0,
		FACE,
		UPPER,
		SHIRT,
		LOWER,
		MAX
	}

	public enum SHOP_TAB
	{
		ACCESORIES = 0,
		FIREWORKS,
	}

	public enum AccMode
	{
		PERMANENT = 0,
		TEMPORARY,

		/// <summary>
		/// Both preview names equal TEMPORARY (1).
		/// </summary>
		AM_PREVIEW = TEMPORARY,
		AM_PREVIEW_LOCKED = TEMPORARY,
	}
}
