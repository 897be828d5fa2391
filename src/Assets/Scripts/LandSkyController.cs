/*
 * Chooses and drives the background for a world index. Indices that GetDomeType maps to
 * DOUBLE_HEMISPHERE show two hemisphere domes and a hazard plane, while the S4 and S5 types hide
 * those and show one sphere instead. Awake caches transforms; Start sets scales by whether a stage
 * is current, then Build captures the hazard plane's default tiling before SetMaterials loads
 * materials. The WorldIndex setter reruns SetMaterials whenever the index changes. MorphToFit and
 * SetStartScaleFactor later move and rescale these pieces, and TryRotateCloudsphere starts a
 * coroutine that spins the active sphere.
 */
using System.Collections;
using UnityEngine;

public class LandSkyController : GenericPauseListener
{
    /// <summary>
    /// The classification returned by GetDomeType; UNKNOWN covers any index outside 0 to 6.
    /// </summary>
    public enum DomeVariantType
    {
        DOUBLE_HEMISPHERE = 0,
        S4_457V_768T,
        S5_470V_768T,
        UNKNOWN
    }
	
	private const string SKYDOME_MAT_WORLD1 = "skybox01";
	private const string SKYDOME_MAT_WORLD2 = "skybox02";
	private const string SKYDOME_MAT_WORLD3 = "skybox03";
    private const string SKYDOME_MAT_WORLD4 = "skybox04";
    private const string SKYDOME_MAT_WORLD5 = "skybox05";
    private const string SKYDOME_MAT_WORLD6 = "skybox06";
    private const string SKYDOME_MAT_WORLD7 = "skybox07";
	
	private const string HAZARD_MAT_WORLD1 = "Materials/hazard01";
	private const string HAZARD_MAT_WORLD2 = "Materials/hazard02";
	private const string HAZARD_MAT_WORLD3 = "Materials/hazard03";
    private const string HAZARD_MAT_WORLD6 = "Materials/hazard06";

	/// <summary>
	/// World indices are zero-based against the material suffixes: index 0 loads skybox01 and
	/// hazard01, index 2 loads skybox03 and index 5 loads skybox06. Index 6 has no named constant
	/// and appears as a literal.
	/// </summary>
	public const int COMMON_WORLD_1_3_MAX_INDEX = 2;
    public const int WORLD_4_INDEX = 3;
    public const int WORLD_5_INDEX = 4;
    public const int WORLD_6_INDEX = 5;

	/// <summary>
	/// The hazard plane's base x and z scale. SetStartScaleFactor multiplies both by the plane
	/// factor and leaves y at 1, so a factor of 2 gives (850, 1, 850).
	/// </summary>
	private const float DEFAULT_HAZARD_X_SCALE = 425f;
	private const float DEFAULT_HAZARD_Y_SCALE = 1f;
	private const float DEFAULT_HAZARD_Z_SCALE = 425f;
    private const float HAZARD_SCALE = 160f;

    private const float HEMISPHERE_WIDTH = 425f;
    private const float HEMISPHERE_HEIGHT = 255f;
	
	public static readonly float HEMISPHERE_SCALE_XZ = 4250f;
	public static readonly float HEMISPHERE_SCALE = 2500f;
	public static readonly float NON_DBLHEMI_SCALE = 22.5f;

    /// <summary>
    /// Changing this through WorldIndex reloads materials, and SetMaterials may itself overwrite it
    /// from a stage's forced sky material name.
    /// </summary>
    private int m_WorldIndex = 0;
    private Transform m_Transform;
	/// <summary>
	/// Hazard UV scroll speeds, picked by world index clamped to 0..3, so index 5 uses the last
	/// entry.
	/// </summary>
	private readonly Vector2[] UV_SCROLL_VALUES = new Vector2[] { new Vector2(0.017f, 0.017f), new Vector2(0.2f, 0.2f), new Vector2(0.1f, 0.1f), new Vector2(0.1f, 0.1f) };

    public GameObject m_tHemisphere;
    private Transform m_tHemisphereT;
    public GameObject m_bHemisphere;
    private Transform m_bHemisphereT;
    public GameObject m_S4Sphere;
    private Transform m_S4SphereT;
    public GameObject m_S5Sphere;
    private Transform m_S5SphereT;

