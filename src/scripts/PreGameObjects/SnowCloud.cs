using UnityEngine;

/// <summary>
/// Snow Cloud preview object for clouds
/// </summary>
public class SnowCloud : Cloud
{
    #region Members
    // Duration snowcloud status should last
    public float freeze_duration = 3.0f;
    #endregion

    #region Unity functions

    /// <summary>
    /// do procedural generation
    /// </summary>
    protected override void autoBuild()
    {
        base.autoBuild();
    }

    /// <summary>
    /// Used for initialization
    /// </summary>
    protected override void doStart()
    {
        base.doStart();
    }

    #endregion

    #region Virtual function overrides

    /// <summary>
    /// change effects from snowcloud
    /// </summary>
    /// <param name="pc"></param>
    protected override void handlePlayerCollision(PlayerCharacter pc)
    {
        // Each touch reapplies FROZEN for freeze_duration seconds.
        pc.applyStatusEffect(PlayerCharacter.Status.FROZEN, freeze_duration);
    }

    /// <summary>
    /// Debug message
    /// </summary>
    protected override void doOnTriggerEnter(Collider entering_object)
    {
        // The base version is not called, so entering only logs.
        Debug.Log("Entered Snow Cloud");
    }

    /// <summary>
    /// Use for the default snow cloud's update
    /// </summary>
    protected override void doUpdate()
    {
        base.doUpdate();
    }
    
    #endregion
}
