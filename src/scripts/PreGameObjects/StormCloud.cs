using UnityEngine;

/// <summary>
/// Storm Cloud pre-game object for cloud classes
/// </summary>
[ExecuteInEditMode]
public class StormCloud : Cloud
{
    #region Members
    // Duration stormcloud status should last
    public float shock_duration = 1.5f;
    #endregion

    #region Unity functions

    /// <summary>
    /// Override to build from the main package
    /// </summary>
    protected override void autoBuild()
    {
        base.autoBuild();
    }

    /// <summary>
    /// Initialize
    /// </summary>
    protected override void doStart()
    {
        base.doStart();
    }

    #endregion

    #region Virtual functions overrides
    /// <summary>
    /// shocks player if the player touches storm cloud
    /// </summary>
    /// <param name="pc"></param>
    protected override void handlePlayerCollision(PlayerCharacter pc)
    {
        pc.applyStatusEffect(PlayerCharacter.Status.SHOCKED, shock_duration);
    }

    /// <summary>
    /// debug msg
    /// </summary>
    /// <param name="entering_object"></param>
    protected override void doOnTriggerEnter(Collider entering_object)
    {
        Debug.Log("Entered Storm Cloud");
    }

    /// <summary>
    /// Update cloud
    /// </summary>
    protected override void doUpdate()
    {
        base.doUpdate();
    }
    #endregion
}