    public uvScroll m_HazardUVScroller;
    public GameObject m_HazardPlane;
    private Transform m_HazardPlaneT;

    public GameObject HazardPlaneNode;
    public GameObject HemisphereNode;

    /// <summary>
    /// Returns an axis only for non-hemisphere types. Indices 3 and 4 give forward, and index 6
    /// gives a fresh random unit vector on each call because its random flag is set. Hemisphere
    /// indices get zero, and so do UNKNOWN indices, which pass the type check but match no case.
    /// </summary>
    public Vector3 GetWorldSpinAxis(int wIndex)
    {
        if (GetDomeType(wIndex) != LandSkyController.DomeVariantType.DOUBLE_HEMISPHERE)
        {
            switch (wIndex)
            {
                case WORLD_4_INDEX:
                    if (WORLD_RANDOM_SPIN_AXIS[0])
                    {
                        return UnityEngine.Random.onUnitSphere;
                    }
                    else
                    {
                        return WORLD_SPIN_AXIS[0];
                    }
                case WORLD_5_INDEX:
                    if (WORLD_RANDOM_SPIN_AXIS[1])
                    {
                        return UnityEngine.Random.onUnitSphere;
                    }
                    else
                    {
                        return WORLD_SPIN_AXIS[1];
                    }
                case 6:
                    if (WORLD_RANDOM_SPIN_AXIS[2])
                    {
                        return UnityEngine.Random.onUnitSphere;
                    }
                    else
                    {
                        return WORLD_SPIN_AXIS[2];
                    }
            }
        }

        return Vector3.zero;
    }
    /// <summary>
    /// Fixed axes and random flags, both ordered by index 3, 4, 6.
    /// </summary>
    private readonly Vector3[] WORLD_SPIN_AXIS = new Vector3[] { Vector3.forward, // 4 z
                                                                 Vector3.forward, // 5 z
                                                                 Vector3.forward };// 6 z
    private readonly bool[] WORLD_RANDOM_SPIN_AXIS = new bool[]{ false, false,  true };

    /// <summary>
    /// Uses the same index mapping as GetWorldSpinAxis: 3 gives 0.02, 4 gives 0.1, 6 gives 0.04,
    /// and anything else gives 0.
    /// </summary>
    public float GetWorldSpinRate(int wIndex)
    {
        if (GetDomeType(wIndex) != LandSkyController.DomeVariantType.DOUBLE_HEMISPHERE)
        {
            switch (wIndex)
            {
                case WORLD_4_INDEX:
                    return WORLD_SPIN_RATES[0];
                case WORLD_5_INDEX:
                    return WORLD_SPIN_RATES[1];
                case 6:
                    return WORLD_SPIN_RATES[2];
            }
        }

        return 0f;
    }
    readonly float[] WORLD_SPIN_RATES = new float[] { 0.02f,
							                           0.1f,
							                           0.04f };

    /// <summary>
    /// Indices 0, 1, 2 and 5 map to the hemisphere pair, 3 to the S4 sphere, and 4 and 6 to the S5
    /// sphere. Negative indices and anything above 6 are UNKNOWN.
    /// </summary>
    public DomeVariantType GetDomeType(int wIndex)
    {
	    if(( wIndex >= 0 && wIndex < LandSkyController.WORLD_4_INDEX) ||
	       wIndex == LandSkyController.WORLD_6_INDEX ) {
		    return DomeVariantType.DOUBLE_HEMISPHERE;
	    } else if( wIndex == LandSkyController.WORLD_4_INDEX ) {
		    return DomeVariantType.S4_457V_768T;
	    } else if( wIndex == LandSkyController.WORLD_5_INDEX ||
                   wIndex == 6 ) {
		    return DomeVariantType.S5_470V_768T;
	    }
	    return DomeVariantType.UNKNOWN;
    }
    
    public int WorldIndex
    {
	    get
	    {
		    return m_WorldIndex;
	    }
	    set
	    {
            // Skipping equal values avoids reloading materials when the index is reassigned
            // unchanged.
            if (m_WorldIndex != value)
            {
                m_WorldIndex = value;
                SetMaterials();
            }
	    }
    }
    
    public Transform HazardPlaneT
    {
	    get
	    {
		    return m_HazardPlaneT;
	    }
	    set
	    {
		    m_HazardPlaneT = value;
	    }
    }

