/*
 * Forwards trigger entries to the TornadoBooster on its grandparent. An ENTER-type instance also
 * registers itself as that booster's tcInner, whose scale then drives ScaledRadius. EXIT-type
 * instances forward nothing from here.
 */
using UnityEngine;

public class TornadoCollision : MonoBehaviour
{
    private TornadoBooster m_ParentTornado;

    public enum TCTriggerType
    {
        ENTER,
        EXIT,
    }

    public TCTriggerType m_TriggerType = TCTriggerType.ENTER;

    void Start()
    {
        if (transform.parent != null && transform.parent.parent != null)
        {
            m_ParentTornado = (TornadoBooster)transform.parent.parent.gameObject.GetComponent(typeof(TornadoBooster));
            if (m_TriggerType == TCTriggerType.ENTER)
            {
                m_ParentTornado.tcInner = this;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (m_TriggerType == TCTriggerType.ENTER && m_ParentTornado != null)
        {
            m_ParentTornado.DoOnTriggerEnter(other);
        }
    }
}
