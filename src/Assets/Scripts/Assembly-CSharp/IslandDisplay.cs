/*
 * Builds a menu scene of islands spaced evenly on a ring, a perspective camera that orbits them,
 * and a shared land-sky backdrop that follows the selected island. Create makes the host object
 * off screen, and Start then loads the backdrop plus either one island or one island per unlocked
 * world. DoMoveIslandCamera swings the camera around the ring's centre to a new page with an eased
 * coroutine. When that move ends, the hemisphere is reattached to the new island and the slow idle
 * orbit may restart. Start reads SingleWorldIndex, MaxIndices and StartingPage, so these must be
 * set before it runs.
 */
using UnityEngine;
using System.Collections;

public class IslandDisplay : MonoBehaviour
{
	/// <summary>
	/// Radius of the island ring, measured from this object's position.
	/// </summary>
	private const float ISLAND_SPACING = 1000f;

	public readonly Quaternion INITIAL_ROTATION = Quaternion.Euler(new Vector3(30, 0, 0));
	/// <summary>
	/// Used only by UpdateLandSky when an island slot is null; for page 2 it gives (-3000,0,0) + 2
	/// * (-1000,0,0) = (-5000,0,0).
	/// </summary>
	public readonly Vector3 INITIAL_ISLAND_POS = new Vector3(-3000f, 0, 0);
	public readonly Vector3 ISLAND_DIST = new Vector3(-1000f, 0, 0);
	/// <summary>
	/// Offset from an island to the camera's start point, which places the camera above and behind
	/// the island.
	/// </summary>
	public readonly Vector3 ISLAND_CAM_OFFSET = new Vector3(0f, 160f, -240f);

	private int m_StartingPage;
	public int StartingPage {
		get { return m_StartingPage; }
		// Before Start has loaded the land sky, only the field is stored; Start then applies it.
		set {
			if (m_StartingPage != value) {
				if (m_LandSky != null) {
					m_LandSky.WorldIndex = value;
				}
				m_StartingPage = value;
			}
		}
	}
	
	private float m_CameraDepth;
	public float CameraDepth {
		get { return m_CameraDepth; }
		set { 
			m_CameraDepth = value;
			if (m_IslandCam != null) {
				m_IslandCam.depth = m_CameraDepth;
			}
		}
	}
	
	private bool m_StopMovingCam = false;
	public bool StopMovingCam {
		get { return m_StopMovingCam; }
		set { m_StopMovingCam = value; }
	}
	
	private float m_TransitionTime = 0.625f;
	public float TransitionTime {
		get { return m_TransitionTime; }
		set { m_TransitionTime = value; }
	}
	
	/// <summary>
	/// A value of -1 makes Start use the number of unlocked worlds plus one.
	/// </summary>
	private int m_MaxIndices = -1;
	public int MaxIndices {
		get { return m_MaxIndices; }
		set { m_MaxIndices = value; }
	}
	
	private int m_SingleWorldIndex = -1;
	private bool m_ShowSingleIslandOnly = false;
	/// <summary>
	/// Setting any value switches Start to the single-island layout, and nothing resets the flag.
	/// </summary>
	public int SingleWorldIndex {
		get { return m_SingleWorldIndex; }
		set {
			m_SingleWorldIndex = value;
			m_ShowSingleIslandOnly = true;
		}
	}
	
	private float m_RotationSpeedFactor = 1f;
	public float RotationSpeedFactor {
		get { return m_RotationSpeedFactor; }
		set { m_RotationSpeedFactor = value; }
	}
	
	private int m_CurrentPage;
	private int m_PrevPage = -1;
	private float m_AngleOffset = 0;
	
	private Camera m_IslandCam;
	private GameObject[] m_IslandPrefabs;
	private LandSkyController m_LandSky;
	private bool m_StopRotatingCam = false;
	/// <summary>
	/// Each MoveIslandCamera run takes the next id, so only the newest move performs the final
	/// reattachment.
	/// </summary>
	private int m_MoveId = 0;
	
	public static IslandDisplay Create ()
	{
		GameObject islandDisplayGO = new GameObject("Island Display");
		islandDisplayGO.transform.position = new Vector3(-10000f, 0f, 0f); //Move off screen
		IslandDisplay islandDisplay = islandDisplayGO.AddComponent<IslandDisplay>();
		return islandDisplay;
	}
	