    /// <summary>
    /// Moves both hemispheres to the given point flattened onto y = 0. A hemisphere whose transform
    /// was not cached in Awake is skipped.
    /// </summary>
    public void CenterHemispheresAt(Vector3 center)
    {
	    Vector3 position = center;
	    position.y = 0f;

	    if(m_bHemisphereT != null){
		    m_bHemisphereT.position = position;
	    }
	    if(m_tHemisphereT != null){
		    m_tHemisphereT.position = position;
	    }	
    }

    public Vector3 DefaultScale
    {
	    get
	    {
		    return m_DefaultScale;
	    }
    }

    /// <summary>
    /// Clearing the flag first makes OnPause see a change even when already paused, so the
    /// scroller, emitters and animations are paused again.
    /// </summary>
    public void ForcePause()
    {
        m_Paused = false;
        this.OnPause(true);
    }

    /// <summary>
    /// The scroller is told only on a real change; base.OnPause then rechecks the flag and records
    /// the new status.
    /// </summary>
    public override void OnPause(bool pStatus)
    {
	    if(m_Paused != pStatus)
	    {
		    if(m_HazardUVScroller != null){
			    m_HazardUVScroller.OnPause(pStatus);
		    }
		
		    base.OnPause(pStatus);			
	    }
    }

    readonly Vector3 m_DefaultScale = Vector3.one;
    private Vector2 m_DefaultUVTiling = Vector2.one;
    private Vector3 m_StartScale = Vector3.one;
    private float m_PlaneScaleFactor = 1f;
    private float m_DomeScaleFactor = 1f;
    private Vector3 m_DomeSize = Vector3.one;
    private Vector3 m_PlaneSize = Vector3.one;

    public Vector3 StartScale
    {
        get
        {
            return m_StartScale;
        }
        set
        {
            m_StartScale = value;
        }
    }

    public float PlaneScaleFactor
    {
        get
        {
            return m_PlaneScaleFactor;
        }
    }

    public float DomeScaleFactor
    {
        get
        {
            return m_DomeScaleFactor;
        }
    }

    /// <summary>
    /// Each part is rescaled only when its factor changed. The plane's tiling becomes
    /// m_DefaultUVTiling times the factor, so Build must already have captured that tiling. The
    /// dome factor changes only the bottom hemisphere's x and y and keeps its z. There are no null
    /// checks, so the hazard plane and bottom hemisphere must be assigned.
    /// </summary>
    public void SetStartScaleFactor(float planeScale, float domeScale)
    {
        if (m_PlaneScaleFactor != planeScale)
        {
            m_HazardPlaneT.localScale = new Vector3(DEFAULT_HAZARD_X_SCALE * planeScale, DEFAULT_HAZARD_Y_SCALE, DEFAULT_HAZARD_Z_SCALE * planeScale);
            m_HazardPlane.renderer.material.mainTextureScale = m_DefaultUVTiling * planeScale;
            m_PlaneScaleFactor = planeScale;
        }

        if (m_DomeScaleFactor != domeScale)
        {
            m_bHemisphereT.localScale = new Vector3(domeScale, domeScale, m_bHemisphereT.localScale.z);
            m_DomeScaleFactor = domeScale;
        }
    }

    public Vector3 DomeSize
    {
        get
        {
            return m_DomeSize;
        }
    }

    public Vector3 PlaneSize
    {
        get
        {
            return m_PlaneSize;
        }
    }

    /// <summary>
    /// Does nothing before Awake has cached the transform. Hemisphere worlds move the whole
    /// controller to the point at y = 0, while other worlds move only the active sphere, to the
    /// exact point.
    /// </summary>
    public void MorphToFit(Vector3 center)
    {
	    if( m_Transform == null ) {
		    return;
	    }

        if (GetDomeType(m_WorldIndex) == DomeVariantType.DOUBLE_HEMISPHERE)
	    {
		    Vector3 position = center;
		    position.y = 0f;
		    m_Transform.position = position;
	    }
        else
	    {
		    CurrentBGSphere.position = center;
	    }
	    
	    // The domes are re-centred only while the main camera is at or above y = 0.
	    if(Camera.mainCamera != null)
	    {
		    if( Camera.mainCamera.transform.position.y >= 0f ) {
			    MorphDomeToFit(center);
		    }
	    }
    }

