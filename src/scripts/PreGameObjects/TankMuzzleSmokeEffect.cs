/*
 * Spawns eight muzzle-smoke emitters around this object in Start and puffs one particle from each
 * whenever Emit is called.
 */
using UnityEngine;

/// <summary>
/// Tank shooting smoke effect
/// </summary>
public class TankMuzzleSmokeEffect : MonoBehaviour
{
    #region Members

    private ParticleEmitter[] emitters = new ParticleEmitter[8];            ///< Emitter reference for smoke

    #endregion

    #region Unity Functions

    /// <summary>
    /// Cache for smoke emitter
    /// </summary>
    private void Start()
    {
        for(int i=0;i<8;i++)
        {
            GameObject smokegroup = null;
            if (RuntimeLoad.AsGameObject("Tanks/Effects/MuzzleSmoke", out smokegroup, true))
            {
                smokegroup.transform.parent = transform;
                smokegroup.transform.localPosition = Vector3.zero;
                // Rotations step by 360/8 = 45 degrees about local Z: i = 0 gives 0, i = 3 gives
                // 135, i = 7 gives 315.
                smokegroup.transform.localRotation = Quaternion.Euler(0, 0, 360 * ((float)i/8.0f));
                emitters[i] = (ParticleEmitter)smokegroup.GetComponent(typeof(ParticleEmitter));
            }
        }
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Fire emitter
    /// </summary>
    public void Emit()
    {
        for(int i=0;i<8;i++)
        {
            // Each call adds exactly one particle per emitter, giving an eight-way ring of puffs.
            emitters[i].Emit(1);
        }
    }

    #endregion
}