	private void Start ()
	{
		//Create Islands Parent
		GameObject islandParent = new GameObject("Islands");
		islandParent.transform.parent = transform;
		islandParent.transform.localPosition = Vector3.zero;
		
		//Create Island Cam
		GameObject camNode = new GameObject("Island Camera");
		camNode.transform.parent = transform;
		camNode.transform.localRotation = INITIAL_ROTATION;
		camNode.AddComponent(typeof(Camera));
		m_IslandCam = camNode.camera;
		// Clearing only depth draws the islands over whatever lower-depth cameras have already
		// rendered.
		m_IslandCam.clearFlags = CameraClearFlags.Depth;
		m_IslandCam.orthographic = false;
		m_IslandCam.fov = 60;
		m_IslandCam.depth = m_CameraDepth;
		m_IslandCam.near = 5;
		m_IslandCam.far = 800;
		
		//Create LandSky
		GameObject landSkyGO = null;
		if (RuntimeLoad.AsGameObject("LandSky", out landSkyGO, true)) {
			m_LandSky = landSkyGO.GetComponent(typeof(LandSkyController)) as LandSkyController;
			m_LandSky.transform.parent = transform;
			m_LandSky.transform.position = INITIAL_ISLAND_POS;
			m_LandSky.StartScale = Vector3.one * 0.25f;
			// The hazard plane sits at the display's origin; the hemisphere rides on the camera
			// until it is attached to an island below.
			m_LandSky.HazardPlaneNode.transform.parent = transform;
			m_LandSky.HazardPlaneNode.transform.localPosition = Vector3.zero;
			m_LandSky.HemisphereNode.transform.parent = m_IslandCam.transform;
			m_LandSky.HemisphereNode.transform.localPosition = Vector3.zero;
		}

		// Forcing page 0 and a count of 1 makes the later m_IslandPrefabs[m_StartingPage] lookup
		// hit the only element.
		if (m_ShowSingleIslandOnly) {
			m_StartingPage = 0;
			m_MaxIndices = 1;
			
			m_PrevPage = m_CurrentPage;
			m_CurrentPage = m_StartingPage;
			m_LandSky.WorldIndex = m_SingleWorldIndex;
			GameObject islandGO = null;
			if (RuntimeLoad.AsGameObject(GameData.DummyIslandPrefabPaths[m_SingleWorldIndex], out islandGO, true)) {
				islandGO.transform.parent = islandParent.transform;
				islandGO.transform.localPosition = Vector3.zero;
				CloudScript[] cloudScripts = islandGO.GetComponentsInChildren<CloudScript>();
				foreach (CloudScript cloudScript in cloudScripts) {
					cloudScript.target = m_IslandCam.transform;
				}
			}
			m_IslandPrefabs = new GameObject[]{ islandGO };
		} else {
			if (m_MaxIndices < 0) {
				m_MaxIndices = GameManager.instance.GlobalGameData.MaxWorldsUnlocked+1;
			}
			
			m_IslandPrefabs = new GameObject[m_MaxIndices];
			m_LandSky.WorldIndex = m_StartingPage;
			m_PrevPage = m_CurrentPage;
			m_CurrentPage = m_StartingPage;
			// With 4 islands the step is 90 degrees, so island 1 sits at Euler(0,90,0) * forward *
			// 1000 = (1000,0,0) from the origin.
			m_AngleOffset = 360f / m_IslandPrefabs.Length;
			for (int i = 0; i < m_IslandPrefabs.Length; i++) {
				GameObject islandGO = null;
				// An island that fails to load leaves a null slot in the array.
				if (RuntimeLoad.AsGameObject(GameData.DummyIslandPrefabPaths[i], out islandGO, true, islandParent.transform)) {
					Quaternion angle = Quaternion.Euler(0f, m_AngleOffset * i, 0f);
					islandGO.transform.position = transform.position + angle * Vector3.forward * ISLAND_SPACING;
					m_IslandPrefabs[i] = islandGO;
				}
			}
		}
		
		m_IslandCam.transform.position = GetStartingCameraPosition(m_StartingPage);
		m_LandSky.HemisphereNode.transform.parent = m_IslandPrefabs[m_StartingPage].transform;
		m_LandSky.HemisphereNode.transform.localPosition = Vector3.zero;
		UpdateLandSky(m_StartingPage);
		
		if (GameManager.rotateMenuCamera) {
			StartCoroutine(RotateIslandCamera(m_StartingPage, 1));
		}
	}
	
	/// <summary>
	/// Pages past the end of the array return Vector3.zero instead of an island position.
	/// </summary>
	public Vector3 GetStartingCameraPosition (int page)
	{
		if (page < m_IslandPrefabs.Length) {
			return m_IslandPrefabs[page].transform.position + ISLAND_CAM_OFFSET;
		} else {
			return Vector3.zero;
		}
	}
	
