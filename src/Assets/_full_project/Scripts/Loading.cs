using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Loading : MonoBehaviour {

  public Camera m_LoadingCamera;

  public bool m_bIsInLoading = false;
  public Camera LoadingCamera { get { return m_LoadingCamera; } }
  public bool IsInLoading { get { return m_bIsInLoading; } }

  public AudioListener m_AudioListener = null;

  public GameObject m_LoadingBG;                // bg graphic object
  private Material m_LoadingBGMat;              // bg material

  public TextMesh m_TextMesh;                    // mesh used to add animated dots to the end of the "Loading" text
  public GameObject m_RocketModel;              // rocket graphic object
  public Renderer m_RocketRenderer;             // renderer on the rocket graphic ojbect

  private Rigidbody m_RocketRigidbody;          // rigidbody on the rocket graphic ojbect

  public GameObject m_RocketSparkle;            // sparkly red particle object emitted when rocket launches
  public GameObject m_RocketSmoke;              // sooty black smoke object
  public GameObject m_RocketTrail;

  public Renderer m_RocketSparkleRenderer;      // see m_RocketSparkle above
  public Renderer m_RocketSmokeRenderer;        // see m_RocketSmoke above

  private Material m_RocketMaterial;            // rocket graphic material

  private int m_ColorIndex;                     // index in m_RocketColors for the current rocket graphic color
  private float m_FadeOutPct = 0.0f;

  private bool m_StopDots = false;

  private const float ROCKET_TRAVEL_THRESHOLD_X = -90.0f;      // x position when rocket will cut animation short and move on ( fell offscreen early/too fast )
  private const float COLOR_SHIFT_TIME = 1.0f;                 // secs spent shifting between different colors
  private const float EDITOR_WAIT_TIME = 1.0f;                 // secs spent pausing to wait for debug/profile connect in editor
  private const int MAX_DOTS = 5;                              // limits the loading ani to "....."

  // rocket graphic colors
  private Color [] m_RocketColors = new Color [] { new Color(40.0f / 255.0f, 40.0f / 255.0f, 40.0f / 255.0f, 255.0f / 255.0f),
                                                   new Color(255.0f / 255.0f, 0.0f, 0.0f, 255.0f / 255.0f),
                                                   new Color(0.0f, 0.0f, 254.0f / 255.0f, 255.0f / 255.0f),
                                                   new Color(255.0f / 255.0f, 251.0f / 255.0f, 0.0f, 255.0f / 255.0f),
                                                   new Color(215.0f / 255.0f, 215.0f / 255.0f, 215.0f / 255.0f, 255.0f / 255.0f) };

  // string from StringDB
  private string m_LoadingString = string.Empty;

  /// <summary>
  /// Adding Length before the modulo keeps the result in range and wraps at the end. With 5 colors,
  /// index 4 gives (1 + 4 + 5) % 5 = 0.
  /// </summary>
  public int NextColorIndex { get { return (1 + m_ColorIndex + m_RocketColors.Length) % m_RocketColors.Length; } }
  public float FadeOutPct { get { return m_FadeOutPct; } }

  // Update is called once per frame
  void Update() {
    if (m_RocketModel != null)
      m_RocketModel.transform.Rotate(new Vector3(0, 0, 1), 60 * Time.deltaTime);        // rocket rotation speed in degrees
  }

  // Use this for initialization
  void Start() {
    m_bIsInLoading = true;
    instance = this;

    // EFIGS languages show the text through the TextMesh. All others use the native UI labels,
    // which are cleared and reset here.
    if (StringDB.instance.IsEFIGS()) {
      m_TextMesh.gameObject.SetActiveRecursively(true);
    }
    else {
      NativeExtern.UI_FlushView(0);          // get rid of whatever was in the main menu

      NativeExtern.UI_SetLabelHidden(0, 1, 0);               // show loading message
      NativeExtern.UI_SetLabelText(0, 1, "ID_LOADING");

      NativeExtern.UI_SetLabelHidden(3, 2, 1);               // hide fairly atris screen message
      NativeExtern.UI_SetLabelHidden(3, 3, 1);               // hide fairly atris screen message
      NativeExtern.UI_SetLabelHidden(3, 1, 1);               // hide fairly atris screen message
      NativeExtern.UI_DetachView(2);                         // get rid of fairly atris views if they exist
      NativeExtern.UI_DetachView(4);                         // get rid of fairly atris views if they exist
    }

    GameManager.instance.RegisterAudioListener(m_AudioListener);

    // The rocket is tinted only if the material loads. Otherwise m_RocketMaterial stays null and
    // the rocket keeps its existing material.
    if (RuntimeLoad.AsMaterial(GlobalDefines.WHITE_TARGET_MAT_FILE_NAME, out m_RocketMaterial, true)) {
      m_ColorIndex = UnityEngine.Random.Range(0, m_RocketColors.Length);
      m_RocketMaterial.SetColor("_Color", m_RocketColors[m_ColorIndex]);
      m_RocketRenderer.material = m_RocketMaterial;
    }

    if (m_RocketModel != null) {
      m_RocketModel.transform.localPosition = Vector3.zero;
      m_RocketRigidbody = m_RocketModel.rigidbody;
      // Kinematic holds the rocket in place, unaffected by gravity, until FinishLoad turns physics
      // on to launch it.
      m_RocketRigidbody.isKinematic = true;
    }

    if (m_LoadingBG != null) {
      // Renderer.material returns a per-renderer instance, so fading it later leaves the shared
      // background material untouched.
      m_LoadingBGMat = m_LoadingBG.renderer.material;
    }

    // Depth 10 draws the loading camera over any camera with a lower depth, including those in the
    // level being loaded underneath it.
    m_LoadingCamera.depth = 10;

    // Makes sure an audio listener exists for the whole load. When none is assigned, one is added
    // to the loading camera.
    if (m_AudioListener == null) {
      m_AudioListener = m_LoadingCamera.gameObject.AddComponent<AudioListener>();
    }
    m_LoadingString = StringDB.instance.GetString("ID_LOADING");
    m_RocketTrail.transform.localPosition = Vector3.zero;
    m_RocketSmoke.transform.localPosition = Vector3.zero;
    m_RocketSparkle.transform.localPosition = Vector3.zero;

    if (StringDB.instance.IsEFIGS() && (m_TextMesh != null)) {
      m_TextMesh.renderer.material.SetColor("_Color", Color.white);
      m_TextMesh.text = m_LoadingString;
    }
    
    StartCoroutine(LoadQueuedLevel());

    // This is true only while Start runs. The load coroutine started above keeps running after
    // Start returns.
    m_bIsInLoading = false;
  }

  IEnumerator ChangeColor(float time) {
    Color currentColor = m_RocketColors[m_ColorIndex];

    float rate = 1.0f / time;

    while (this.gameObject != null) {
      Color nextColor = m_RocketColors[NextColorIndex];
      float step = 0.0f;

      while (step < 1.0f) {
        step += Time.deltaTime * rate;
        m_RocketMaterial.SetColor("_Color", Color.Lerp(currentColor, nextColor, MathS.SmoothStep(0.0f, 1.0f, step)));
        yield return null;
      }
      m_RocketMaterial.SetColor("_Color", nextColor);
      currentColor = nextColor;
      m_ColorIndex = NextColorIndex;
      yield return new WaitForSeconds(COLOR_SHIFT_TIME * 3.0f / 4.0f);
    }
  }
  IEnumerator AddLoadingDots() {
    int nDots = 0;
    while (m_TextMesh != null && !m_StopDots) {
      nDots = (nDots + 1 + MAX_DOTS) % MAX_DOTS;
      m_TextMesh.text = m_LoadingString + string.Empty.PadLeft(nDots + 1, '.');
      yield return new WaitForSeconds(0.5f);
    }
  }

  IEnumerator LoadQueuedLevel() {
    // The queued index is cleared as it is read, so it is used once. If it is out of range, the
    // previous level is loaded instead. If neither is valid, async stays null and the wait below
    // ends at once.
    int toIndex = LoadingStore.GetAndAutoClearQueuedIndex();
    AsyncOperation async = null;
    if (toIndex >= 0 && toIndex < Application.levelCount) {
      // The additive load keeps this loading object alive alongside the new level until FinishLoad
      // destroys it.
      async = Application.LoadLevelAdditiveAsync(toIndex);
    }
    else if (LoadingStore.PreviousLevelIndex >= 0 && LoadingStore.PreviousLevelIndex < Application.levelCount) {
      async = Application.LoadLevelAdditiveAsync(LoadingStore.PreviousLevelIndex);
    }

    while (async != null && !async.isDone) yield return null;

    // The listener is removed only after the level has finished loading.
    if (m_AudioListener != null) {
      GameObject.Destroy(m_AudioListener);
    }
    m_AudioListener = null;
    yield return async;
  }

  public void Finish() {
    if (instance != null) {
      m_StopDots = true;
      if (m_TextMesh) m_TextMesh.text = string.Empty;
      // EDITOR_WAIT_TIME doubles as the fade length: rate = 1 / 1.0, so step reaches 1 after about
      // one second of frames.
      StartCoroutine(FinishLoad(EDITOR_WAIT_TIME));
    }
  }

  IEnumerator FinishLoad(float time) {
    // redundant checking cuz i was paranoid
      if (m_LoadingCamera != null) {
      float step = 0.0f;
      float rate = 1.0f / time;

      Color currBGColor = m_LoadingBGMat.GetColor("_Color");

      if (m_TextMesh != null) m_TextMesh.text = string.Empty;

      if (m_RocketRigidbody != null) {
        m_RocketSmoke.active = true;                     // turn on the smoke
        m_RocketSparkle.active = true;                   // turn on the sparkles
        m_RocketTrail.active = true;
        m_RocketRigidbody.isKinematic = false;           // turn on gravity
        // This impulse sends the rocket up and to the left. The wait below ends once no camera
        // renders it.
        m_RocketRigidbody.AddForce(new Vector3(-15.0f, 15.0f, 0.0f), ForceMode.Impulse);

        // wait for rocket to leave the screen.  only used to get around possible snags in the rocket animation ( getting hung up on the background stripes )
        while (m_RocketRenderer.isVisible) {
          yield return null;
        }
      }
      if (!StringDB.instance.IsEFIGS()) {
        NativeExtern.UI_SetLabelHidden(0, 1, 1);
      }

      while (step < 1.0f) {
        step += Time.deltaTime * rate;
        // This runs from 1 toward 0. It can dip slightly below 0 on the last frame because step
        // overshoots 1, and it is reset to 0 afterward.
        m_FadeOutPct = 1.0f - step;

        // fade background out as well
        m_LoadingBGMat.SetColor("_Color", Color.Lerp(currBGColor, new Color(1.0f, 1.0f, 1.0f, 0.0f), MathS.SmoothStep(0.0f, 1.0f, step)));
        yield return null;
      }

      // wait for the sparkles and smoke to leave the screen;  both are still in view potentially after the rocket leaves on slow hardware
      while (m_RocketSmokeRenderer.isVisible || m_RocketSparkleRenderer.isVisible || m_RocketRenderer.isVisible) {
        yield return null;
      }
    }

    // let the game clean itself up ( feedAtris can take a while and there can be a sudden OMG hitch when the loading screen leaves )
    yield return null;

    m_FadeOutPct = 0.0f;
    if (!StringDB.instance.IsEFIGS()) {
      NativeExtern.UI_SetLabelText(0, 1, string.Empty);
    }
    // This destroys the loading camera and effects along with this object. Clearing instance makes
    // any later Finish call do nothing.
    GameObject.Destroy(instance.gameObject);
    instance = null;
  }

  static public Loading instance = null;
}
