/*
 * Pairs a GUIButton with social consumable data. Two buttons are equal only when they wrap the
 * same GUIButton and the same SocialConsumableData instance.
 */
using UnityEngine;

public class ConsumableSocialButton : ConsumableButtonBase
{
    public SocialConsumableData m_ConsumableData;

    public ConsumableSocialButton()
    {
        // Only the parameterless constructor assigns SocialConsumableData.Empty; the button-only
        // constructor leaves the field null.
        m_ConsumableData = SocialConsumableData.Empty;
    }

    public ConsumableSocialButton(GUIButton button)
        : base(button)
    {
    }

    public ConsumableSocialButton(GUIButton button, SocialConsumableData consumableData)
        : this(button)
    {
        m_ConsumableData = consumableData;
    }

    public ConsumableSocialButton(GUIButton button, SocialConsumableData consumableData, bool currentItem)
        : this(button, consumableData)
    {
    }

    public override bool Equals(object obj)
    {
        if (!base.Equals(obj))
            return false;

        var that = obj as ConsumableSocialButton;
        // The object casts force a reference comparison and bypass any == defined on
        // SocialConsumableData.
        return (object)m_ConsumableData == (object)that.m_ConsumableData;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    public static bool operator ==(ConsumableSocialButton csb1, ConsumableSocialButton csb2)
    {
        // object.Equals handles nulls first and then calls the override above.
        return object.Equals(csb1, csb2);
    }
    public static bool operator !=(ConsumableSocialButton csb1, ConsumableSocialButton csb2)
    {
        return !object.Equals(csb1, csb2);
    }
}
