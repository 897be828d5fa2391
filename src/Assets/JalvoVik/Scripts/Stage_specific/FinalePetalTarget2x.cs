/*
 * A bonus area inside a petal that passes player collisions to the parent petal's
 * HitDoubleBonusArea, doubling that petal's score. It has no mesh and never detaches or destroys
 * itself. Its detonation is only the base behavior, started when the parent petal calls detonate.
 */
using LiftOff;
using LiftOff.Defs;
using UnityEngine;

public class FinalePetalTarget2x : Target
{
    private const string THIN_BONUS_COLLIDER_MESH_FILE_NAME = "finale_Pointy2XCollision";
    private const string WIDE_BONUS_COLLIDER_MESH_FILE_NAME = "finale_Round2XCollision";
    public FinalePetalTarget m_Parent = null;

	protected override void doStart()
	{
				m_DetachOnDetonation = false;
        m_DestroyOnDetonation = false;
	}
	
    protected override void autoBuild()
    {
		target_mesh = null;
		m_Classification = Target.Type.FLOWEROCKETS;
	}
	
	protected override void doOnCollisionEnter( Collision collision ){	
		PlayerCharacter pChar = (PlayerCharacter)collision.gameObject.GetComponent( typeof( PlayerCharacter ) );
		
		// check for player character here - player interaction must stop everything
		if( pChar != null && m_Parent != null )
		{
			// m_Parent is never assigned here, so it must be set from outside. Without it,
			// collisions with this area do nothing.
			m_Parent.HitDoubleBonusArea( collision );
		}
	}
	
	protected override void doDetonate()
	{

		base.doDetonate();
		
	}
}
