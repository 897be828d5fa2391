/*
 * Lists the retry consumable types, each backed by the cData entry at the same index for its name,
 * sprite, description and default cost. It builds per-stage offers from a bitfield in which bit i
 * selects type i, capped at six items. Texture data is fetched from UIData by sprite name.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConsumableRetry
{
    private const int MAX_CONSUMABLES_PER_STAGE = 6;

    public enum CRType
    {
        MORE_MANEUVERABILITY,
        LIGHTER_CHARACTER,
        BIGGER_FLOWEROCKETS,
        SECOND_CHANCE,
        NO_WIND,
        NO_TORNADO,
        NO_ENEMIES,
        AUTO_SKIP,

        COUNT
    }

    /// <summary>
    /// m_Index is the type as an int and serves as the index into cData.
    /// </summary>
    ConsumableRetry.CRType m_Type;
    int m_Cost;
    int m_Index;

    /// <summary>
    /// Entry order must follow CRType: index i describes type i, giving eight entries for COUNT =
    /// 8.
    /// </summary>
    public static readonly ConsumableData[] cData =
    {
        new ConsumableData("ID_FAIL_ITEM1", "con_more_maneuverability", 25, "ID_FAIL_INFO1"),
        new ConsumableData("ID_FAIL_ITEM2", "con_lighter_character", 50, "ID_FAIL_INFO2"),
		new ConsumableData("ID_FAIL_ITEM3", "biggerflower_rockets_icon", 100, "ID_FAIL_INFO3"),
        new ConsumableData("ID_FAIL_ITEM4", "con_second_chance", 150, "ID_FAIL_INFO4"),	
        new ConsumableData("ID_FAIL_ITEM5", "con_no_wind", 150, "ID_FAIL_INFO5"),		
        new ConsumableData("ID_FAIL_ITEM6", "con_no_tornado", 100, "ID_FAIL_INFO6"),		
		new ConsumableData("ID_FAIL_ITEM7", "con_no_tank", 100, "ID_FAIL_INFO7"),
		new ConsumableData("ID_FAIL_ITEM8", "con_skip_level", 250, "ID_FAIL_INFO8")
    };

    /// <summary>
    /// The given cost is stored as is and can differ from the cData cost for the type; only the
    /// index is derived from the type.
    /// </summary>
    public ConsumableRetry(CRType type, int cost)
    {
        m_Type = type;
        m_Cost = cost;
        m_Index = (int)type;
    }

    public ConsumableRetry.CRType Type { get { return m_Type; } }
    public int Cost { get { return m_Cost; } }
    public string Name { get { return cData[m_Index].Name; } }
    public string SpriteName { get { return cData[m_Index].SpriteName; } }
    public string DescriptionId { get { return cData[m_Index].DescriptionId; } }

    public Vector2 TexPos { get { return UIData.instance.ShellTexPos(cData[m_Index].SpriteName); } }
    public Vector2 TexSize { get { return UIData.instance.ShellTexSize(cData[m_Index].SpriteName); } }
    public Vector2[] TexData
    {
        // Two elements: position first, then size.
        get { return new Vector2[] { TexPos, TexSize }; }
    }

    public static ConsumableRetry[] DefaultConsumableList()
    {
        // 0x8F sets bits 0–3 and 7, giving MORE_MANEUVERABILITY, LIGHTER_CHARACTER,
        // BIGGER_FLOWEROCKETS, SECOND_CHANCE and AUTO_SKIP: five items, under the cap.
        return GenConsumableList(0x8F);
    }

    public static ConsumableRetry[] GenConsumableList(int bitfield)
    {
        List<ConsumableRetry> consumable_list = new List<ConsumableRetry>();

        // Scans bits 0 to COUNT-1 in order and stops once six items are collected. So 0xFF keeps
        // types 0–5 and drops NO_ENEMIES and AUTO_SKIP, and bits above 7 are never read.
        for (uint i = 0; i < (uint)CRType.COUNT && consumable_list.Count < MAX_CONSUMABLES_PER_STAGE; ++i)
        {
            if (((bitfield >> (int)i) & 0x1) > 0)
                consumable_list.Add(new ConsumableRetry((CRType)i, cData[i].Cost));
        }

        return consumable_list.ToArray();
    }

    public static Vector2[] ConsumableToTextureLookup(CRType type)
    {
        // type must be below COUNT to index cData. A null lookup falls back to the texture data of
        // the foxfire_lock sprite.
        var result = UIData.instance.ShellTexData(cData[(int)type].SpriteName);
        return result != null ? result : UIData.instance.ShellTexData("foxfire_lock");
    }
}
