/*
 * Value-type pairing of a Sprite with a SpriteManager.
 */
using UnityEngine;


using LiftOff.Defs;

struct GroupHolder
{
	public Sprite theSprite;
	public SpriteManager theManager;
};
