/*
 * Holds the GUIButton a consumable button wraps and defines equality over it. Two instances are
 * equal when they wrap the same button reference. Both operators go through object.Equals, so the
 * subclasses' Equals overrides run.
 */
using UnityEngine;

public class ConsumableButtonBase
{
    public GUIButton m_Button;

    public ConsumableButtonBase()
    {
        m_Button = null;
    }

    public ConsumableButtonBase(GUIButton button)
    {
        m_Button = button;
    }

    public override bool Equals(object obj)
    {
        var that = obj as ConsumableButtonBase;
        // The cast picks the overloaded operator. Through object.Equals it yields true only when
        // that is null, and it does not call this Equals again.
        if (that == (ConsumableButtonBase)null)
        {
            return false;
        }
        // Same instance, return true.
        if (System.Object.ReferenceEquals(this, obj))
        {
            return true;
        }
        return m_Button == that.m_Button;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    public static bool operator ==(ConsumableButtonBase cbb1, ConsumableButtonBase cbb2)
    {
        return object.Equals(cbb1, cbb2);
    }
    public static bool operator !=(ConsumableButtonBase cbb1, ConsumableButtonBase cbb2)
    {
        return !object.Equals(cbb1, cbb2);
    }
}
