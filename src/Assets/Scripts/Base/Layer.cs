using UnityEngine;

/// <summary>
/// Convenience class for accessing named layers as integers.
/// All property values are cached on application startup to reduce lookups.
/// </summary>
public class Layer
{
    /// <summary>
    /// Values are layer indices, not bit masks. A physics or camera mask needs 1 &lt;&lt; index, so
    /// Target at 11 gives 2048.
    /// </summary>
    private static int default_ = 0;
    
    /// <summary>
    /// Each number must equal the slot of the same name in the project's layer settings, or objects
    /// land on the wrong layer. Unity has slots 0 to 31, so Portal at 31 is the last one available.
    /// </summary>
    private static int player_ascending_ = 8;
    private static int player_descending_ = 9;
    private static int firework_ = 10;
    private static int target_ = 11;
    private static int hazard_ = 12;
    private static int collectible_ = 13;
    private static int booster_ = 14;
    private static int cloud_ = 15;
    private static int finale_target_ = 16;
    private static int gui_ = 17;
    private static int mortar_ = 18;
    private static int foxfire_collectible_ = 19;
    private static int playerModel = 20;
    private static int tornado = 21;
    private static int cutscene_ = 22;
    /// <summary>
    /// No name here maps to index 23.
    /// </summary>
    private static int leaf_ = 24;
    private static int explosion_ = 25;
    /// <summary>
    /// These are read directly as fields rather than through a getter; callers get the same int
    /// either way.
    /// </summary>
    public  static readonly int Tank = 26;
    public  static readonly int Hidden = 27;
    public  static readonly int Skydome = 28;
    public  static readonly int Pulsewave = 29;
    public  static readonly int Loading = 30;
    public static readonly int Portal = 31;

    /// <summary>
    /// The layer used by an object by default.
    /// </summary>
    public static int Default
    {
        // Unity places new objects on layer 0, so this matches an object that was never assigned a
        // layer.
        get
        {
            return Layer.default_;
        }
    }

    /// <summary>
    /// The layer for PlayerControllerLayered
    /// </summary>
    public static int PlayerAscending
    {
        get
        {
            return Layer.player_ascending_;
        }
    }

    /// <summary>
    /// The layer for PlayerControllerLayered
    /// </summary>
    public static int PlayerDescending
    {
        get
        {
            return Layer.player_descending_;
        }
    }

    /// <summary>
    /// The layer for fireworks.
    /// </summary>
    public static int Firework
    {
        get
        {
            return Layer.firework_;
        }
    }

    /// <summary>
    /// The layer for targets.
    /// </summary>
    public static int Target
    {
        get
        {
            return Layer.target_;
        }
    }

    /// <summary>
    /// The layer for hazards.
    /// </summary>
    public static int Hazard
    {
        get
        {
            return Layer.hazard_;
        }
    }


    /// <summary>
    /// The layer for collectibles.
    /// </summary>
    public static int Collectible
    {
        get
        {
            return Layer.collectible_;
        }
    }

    /// <summary>
    /// The layer for boosters
    /// </summary>
    public static int Booster
    {
        get
        {
            return Layer.booster_;
        }
    }

    /// <summary>
    /// The layer for cloud entities.
    /// </summary>
    public static int Cloud
    {
        get
        {
            return Layer.cloud_;
        }
    }

	public static int FinaleTarget
	{
		get
		{
			return Layer.finale_target_;
		}
	}

    public static int Gui
    {
        get
        {
            return Layer.gui_;
        }
    }

    public static int Mortar
    {
        get
        {
            return Layer.mortar_;
        }
    }

	public static int FoxfireCollectible
	{
		get
		{
			return Layer.foxfire_collectible_;
		}
	}

    public static int PlayerModel
    {
        get
        {
            return Layer.playerModel;
        }
    }

    public static int Tornado
    {
        get
        {
            return Layer.tornado;
        }
    }
	public static int Cutscene
	{
		get
		{
			return Layer.cutscene_;
		}
	}

    public static int Leaf
    {
        get
        {
            return Layer.leaf_;
        }
    }

    public static int Explosion
    {
        get
        {
            return Layer.explosion_;
        }
    }
}
