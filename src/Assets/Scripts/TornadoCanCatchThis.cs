using UnityEngine;

/// <summary>
/// On entry a TornadoBooster checks CanBeCaughtByTornado before CanBeLaunchedFromTornado.
/// </summary>
public abstract class TornadoCanCatchThis : MonoBehaviour {

    protected TornadoBooster m_TornadeBooster;

    // called when when we're caught / sucked into the tornado
    public abstract void CaughtByTornado(TornadoBooster tornado);

    // called when we're launched out of the tornado
    public abstract void LaunchedByTornado(TornadoBooster tornado, Vector3 launchVector);

    // whether or not we can be caught by the tornado
    public abstract bool CanBeCaughtByTornado();

    // whether or not we can be launched from the tornado
    public abstract bool CanBeLaunchedFromTornado();
}