	private void UpdateLandSky (int page)
	{
		if (m_IslandPrefabs[page] != null) {
			m_LandSky.transform.position = m_IslandPrefabs[page].transform.position;
		} else {
			m_LandSky.transform.position = INITIAL_ISLAND_POS + ((float)page * ISLAND_DIST);
		}
	}
	
	/// <summary>
	/// Orbits the camera around the island, whose position is recovered by subtracting the camera
	/// offset, at 15 degrees per second times the speed factor. A negative direction reverses the
	/// spin. The orbit runs until m_StopRotatingCam is set.
	/// </summary>
	private IEnumerator RotateIslandCamera (int page, int direction)
	{
		m_StopRotatingCam = false;
		Vector3 aroundPos = GetStartingCameraPosition(page) - ISLAND_CAM_OFFSET;
		Vector3 upAxis = (direction >= 0) ? Vector3.up : Vector3.down;
		while (!m_StopRotatingCam) {
			m_IslandCam.transform.RotateAround(aroundPos, upAxis, m_RotationSpeedFactor*(Time.deltaTime * 15));
			yield return null;
		}
	}
	
	/// <summary>
	/// Rotates the camera about the ring centre by the signed XZ angle between the previous and
	/// current islands. Each frame adds angleDiff times the change in smoothstep, so the increments
	/// sum to angleDiff. With the default time of 0.625 the rate is 1.6, and the move takes about
	/// 0.625 seconds.
	/// </summary>
	private IEnumerator MoveIslandCamera (GameObject currentHazard, int page, float time, int direction)
	{
		int moveId = ++m_MoveId;
		m_StopMovingCam = false;
		float step = 0;
		float rate = 1f/time;
		float smoothStep = 0;
		float lastStep = 0;
		
		m_LandSky.HemisphereNode.transform.parent = m_IslandCam.transform;
		m_LandSky.HemisphereNode.transform.localPosition = Vector3.zero;
		Vector3 prev = m_IslandPrefabs[m_PrevPage].transform.position - transform.position;
		Vector3 next = m_IslandPrefabs[m_CurrentPage].transform.position - transform.position;
		float angleDiff = Util.SignedAngle(prev, next, Util.Axis.XZ);
		while (step < 1) {
			if (m_StopMovingCam) {
				break;
			}
			step += Time.deltaTime * rate;
			smoothStep = MathS.SmoothStep(0, 1, step);
			m_IslandCam.transform.RotateAround(transform.position, Vector3.up, angleDiff*(smoothStep - lastStep));
			lastStep = smoothStep;
			yield return null;
		}
		if (step > 1) {
			m_IslandCam.transform.RotateAround(transform.position, Vector3.up, 1f - lastStep);	
		}
		// A newer move has started, so this one leaves the hemisphere and idle orbit to it.
		if (moveId != m_MoveId) {
			yield break;
		}
		
		m_LandSky.HemisphereNode.transform.parent = m_IslandPrefabs[page].transform;
		m_LandSky.HemisphereNode.transform.localPosition = Vector3.zero;
		
		UpdateLandSky(page);
		if (GameManager.rotateMenuCamera) {
			StartCoroutine(RotateIslandCamera(page, direction));
		}
	}
	
	/// <summary>
	/// Passing direction 0 makes the idle orbit use the up axis. The coroutine's synchronous first
	/// step parents the hemisphere to the camera, and the lines below immediately move it onto the
	/// target island for the whole transition.
	/// </summary>
	public void DoMoveIslandCamera (int page)
	{
		DoMoveIslandCamera(page, 0);
		if (page < m_MaxIndices) {
			m_LandSky.HemisphereNode.transform.parent = m_IslandPrefabs[page].transform;
			m_LandSky.HemisphereNode.transform.localPosition = Vector3.zero;
		}
	}
	
	public void DoMoveIslandCamera (int page, int direction)
	{
		// Pages at or beyond MaxIndices are ignored.
		if (page < m_MaxIndices) {
			m_PrevPage = m_CurrentPage;
			m_CurrentPage = page;
			UpdateLandSky(page);
			// The running idle orbit notices this flag on its next frame and ends.
			m_StopRotatingCam = true;
			m_LandSky.WorldIndex = page;
			m_LandSky.ShouldRotateWorld = false;
			m_LandSky.TryRotateCloudsphere();
			StartCoroutine(MoveIslandCamera(null, page, m_TransitionTime, direction));
		}
	}
}