    /// <summary>
    /// Returns null for hemisphere and UNKNOWN indices.
    /// </summary>
    private Transform CurrentBGSphere
    {
	    get
	    {
            if (GetDomeType(m_WorldIndex) == LandSkyController.DomeVariantType.S4_457V_768T)
		    {
			    return m_S4SphereT;
		    }
		    else if(GetDomeType(m_WorldIndex) == LandSkyController.DomeVariantType.S5_470V_768T)
		    {
			    return m_S5SphereT;
		    }
		
		    return null;
	    }
    }

    /// <summary>
    /// Applies only to hemisphere worlds with both hemispheres cached. The domes sit 185 units
    /// below the centre, floored at 0: a centre y of 300 gives 115, and a centre y of 100 gives 0.
    /// </summary>
    private void MorphDomeToFit(Vector3 center)
    {
	    if(GetDomeType(m_WorldIndex) == LandSkyController.DomeVariantType.DOUBLE_HEMISPHERE && 
		    m_bHemisphereT != null && 
		    m_tHemisphereT != null)
	    {
		    Vector3 position = center;
		    position.y = center.y > 185f ? center.y - 185f : 0f;
		    m_bHemisphereT.position = position;
		    m_tHemisphereT.position = position;
	    }
    }

    /// <summary>
    /// Caches transforms of assigned objects only. Unassigned ones stay null, and the methods that
    /// check for null skip them.
    /// </summary>
    private void Awake()
    {
	    m_Transform = transform;
	    if(m_bHemisphere != null)
	    {
		    m_bHemisphereT = m_bHemisphere.transform;
	    }
	    if(m_tHemisphere != null)
	    {
		    m_tHemisphereT = m_tHemisphere.transform;
	    }
	    if(m_HazardPlane != null)
	    {
		    m_HazardPlaneT = m_HazardPlane.transform;
	    }
	    if(m_S4Sphere != null)
	    {
		    m_S4SphereT = m_S4Sphere.transform;
	    }
	    if(m_S5Sphere != null)
	    {
		    m_S5SphereT = m_S5Sphere.transform;
	    }
    }

    /// <summary>
    /// The scale depends on whether GameManager has a current stage: 0.35 for the hemispheres and
    /// 10 for the spheres with a stage, 0.2 and 6 without one. All four objects must be assigned.
    /// </summary>
    protected override void Start()
    {
	    base.Start();

	    if(GameManager.instance.current_stage != null){
		    m_bHemisphereT.localScale = new Vector3(0.35f, 0.35f, 0.35f);
		    m_tHemisphereT.localScale = new Vector3(0.35f, 0.35f, 0.35f);
		    m_S4SphereT.localScale = new Vector3(10f, 10f, 10f);
		    m_S5SphereT.localScale = new Vector3(10f, 10f, 10f);
	    } else {
		    m_bHemisphereT.localScale = new Vector3(0.2f, 0.2f, 0.2f);
		    m_tHemisphereT.localScale = new Vector3(0.2f, 0.2f, 0.2f);
		    m_S4SphereT.localScale = new Vector3(6f, 6f, 6f);
		    m_S5SphereT.localScale = new Vector3(6f, 6f, 6f);
	    }
	    Build();
    }

    /// <summary>
    /// Reads the hazard plane's starting tiling before anything rescales it, finds its uvScroll if
    /// none was assigned, then loads materials.
    /// </summary>
    private void Build()
    {
	    if(m_HazardPlane != null)
	    {
		    m_DefaultUVTiling = m_HazardPlane.renderer.material.mainTextureScale;
		
		    if(m_HazardUVScroller == null)
		    {
			    m_HazardUVScroller = (uvScroll) m_HazardPlane.GetComponent(typeof(uvScroll));
		    }
	    }
    
	    SetMaterials();
    }
    
