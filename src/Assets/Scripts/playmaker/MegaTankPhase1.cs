using UnityEngine;

public class MegaTankPhase1 : MonoBehaviour
{
    private MegaTank m_pMegaTank;

    private int hp = 3;

    void Awake()
    {
        m_pMegaTank = ( MegaTank ) GetComponent( typeof( MegaTank ) );
    }

    // The rocket and the fox are thrown off by MegaTankPhase2, which takes every contact; phase 1 counts the hit.
    void OnCollisionEnter( Collision collision )
    {
        if( hp > 0 && collision.gameObject.GetComponent( typeof( Rocket ) ) != null ) {
            Damage();
        }
    }

    public void DoDamage()
    {
        Damage();
    }

    void Damage()
    {
        if( m_pMegaTank ) {
            m_pMegaTank.Damaged();
        }

        hp--;

        Debug.Log( "MegaTank Phase1 " + hp );

        if( GameManager.instance.current_stage == null || GameManager.instance.current_stage.BossFight == null ) {
            return;
        }

        switch( hp ) {
            case 2:
            case 1:
                // the boss moves on to its next path
                GameManager.instance.current_stage.BossFight.MegaTankHPChange( hp );
                break;
            case 0:
                if( GameManager.instance.current_stage.BossFight.CurrentPhase == LiftOff.Defs.Phase.P1 ) {
                    GameManager.instance.current_stage.BossFight.NextPhase();
                }
                break;
        }
    }
}
