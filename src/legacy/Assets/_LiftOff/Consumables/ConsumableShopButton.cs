/*
 * Pairs a GUIButton with shop item data. Equality needs the same GUIButton and item data that is
 * equal under ConsumableData's ==, meaning name and sprite match ignoring case and the cost is the
 * same.
 */
using UnityEngine;

public class ConsumableShopButton : ConsumableButtonBase
{
    public ConsumableData m_ConsumableData;

    /// <summary>
    /// Only this constructor defaults the data to a fresh empty item; the button-only constructor
    /// leaves m_ConsumableData null.
    /// </summary>
    public ConsumableShopButton()
    {
        m_ConsumableData = ConsumableData.Empty;
    }

    public ConsumableShopButton(GUIButton button)
        : base(button)
    {
    }

    public ConsumableShopButton(GUIButton button, ConsumableData consumableData)
        : this(button)
    {
        m_ConsumableData = consumableData;
    }

    public ConsumableShopButton(GUIButton button, ConsumableData consumableData, bool currentItem)
        : this(button, consumableData)
    {
    }

    public override bool Equals(object obj)
    {
        if (!base.Equals(obj))
            return false;

        var that = obj as ConsumableShopButton;
        // Uses ConsumableData's overloaded ==, so two distinct data objects with matching fields
        // count as equal.
        return m_ConsumableData == that.m_ConsumableData;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    public static bool operator ==(ConsumableShopButton csb1, ConsumableShopButton csb2)
    {
        return object.Equals(csb1, csb2);
    }
    public static bool operator !=(ConsumableShopButton csb1, ConsumableShopButton csb2)
    {
        return !object.Equals(csb1, csb2);
    }
}