    private void SetMaterials()
    {
	    Material skyDomeMat = null;
		
	    if(GameManager.instance.current_stage &&
		    GameManager.instance.current_stage.m_ForcedSkyMaterial)
	    {
		    // Takes the last two characters of the forced material's name as a one-based world
		    // number, so a name ending in 05 gives index 4. If they don't parse, the current index
		    // stays.
		    string wIndexStr = GameManager.instance.current_stage.m_ForcedSkyMaterial.name.Substring(GameManager.instance.current_stage.m_ForcedSkyMaterial.name.Length-2, 2);
		    int wIndex = 0;
		    if( int.TryParse( wIndexStr, out wIndex )) {
			    m_WorldIndex = wIndex-1;
		    }
	    }

	    // Hemisphere worlds show both hemispheres and the hazard plane and hide both spheres.
	    if(GetDomeType(m_WorldIndex) == DomeVariantType.DOUBLE_HEMISPHERE)
	    {
		    m_tHemisphere.SetActiveRecursively(true);
		    m_bHemisphere.SetActiveRecursively(true);
		    m_S4Sphere.SetActiveRecursively(false);
		    m_S5Sphere.SetActiveRecursively(false);
		
		    // Get Sky Dome
		    if( GameManager.instance.current_stage &&
			    GameManager.instance.current_stage.m_ForcedSkyMaterial) {
			    skyDomeMat = GameManager.instance.current_stage.m_ForcedSkyMaterial;
		    } else {
			    switch(m_WorldIndex){
			    case LandSkyController.WORLD_6_INDEX:
				    RuntimeLoad.AsMaterial( "Materials/" + SKYDOME_MAT_WORLD6, out skyDomeMat, false ); 
				    break;
			    case LandSkyController.COMMON_WORLD_1_3_MAX_INDEX:
				    RuntimeLoad.AsMaterial( "Materials/" + SKYDOME_MAT_WORLD3, out skyDomeMat, false ); 
				    break;
			    case 1:
				    RuntimeLoad.AsMaterial( "Materials/" + SKYDOME_MAT_WORLD2, out skyDomeMat, false ); 
				    break;
			    case 0:
				    RuntimeLoad.AsMaterial( "Materials/" + SKYDOME_MAT_WORLD1, out skyDomeMat, false );
				    break;
			    }
		    }

		    if( m_tHemisphere.renderer != null ){
			    m_tHemisphere.renderer.material = skyDomeMat;
		    }
		    if( m_bHemisphere.renderer != null ){
			    m_bHemisphere.renderer.material = skyDomeMat;
		    }
		
		    // Only world index 1 sets a fixed top-hemisphere rotation. Other indices leave the
		    // rotation as it is, including this one if it was set by an earlier switch.
		    if( m_WorldIndex == 1 ){
			    m_tHemisphereT.localRotation = Quaternion.Euler( 270, 270, 0 );			
		    }
		
		    m_HazardPlane.SetActiveRecursively(true);
		    Material material = null;
		
		    switch(m_WorldIndex){
		    case LandSkyController.WORLD_6_INDEX:
			    RuntimeLoad.AsMaterial( HAZARD_MAT_WORLD6, out material, false );  
			    break;
		    case LandSkyController.COMMON_WORLD_1_3_MAX_INDEX:
			    RuntimeLoad.AsMaterial( HAZARD_MAT_WORLD3, out material, false );
			    break;
		    case 1:
			    RuntimeLoad.AsMaterial( HAZARD_MAT_WORLD2, out material, false );
			    break;
		    case 0:
			    RuntimeLoad.AsMaterial( HAZARD_MAT_WORLD1, out material, false );
			    break;
		    }
		
		    if(m_HazardPlane.renderer != null){
			    m_HazardPlane.renderer.material = material;
		    }

		    if(m_HazardUVScroller != null){
			    m_HazardUVScroller.scrollSpeed = UV_SCROLL_VALUES[Mathf.Clamp(m_WorldIndex, 0, 3)];
		    }
	    }
	    else	// S4Material
	    {
		    // Sphere worlds hide the hemispheres and the hazard plane. For an UNKNOWN index
		    // neither sphere is toggled, so both keep their previous state.
		    m_tHemisphere.SetActiveRecursively(false);
		    m_bHemisphere.SetActiveRecursively(false);
		    m_HazardPlane.SetActiveRecursively(false);
		
		    // Get Sky Dome
		    if(GetDomeType(m_WorldIndex) == LandSkyController.DomeVariantType.S4_457V_768T)
		    {
			    // The S4 sphere keeps the material it already has; only the S5 sphere gets one
			    // assigned below.
			    m_S4Sphere.SetActiveRecursively(true);
			    m_S5Sphere.SetActiveRecursively(false);
		    }
		    else if(GetDomeType(m_WorldIndex) == LandSkyController.DomeVariantType.S5_470V_768T)
		    {
			    m_S4Sphere.SetActiveRecursively(false);
			    m_S5Sphere.SetActiveRecursively(true);
			
			    if( GameManager.instance.current_stage &&
				    GameManager.instance.current_stage.m_ForcedSkyMaterial) {
				    skyDomeMat = GameManager.instance.current_stage.m_ForcedSkyMaterial;
			    } else {
				    switch(m_WorldIndex){
				    case 6:
					    RuntimeLoad.AsMaterial( "Materials/" + SKYDOME_MAT_WORLD7, out skyDomeMat, false ); 
					    break;
				    case LandSkyController.WORLD_5_INDEX:
					    RuntimeLoad.AsMaterial( "Materials/" + SKYDOME_MAT_WORLD5, out skyDomeMat, false ); 
					    break;
				    }
			    }
			    // The material goes on the first Renderer found on the S5 sphere or its children.
			    m_S5SphereT.GetComponentInChildren<Renderer>().material = skyDomeMat;
		    }
	    }
    }
    
