/*
 * Pairs a GUIButton with a retry consumable and a purchased flag. Two buttons are equal when they
 * wrap the same GUIButton and the same ConsumableRetry instance; the purchased flag plays no part.
 */
using UnityEngine;

public class ConsumableRetryButton : ConsumableButtonBase
{
    public ConsumableRetry m_Consumable;
    public bool m_Purchased;

    public ConsumableRetryButton()
    {
        m_Consumable = null;
        m_Purchased = false;
    }

    public ConsumableRetryButton(GUIButton button, ConsumableRetry consumable)
        : base(button)
    {
        m_Consumable = consumable;
        m_Purchased = false;
    }

    public ConsumableRetryButton(GUIButton button, ConsumableRetry consumable, bool purchased)
        : this(button, consumable)
    {
        m_Purchased = purchased;
    }

    public override bool Equals(object obj)
    {
        if (!base.Equals(obj))
            return false;

        var that = obj as ConsumableRetryButton;
        // ConsumableRetry defines no == overload, so this compares references.
        return m_Consumable == that.m_Consumable;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    /// <summary>
    /// object.Equals handles nulls and then dispatches to the Equals override above.
    /// </summary>
    public static bool operator ==(ConsumableRetryButton crb1, ConsumableRetryButton crb2)
    {
        return object.Equals(crb1, crb2);
    }
    public static bool operator !=(ConsumableRetryButton crb1, ConsumableRetryButton crb2)
    {
        return !object.Equals(crb1, crb2);
    }
}
