/*
 * Describes one purchasable consumable: a name key, sprite, cost, description key, asset and
 * texture paths, and flags, plus active and unlocked states that are set through write-only
 * properties. Texture placement comes from looking the sprite name up in UIData, with zero values
 * when no sprite is set. The == operator treats two items as equal when name and sprite match
 * ignoring case and the cost matches.
 */
using UnityEngine;

public class ConsumableData
{
    private bool m_Active;
    private string m_Name;
    private int m_UID;
    private string m_AssetPath;
    private string m_TexturePath;
    private string m_AssetData;
    private string m_SpriteName;
    private int m_Cost;
    public static int TEXTURE_FLAGS = 0;
    public static int GEOMETRY_FLAGS = 0x1;
    private int m_AccFlags;
    private bool m_Unlocked;
    private string m_DescriptionId;

    /// <summary>
    /// m_TexturePath and m_AssetData stay null and m_Unlocked stays false here, while the other
    /// string fields start as empty strings and UID starts at -1.
    /// </summary>
    public ConsumableData()
    {
        m_Active = false;
        m_Name = string.Empty;
        m_UID = -1;
        m_AssetPath = string.Empty;
        m_SpriteName = string.Empty;
        m_Cost = 0;
        m_AccFlags = 0;
        m_DescriptionId = string.Empty;
    }

    public ConsumableData(string aName, string aSpriteName, int aCost) :
        this()
    {
        m_Name = aName;
        m_SpriteName = aSpriteName;
        m_Cost = aCost;
    }

    public ConsumableData(string aName, string aSpriteName, int aCost, string aDescriptionId) :
        this()
    {
        m_Name = aName;
        m_SpriteName = aSpriteName;
        m_Cost = aCost;
        m_DescriptionId = aDescriptionId;
    }

    public bool Active
    {
        get { return m_Active; }
    }

    /// <summary>
    /// Write-only setter for the flag read back through Active; together the two are the only
    /// access to m_Active.
    /// </summary>
    public bool _Selected
    {
        set { m_Active = value; }
    }

    public string Name
    {
        get { return m_Name; }
        set { m_Name = value; }
    }

    public int UID
    {
        get { return m_UID; }
        set { m_UID = value; }
    }

    public string AssetPath
    {
        get { return m_AssetPath; }
        set { m_AssetPath = value; }
    }

    public string TexturePath
    {
        get { return m_TexturePath; }
        set { m_TexturePath = value; }
    }

    public string AssetData
    {
        get { return m_AssetData; }
        set { m_AssetData = value; }
    }

    public string SpriteName
    {
        get { return m_SpriteName; }
        set { m_SpriteName = value; }
    }

    public int Cost
    {
        get { return m_Cost; }
        set { m_Cost = value; }
    }

    public int AccFlags
    {
        get { return m_AccFlags; }
        set { m_AccFlags = value; }
    }

    public bool Unlocked
    {
        get { return m_Unlocked; }
    }

    /// <summary>
    /// Write-only counterpart of Unlocked; the two share m_Unlocked.
    /// </summary>
    public bool _Unlocked
    {
        set { m_Unlocked = value; }
    }

    /// <summary>
    /// Read-only; only the four-argument constructor sets it, so other instances keep the empty
    /// string.
    /// </summary>
    public string DescriptionId
    {
        get { return m_DescriptionId; }
    }

    /// <summary>
    /// Builds a new instance on every read, so callers can change the result without affecting
    /// other users of Empty.
    /// </summary>
    public static ConsumableData Empty { get { return new ConsumableData(); } }

    /// <summary>
    /// Starts from a fresh Empty, so name and sprite stay empty and TexPos and TexSize return zero
    /// until SpriteName is set.
    /// </summary>
    public static ConsumableData Create(int category, string assetPath, string texturePath)
    {
        ConsumableData data = Empty;
        data.AssetPath = assetPath;
        data.TexturePath = texturePath;
        data.AccFlags = 0;
        return data;
    }

    /// <summary>
    /// Same as the overload above, but stores the given accFlags instead of 0.
    /// </summary>
    public static ConsumableData Create(int category, string assetPath, string texturePath, int accFlags)
    {
        ConsumableData data = Empty;
        data.AssetPath = assetPath;
        data.TexturePath = texturePath;
        data.AccFlags = accFlags;
        return data;
    }

    public Vector2 TexPos
    {
        get
        {
            // string.IsNullOrEmpty covers both a null and an empty sprite name, and in either case
            // UIData is not consulted.
            if (!string.IsNullOrEmpty(m_SpriteName))
                return UIData.instance.ShellTexPos(m_SpriteName);
            return Vector2.zero;
        }
    }

    public Vector2 TexSize
    {
        get
        {
            if (!string.IsNullOrEmpty(m_SpriteName))
                return UIData.instance.ShellTexSize(m_SpriteName);
            return Vector2.zero;
        }
    }

    public Vector2[] TexData
    {
        get
        {
            if (!string.IsNullOrEmpty(m_SpriteName))
                return UIData.instance.ShellTexData(m_SpriteName);
            // With no sprite, every instance returns the same shared NNAIGUI.ZeroData value rather
            // than a new array.
            return NNAIGUI.ZeroData; ;
        }
    }


    /// <summary>
    /// Example output:
    /// [ConsumableData][name=ID_FAIL_ITEM1][spriteName=con_more_maneuverability][cost=25].
    /// </summary>
    public override string ToString()
    {
        return string.Format("[ConsumableData][name={0}][spriteName={1}][cost={2}]",
            m_Name, m_SpriteName, m_Cost);
    }

    public override bool Equals(object obj)
    {
        // base.Equals is object's reference check, so only the same instance gets past it to the
        // field comparison.
        if (!base.Equals(obj))
        {
            return false;
        }
        var that = (ConsumableData)obj;
        return string.Compare(m_Name, that.Name, true) == 0 &&
            string.Compare(m_SpriteName, that.SpriteName, true) == 0 &&
            m_Cost == that.Cost;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    public static bool operator ==(ConsumableData cb1, ConsumableData cb2)
    {
        // Casting to object compares references, so these null checks don't call this operator
        // again. Two nulls are equal; one null and one instance are not.
        if ((object)cb1 == null || (object)cb2 == null)
        {
            return (object)cb1 == (object)cb2;
        }
        if (System.Object.ReferenceEquals(cb1, cb2))
        {
            return true;
        }
        // Name and sprite are compared ignoring case, cost exactly: ("ID_A","Icon",50) equals
        // ("id_a","icon",50) but not ("ID_A","Icon",25).
        return string.Compare(cb1.Name, cb2.Name, true) == 0 &&
            string.Compare(cb1.SpriteName, cb2.SpriteName, true) == 0 &&
            cb1.Cost == cb2.Cost;
    }
    public static bool operator !=(ConsumableData cb1, ConsumableData cb2)
    {
        // Defined through ==, so both operators always agree.
        return !(cb1 == cb2);
    }
}