    public bool IsRotatingWorld
    {
	    get
	    {
		    return m_IsRotatingWorld;
	    }
	    set
	    {
		    m_IsRotatingWorld = value;
	    }
    }
    
    public bool ShouldRotateWorld
    {
	    get
	    {
		    return m_ShouldRotateWorld;
	    }
	    set
	    {
		    m_ShouldRotateWorld = value;
	    }
    }

    /// <summary>
    /// Records which sphere to spin and restarts the coroutine; stopping first clears
    /// m_IsRotatingWorld so that DoRotateWorld can start a new run. Hemisphere worlds leave
    /// rotation untouched.
    /// </summary>
    public void TryRotateCloudsphere()	//called by stage when you start
    {
	    m_ShouldRotateS4 = GetDomeType(m_WorldIndex) == LandSkyController.DomeVariantType.S4_457V_768T;
        m_ShouldRotateS5 = GetDomeType(m_WorldIndex) == LandSkyController.DomeVariantType.S5_470V_768T;

        if (m_ShouldRotateS4 || m_ShouldRotateS5)
	    {
		    m_ShouldRotateWorld = true;
		    StopWorldRotation();
		    DoRotateWorld();
	    }
    }

    /// <summary>
    /// The running flag keeps a second coroutine from starting while one is active.
    /// </summary>
    void DoRotateWorld()
    {
	    if(m_ShouldRotateWorld && !m_IsRotatingWorld)
	    {
		    m_IsRotatingWorld = true;
		    StartCoroutine("RotateWorld");
	    }
    }

    void StopWorldRotation()
    {
	    // Stopping by name affects only coroutines started by that same name, which is how
	    // DoRotateWorld starts this one.
	    StopCoroutine("RotateWorld");
	    m_IsRotatingWorld = false;
    }

    /// <summary>
    /// Spins the chosen sphere each frame until ShouldRotateWorld is cleared or the sphere is
    /// deactivated, then clears the running flag. The axis is turned from the sphere's local frame
    /// into world space once at the start, so a random axis for index 6 stays fixed for the whole
    /// run.
    /// </summary>
    IEnumerator RotateWorld()
    {
	    Transform worldSphere = null;

	    if(m_ShouldRotateS4)
	    {
		    worldSphere = m_S4SphereT;
	    }
	    else if(m_ShouldRotateS5)
	    {
		    worldSphere = m_S5SphereT;
	    }

	    Vector3 axis = worldSphere.rotation * GetWorldSpinAxis(m_WorldIndex);
	
	    while(m_ShouldRotateWorld && (worldSphere != null && worldSphere.gameObject.active))
	    {
		    // Multiplying the rate by deltaTime keeps the spin speed independent of frame rate.
		    worldSphere.RotateAround(axis, GetWorldSpinRate(m_WorldIndex) * Time.deltaTime);
		    yield return null;
	    }
	
	    worldSphere = null;
	    m_IsRotatingWorld = false;
    }

    bool m_IsRotatingWorld = false;
    bool m_ShouldRotateWorld = false;
    bool m_ShouldRotateS4 = false;
    bool m_ShouldRotateS5 = false;
}
