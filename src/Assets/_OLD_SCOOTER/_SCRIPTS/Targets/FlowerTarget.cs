/*
 * A flower target that, when a living player hits it, detonates every rocket the player carries.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class FlowerTarget : Target
{
	public FlowerTarget()
	{
	}

	override protected void autoBuild()
	{
		base.autoBuild();
	}

	override protected void doStart()
	{
	}

	override protected void doOnCollisionEnter(Collision collision)
	{
		PlayerCharacter pc = (PlayerCharacter)collision.gameObject.GetComponent(typeof(PlayerCharacter));
		if(pc != null && pc.alive)
		{
			// The true argument includes inactive rockets too.
			Component[] roekts = pc.GetComponentsInChildren(typeof(BasicRocket), true);
			foreach(BasicRocket r in roekts)
			{
				r.detonate();
			}
		}
	}

	override protected void doDetonate()
	{ 
		base.doDetonate();
	}
}
