/*
 * Plays cutscenes described by an XML TextAsset. PlayScene scans the document for Scene elements,
 * and ParseScene runs each child element as one instruction, yielding frames wherever an
 * instruction waits on time, input, loading, menus or animation. Objects are looked up by name and
 * cached in m_LookUp, which Create, Destroy and FindGameObject all share. Movement, rotation,
 * scaling and typewriter text are done by building AnimationClips at runtime and playing them on
 * the target's Animation component, so those instructions return at once while the clip runs.
 * PlayScene has to run as a coroutine, because every wait depends on yields. OnPause and Skip
 * freeze or end playback, and Update calls Skip on back input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using TALVOTRA;

/// <summary>
/// Objects made by Create and Write are parented under this transform, so destroying this object
/// also destroys them.
/// </summary>
public class CutScenePlayer : MonoBehaviour
{
    /// <summary>
    /// Shared cursor over the current scene file. PlayScene creates it, and ParseScene, the Write
    /// case and Scale all read from or advance the same position, so a second PlayScene call
    /// replaces it for any scene still being read.
    /// </summary>
    private XMLReader       reader;
    /// <summary>
    /// Holds the trimmed text of the latest Write element, after any string-table lookup.
    /// </summary>
    private string          writeTextData   = String.Empty;

    /// <summary>
    /// Name-to-object cache. Keys are the names at the time of caching, so an object renamed by
    /// Create stays under its old key. Entries whose object was destroyed compare equal to null,
    /// and FindGameObject and Destroy skip or refresh them.
    /// </summary>
    private Dictionary<string, GameObject> m_LookUp = new Dictionary<string, GameObject>();

    /// <summary>
    /// True from the start of PlayScene until the reader runs out or Skip is called. While it is
    /// false, ParseScene delays each element by a frame.
    /// </summary>
    public bool isPlaying;
    /// <summary>
    /// Read-only view of m_Paused. Change it through OnPause so that animation speeds stay in step.
    /// </summary>
    public bool Paused
    {
        get{ return m_Paused; }
    }
    
    /// <summary>
    /// Orthographic camera created in Start that renders only the Cutscene layer. WaitForAnimation
    /// re-enables it after each wait.
    /// </summary>
    private Camera CutsceneCamera;
    /// <summary>
    /// TextWriter targeted by the latest Write element. Write reuses it if the named object already
    /// has one, or adds one.
    /// </summary>
    private TextWriter writeTextObj;
    
    /// <summary>
    /// Sets up the cutscene camera. With a far plane of 1000, for example, the camera sits at z =
    /// -500, so objects near z = 0 fall inside its range. Depth 2 makes it draw after cameras of
    /// lower depth.
    /// </summary>
    void Start ()
    {
        float depthOffset = 2.0f;
        
        CutsceneCamera = NNAIGUI.CreateGUICamera(gameObject);
        CameraSettings.SetGUIOrthographicSize(CutsceneCamera);
        // On non-iPad devices the orthographic size is fixed at 384, replacing the value
        // CameraSettings has just set.
        if (!GameManager.instance.iPad)
        {
            CutsceneCamera.orthographicSize = 384;
        }
        CutsceneCamera.transform.position = new Vector3(CutsceneCamera.transform.position.x,CutsceneCamera.transform.position.y ,-CutsceneCamera.far*0.5f );
        CutsceneCamera.depth = depthOffset;
        // Shifting 1 by the layer index gives a mask holding only that layer, so this camera
        // ignores everything else in the scene.
        CutsceneCamera.cullingMask = 1 << Layer.Cutscene;
    }

    /// <summary>
    /// Current pause state. ParseScene and the wait loops read it to stop counting time and input
    /// while paused.
    /// </summary>
    private bool m_Paused;
    
    /// <summary>
    /// Freezes or resumes every AnimationState in this object's and its children's Animation
    /// components by setting speed to 0 or 1. Only a change of state does anything, so repeated
    /// calls with the same value are ignored. Resuming sets speed 1 even if a WaitForAnimation
    /// action had set 2, 3 or 100000 before the pause.
    /// </summary>
    public virtual void OnPause(bool pStatus)
    {
        if(m_Paused != pStatus)
        {
            Animation[] _Animations = GetComponentsInChildren<Animation>();
            foreach(Animation a in _Animations)
            {
                foreach(AnimationState i in a)
                {
                    i.speed = (pStatus) ? 0 : 1;
                }
            }
            
            m_Paused = pStatus;
        }
    }

    //Play the CutSceneClip from the start.
    public IEnumerator PlayScene(TextAsset sceneFile)
    {
        // Each top-level Scene element is handed to ParseScene and awaited through yield return
        // StartCoroutine, so several Scene elements in one file play one after another. Other
        // nodes are skipped. isPlaying is cleared only when the reader runs out, not after each
        // scene.
        isPlaying = true;
        // The reader is kept in a field because ParseScene, its cases and Scale all continue from
        // this same position.
        reader = new XMLReader(ref sceneFile);
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.Element)
            {
                if (reader.Name == "Scene")
                {
                    yield return StartCoroutine(ParseScene());
                }
            }
        }
        isPlaying = false;
    }

    /// <summary>
    /// Shared by every running KeepLocked coroutine, so clearing it ends all of them on their next
    /// frame.
    /// </summary>
    private bool m_TransformLocked = false;
    /// <summary>
    /// Each frame turns src to face dst while the lock flag holds. If either transform has been
    /// destroyed, the flag is cleared, which also ends any other KeepLocked coroutine started by a
    /// later LockToTransform.
    /// </summary>
    private IEnumerator KeepLocked(Transform src, Transform dst)
    {
        while(m_TransformLocked)
        {
            if(src != null && dst != null)
            {
                src.LookAt(dst);
            }
            else
            {
                m_TransformLocked = false;
            }
            
            yield return null;
        }
        
        yield return null;
    }
    
    /// <summary>
    /// Ends playback at once. It clears and hides the native labels, then StopAllCoroutines halts
    /// PlayScene, ParseScene and any KeepLocked loop on this component. Clips already playing on
    /// Animation components keep running, and created objects stay in place.
    /// </summary>
    void Skip()
    {
        NativeExtern.UI_SetLabelText(3,0,string.Empty);
        NativeExtern.UI_SetLabelHidden(3,0,1);
        NativeExtern.UI_SetLabelHidden(0, 9, 1);

        StopAllCoroutines();
        isPlaying = false;
    }
    
    /// <summary>
    /// Polls skip input every frame, but only while MessageReciever.m_ControlsConnectedConfirmation
    /// is false. Either the back button or the timed B button check calls Skip.
    /// </summary>
    public void Update()
    { 
        if(!(bool)MessageReciever.m_ControlsConnectedConfirmation)
        {
            if(AndroidNative.IsBackButtonPressed() || AndroidNative.IsBButtonTimedPressed(true, 0.25f))
            {
                Skip();
            }
        }
    }
    
    //Parse the XML script for the CutScene Clip.
    private IEnumerator ParseScene()
    {
        // Each pass reads one node. Only Element nodes are dispatched. The EndElement of Scene
        // ends this scene and returns control to PlayScene, which goes on reading from the same
        // reader.
        while (reader.Read())
        {
            // Waits a single frame, then still handles the node just read. The wait loops below do
            // their own pause checks.
            if(m_Paused || !isPlaying)
            {
                yield return null;
            }
            
            // The scene's closing tag ends this coroutine, so PlayScene can look for the next
            // Scene element.
            if (reader.NodeType == XmlNodeType.EndElement)
            {
                if (reader.Name == "Scene")
                {
                    break;
                }
            }
            
            if (reader.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            if (reader.Name == null)
            {
                continue;
            }
                         
            // Element names are matched case-insensitively after trimming, so MoveToTransform and
            // movetotransform reach the same case. Most instant cases wrap their work in
            // try/catch, so a bad element is logged and the scene goes on to the next element.
            switch (reader.Name.Trim().ToLower())
            {
                // WaitForLoading
                #region WaitForLoading
            case "waitforloading":
                // Holds the scene for as many frames as a Loading instance exists.
                while(Loading.instance != null)
                {
                    yield return null;
                }
                break;
                #endregion
                
            // LockToTransform       
                #region LockToTransform
            case "locktotransform":
                // GameObject.Find is used directly, so these names bypass the m_LookUp cache and
                // must name active objects.
                GameObject sourceObj = GameObject.Find(reader.GetAttribute("object"));
                GameObject targetObj = GameObject.Find(reader.GetAttribute("target"));
                // The time attribute is a duration in seconds. For example, time="2" gives
                // easeTime 0.5, so runTime reaches 1 after about two seconds of frames.
                string easingTime = reader.GetAttribute("time");
                if(sourceObj != null && targetObj != null)
                {
                    // LookAt is applied once only to learn the final rotation dstQ, then the loop
                    // eases from srcQ. The first Slerp is set before the first yield, so the jump
                    // to dstQ is never rendered.
                    Quaternion srcQ = sourceObj.transform.rotation;
                    sourceObj.transform.LookAt(targetObj.transform);
                    Quaternion dstQ = sourceObj.transform.rotation;
                    float easeSpeed = 1.0f;
                    // If time is missing or not a number, no easing runs and the object keeps the
                    // rotation LookAt just gave it.
                    if(float.TryParse(easingTime, NumberStyles.Float, CultureInfo.InvariantCulture, out easeSpeed))
                    {
                        float easeTime = 1.0f / easeSpeed;
                        float runTime = 0.0f;
                        // runTime grows by deltaTime divided by time each frame. With time="0",
                        // easeTime is infinite, so the first frame pushes runTime past 1 and the
                        // snap below applies.
                        while(runTime < 1.0f)
                        {
                            runTime += Time.deltaTime * easeTime;
                            sourceObj.transform.rotation = Quaternion.Slerp(srcQ,dstQ,MathS.SmoothStep(0, 1, runTime));
                            yield return null;
                        }
                        // The last loop step can pass 1, so the rotation is set to exactly dstQ
                        // afterwards.
                        if(runTime > 1.0f)
                        {
                            sourceObj.transform.rotation = Quaternion.Slerp(srcQ,dstQ,1);
                        }
                    }
                    // After easing, KeepLocked keeps the object facing the target every frame
                    // until UnlockFromTransform runs or either object is destroyed. The scene
                    // keeps reading meanwhile.
                    m_TransformLocked = true;
                    StartCoroutine(KeepLocked(sourceObj.transform,targetObj.transform));
                }
                break;
                #endregion
                
            // UnlockFromTransform       
                #region UnlockFromTransform
            case "unlockfromtransform":
                // Clears the shared flag, so every KeepLocked loop ends on its next frame.
                m_TransformLocked = false;
                break;
                #endregion

                // MoveToTransform
                #region MoveToTransform
            case "movetotransform":
                // MoveToTransform copies the target's position, rotation and scale onto the
                // object. An unknown name, or a missing easing attribute, throws inside it and is
                // logged here.
                try
                {
                    MoveToTransform(reader.GetAttribute("object"),
                                 reader.GetAttribute("transform"),
                                 reader.GetAttribute("easing"),
                                 reader.GetAttribute("time"),
                                 reader.GetAttribute("speed"));
                }
                catch (Exception e)
                {
                    Debug.Log("MoveToTransform error: " + e.Message);
                }
                break;
                #endregion
                
                 // Translate
                #region Translate
            case "translate":
                // Translate, Rotate and Scale start clips and return at once. A later
                // WaitForAnimation on the same object is what holds the scene until they end.
                try
                {
                    Translate(reader.GetAttribute("object"),
                                 reader.GetAttribute("x"),
                                 reader.GetAttribute("y"),
                                 reader.GetAttribute("z"),
                                 reader.GetAttribute("origin"),
                                 reader.GetAttribute("easing"),
                                 reader.GetAttribute("time"),
                                 reader.GetAttribute("speed"));
                }
                catch (Exception e)
                {
                    Debug.Log("Translate error: " + e.Message);
                }
                break;
                #endregion

                // Rotate
                #region Rotate
            case "rotate":
                // Rotate takes w, x, y and z. Leaving out w makes x, y and z Euler angles in
                // degrees, as handled in ParseQuaternion.
                try
                {
                    Rotate(reader.GetAttribute("object"),
                                 reader.GetAttribute("w"),
                                 reader.GetAttribute("x"),
                                 reader.GetAttribute("y"),
                                 reader.GetAttribute("z"),
                                 reader.GetAttribute("origin"),
                                 reader.GetAttribute("easing"),
                                 reader.GetAttribute("time"),
                                 reader.GetAttribute("speed"));
                }
                catch (Exception e)
                {
                    Debug.Log("Rotate error: " + e.Message);
                }
                break;
                #endregion

                // Scale
                #region Scale
            case "scale":
                try
                {
                    // The values are multiplied by the origin's lossyScale when an origin is
                    // given, then applied as localScale.
                    Scale(reader.GetAttribute("object"),
                                 reader.GetAttribute("x"),
                                 reader.GetAttribute("y"),
                                 reader.GetAttribute("z"),
                                 reader.GetAttribute("origin"),
                                 reader.GetAttribute("easing"),
                                 reader.GetAttribute("time"),
                                 reader.GetAttribute("speed"));
                }
                catch (Exception e)
                {
                    Debug.Log("Scale error: " + e.Message);
                }
                break;
                #endregion

                // Animate
                #region Animate
            case "animate":
                try
                {
                    // GetObjectAnimation uses GameObject.Find, so the object must be active. Each
                    // failure below throws to the catch, which logs it and moves on.
                    Animation animateIt = GetObjectAnimation(reader.GetAttribute("object"));
                    if(animateIt == null)
                    {
                        throw new Exception("Unable to retrieve animation for object '" + reader.GetAttribute("object") + "'");
                    }

                    string animationName = reader.GetAttribute("clip");
                    if(animationName == null || animationName.Trim() == string.Empty)
                    {
                        throw new Exception("Animation clip name is undefined.");
                    }

                    // Indexing by a name with no clip gives a null AnimationState, and Unity's
                    // object test turns that into false.
                    if(!animateIt[animationName])
                    {
                        throw new Exception("Unable to play specified animation clip '" + animationName + "'");
                    }

                    // Play returns at once. Pair this with WaitForAnimation to hold the scene
                    // until the clip ends.
                    animateIt.Play(animationName);
                }
                catch (Exception e)
                {
                    Debug.Log("Animate error: " + e.Message);
                }
                break;
                #endregion

                // PlaySound
                #region PlaySound
            case "playsound":
                Debug.Log("PlaySound not yet supported");
                break;
                #endregion

                // Stop Sound
                #region StopSound
            case "stopsound":
                Debug.Log("StopSound not yet supported");
                break;
                #endregion
                
                // Create
                #region Create
            case "create":
                try
                {
                    // An existing object with this name is adopted. Only if none is found is it
                    // loaded through RuntimeLoad.AsGameObject.
                    GameObject obj = FindGameObject(reader.GetAttribute("object"));
                    if(obj == null)
                    {
                        RuntimeLoad.AsGameObject(reader.GetAttribute("object"), out obj, true);
                    }
                    
                    if(obj == null)
                    {
                        throw new Exception("Unable to find or create resource named '" + reader.GetAttribute("object") + "'");
                    }
                    
                    // The object is cached under its name before any rename below. After a rename,
                    // FindGameObject with the new name misses the cache and falls back to
                    // GameObject.Find.
                    if(!m_LookUp.ContainsKey(obj.name))
                    {
                        m_LookUp.Add(obj.name,obj);
                    }
                    
                    // Parenting under this object ties the created object's lifetime to the
                    // cutscene.
                    obj.transform.parent = gameObject.transform;
                    if(reader.GetAttribute("name") != null && reader.GetAttribute("name").Trim() != string.Empty)
                    {
                        obj.name = reader.GetAttribute("name").Trim();
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Create error: " + e.Message);
                }
                break;
                #endregion
                
                // Invoke 
                #region Invoke
            case "invoke":
                try
                {
                    // A missing or empty object name throws in FindGameObject. An unknown name
                    // leaves obj null and the call below throws. Both are logged.
                    GameObject obj = FindGameObject(reader.GetAttribute("object"));
                    string function = reader.GetAttribute("function");
                    
                    // param is always sent as an int. A missing or non-numeric param attribute
                    // sends 0.
                    int param = 0;
                    int.TryParse(reader.GetAttribute("param"), out param);

                    // DontRequireReceiver keeps SendMessage quiet when no component on the object
                    // has the named method.
                    obj.SendMessage
                    (
                        function,
                        param,
                        SendMessageOptions.DontRequireReceiver
                    );
                }
                catch (Exception e)
                {
                    Debug.Log("invoke error: " + e.Message);
                }
                break;
                #endregion
                
                // WaitForShopReady
                #region  WaitForShopReady
            case "waitforshopready":
                // With no ShopMenu instance, the wait is skipped. Otherwise the scene holds until
                // IsShopReady turns true.
                if( ShopMenu.instance != null )
                {
                    while( !ShopMenu.instance.IsShopReady )
                        yield return null;
                }
                break;
                #endregion
            // Same wait as WaitForShopReady, but it reads the IsShopReady flag of SocialMenu.
            case "waitforsocialready":
                if( SocialMenu.instance != null)
                {
                    while( !SocialMenu.instance.IsShopReady )
                    {
                        yield return null;
                    }
                }
                break;
                // Show
                #region Show
            case "show":
                try
                {
                    // SetActiveRecursively changes the object and all its children. FindGameObject
                    // can still reach an inactive object through the cache, which GameObject.Find
                    // alone could not, so Hide followed by Show works for objects looked up
                    // before.
                    GameObject obj = FindGameObject(reader.GetAttribute("object"));
                    obj.SetActiveRecursively(true);
                }
                catch (Exception e)
                {
                    Debug.Log("invoke error: " + e.Message);
                }
                break;
                #endregion
                
                // Hide
                #region Hide
            case "hide":
                try
                {
                    GameObject obj = FindGameObject(reader.GetAttribute("object"));
                    obj.SetActiveRecursively(false);
                }
                catch (Exception e)
                {
                    Debug.Log("invoke error: " + e.Message);
                }
                break;
                #endregion
                
                // Destroy
                #region Destroy
            case "destroy":
                try
                {
                    string objName = reader.GetAttribute("object");
                    GameObject obj = null;
                    // When IsEFIGS is false, destroying the object named textDisplayBG, in any
                    // letter case, also clears the native label text.
                    if (!StringDB.instance.IsEFIGS() && string.Compare(objName,"textDisplayBG",true) == 0)
                    {
                        NativeExtern.UI_SetLabelText(3,0,string.Empty);
                    }
                    
                    // Cached objects are removed from m_LookUp as they are destroyed. Objects
                    // found only by GameObject.Find are destroyed without touching the cache.
                    // Destroy takes effect at the end of the frame, not at once.
                    if(m_LookUp.TryGetValue(objName,out obj) && obj != null)
                    {
                        m_LookUp.Remove(objName);
                        Destroy(obj);
                    }
                    else
                    {
                        obj = GameObject.Find(objName);
                        if(obj != null)
                        {
                            Destroy(obj);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Destroy error: " + e.Message);
                }
                break;
                #endregion

                // Flush
                #region Flush
            case "flush":
                try
                {
                    // Flush empties both the TextWriter text and its CutsceneSTM text but keeps
                    // the writer and its object, so a later Write can reuse them.
                    GameObject       theTextObject = FindGameObject(reader.GetAttribute("object"));
                    TextWriter       theTextWriter = null;
                
                    if(theTextObject == null)
                    {
                        throw new Exception("Flush: "+reader.GetAttribute("object")+" must already exist.");
                    }
                
                    theTextWriter = theTextObject.GetComponent<TextWriter>();
                    if(theTextWriter == null)
                    {
                        throw new Exception("Flush: "+reader.GetAttribute("object")+" must already have a TextWriter component.");
                    }

                    theTextWriter.text = String.Empty;
                    if(theTextWriter.CutsceneSTM != null)
                    {
                        theTextWriter.CutsceneSTM.Text = String.Empty;
                    }

                }
                catch (Exception e)
                {
                    Debug.Log("Flush error: " + e.Message);
                }
                break;
                #endregion

                // Begin Write
                #region Write
            case "write":
                try
                {
                    // When no object is found, a bare GameObject with this name is created. It is
                    // then parented here, activated and given a TextWriter if it lacks one.
                    GameObject obj = FindGameObject(reader.GetAttribute("object"));
                    if (obj == null)
                    {
                        obj = new GameObject(reader.GetAttribute("object"));
                    }
                    if (obj.transform.parent != this.transform)
                    {
                        obj.transform.parent = this.transform;
                    }
                    if (obj.active != true)
                    {
                        obj.SetActiveRecursively(true);
                    }
                    writeTextObj = obj.GetComponent<TextWriter>();
                    if (!writeTextObj)
                    {
                        writeTextObj = obj.AddComponent<TextWriter>();
                    }
                    // textCutoff starts at 0 so that nothing shows until the clip from WriteText
                    // raises it.
                    writeTextObj.textCutoff = 0;
                    
                    // style falls back to 1 when missing or not an integer. font, size and w
                    // become 0 when unparsed, because TryParse writes 0 on failure.
                    if (!int.TryParse(reader.GetAttribute("style"), out writeTextObj.textStyle))
                    {
                        writeTextObj.textStyle = 1;
                    }
                    
                    float.TryParse(reader.GetAttribute("font"), NumberStyles.Float, CultureInfo.InvariantCulture, out writeTextObj.textFont);
                    float.TryParse(reader.GetAttribute("size"), NumberStyles.Float, CultureInfo.InvariantCulture, out writeTextObj.textSize);
                    string hAlign = reader.GetAttribute("halign");
                    if (string.IsNullOrEmpty(hAlign))
                    {
                        hAlign = string.Empty;
                    }
                    // An unknown or missing alignment leaves the writer's previous alignment in
                    // place.
                    switch (hAlign.Trim().ToLower())
                    {
                        case "left":
                            writeTextObj.textAlignH = BitmapFontHorizontalAlignment.Left;
                            break;
                        case "right":
                            writeTextObj.textAlignH = BitmapFontHorizontalAlignment.Right;
                            break;
                        case "center":
                            writeTextObj.textAlignH = BitmapFontHorizontalAlignment.Center;
                            break;
                        default:
                            break;
                    }
                    string vAlign = reader.GetAttribute("valign");
                    if (string.IsNullOrEmpty(vAlign))
                    {
                        vAlign = string.Empty;
                    }
                    switch (vAlign.Trim().ToLower())
                    {
                        case "top":
                            writeTextObj.textAlignV = BitmapFontVerticalAlignment.Top;
                            break;
                        case "bottom":
                            writeTextObj.textAlignV = BitmapFontVerticalAlignment.Bottom;
                            break;
                        case "center":
                            writeTextObj.textAlignV = BitmapFontVerticalAlignment.Center;
                            break;
                        default:
                            break;
                    }

                    // sfx is stored exactly as given, and is null when the attribute is absent.
                    writeTextObj.textSound = reader.GetAttribute("sfx");
                    
                    float.TryParse(reader.GetAttribute("w"), NumberStyles.Float, CultureInfo.InvariantCulture, out writeTextObj.textDisplayWidth);

                    // unit chooses letter, word or whole-text pacing in WriteText. speed is the
                    // seconds per step and stays 0 when unparsed.
                    string writeUnitType = reader.GetAttribute("unit");
                    float writeSpeed = 0.0f;
                    float.TryParse(reader.GetAttribute("speed"), NumberStyles.Float, CultureInfo.InvariantCulture, out writeSpeed);
                    
                    //Read in until the next End Element
                    writeTextData = String.Empty;
                    // Starting on the Write element, each Read appends the next node's Value. For
                    // <Write>ID_A</Write> that is the text node, then the EndElement, after which
                    // the condition stops. The Write end tag is consumed here, so ParseScene
                    // resumes after it.
                    while (reader.NodeType != XmlNodeType.EndElement && reader.Read())
                    {
                        writeTextData += reader.Value;
                    }
                    writeTextData = writeTextData.Trim();
                    
                    int textLength = 0;

                    // Only text longer than three characters that starts with ID_ in any case,
                    // such as id_intro_1, is treated as a string key. The text "ID_" on its own is
                    // shown literally.
                    if (writeTextData.Length > 3 && string.Compare(writeTextData.Substring(0,3),"ID_",true) == 0)
                    {
                        // When controller menus are in use, a controller-specific key may replace
                        // the key first. A null answer keeps the original.
                        if (GameManager.UseMogaMenus()){
                            string controllerWriteTextData = GameManager.GetControllerCutsceneTextId(writeTextData);
                            if (controllerWriteTextData != null)
                                writeTextData = controllerWriteTextData;
                        }
                        
                        // Only when IsEFIGS is true is the key resolved through StringDB here,
                        // with literal backslash-n pairs turned into newlines. Otherwise the key
                        // itself is stored and its length is measured natively below.
                        if(StringDB.instance.IsEFIGS())
                        {
                            writeTextData = StringDB.instance.GetString(writeTextData);
                            writeTextData = writeTextData.Replace("\\n","\n");
                        }
                    }

                    // When IsEFIGS is false, the native label is cleared and shown for this text.
                    if(!StringDB.instance.IsEFIGS())
                    {
                        NativeExtern.UI_SetLabelText(3,0,string.Empty);
                        NativeExtern.UI_SetLabelHidden(3,0,0);
                    }

                    writeTextObj.text = writeTextData;

                    // textLength is the number of steps the writer will reveal: the character
                    // count, or the native localized length when IsEFIGS is false.
                    if(StringDB.instance.IsEFIGS())
                    {
                        textLength = writeTextData.Length;
                    }
                    else
                    {
                        textLength = NativeExtern.UI_GetLocalizedTextLength(writeTextData);
                    }

                    // WriteText starts the reveal clip and returns, so the scene moves on while
                    // the text is still appearing.
                    WriteText(writeTextObj, writeUnitType, writeSpeed, textLength);
                }
                catch (Exception e)
                {
                    Debug.Log("WriteText error: " + e.Message);
                }
                break;
                #endregion
                
                // Wait For Animation
                #region WaitForAnimation
            case "waitforanimation":
                
                // A missing object or Animation is logged and breaks out of the switch, so the
                // scene continues without waiting.
                Animation waitForIt = GetObjectAnimation(reader.GetAttribute("object"));
                if (!waitForIt)
                {
                    Debug.Log("WaitForAnimation error: Unable to retrieve animation for object '" + reader.GetAttribute("object") + "'");
                    break;
                }
                
                //Process a user's action while waiting..
                string onButton = reader.GetAttribute("onButton");
                // The three button attributes name actions for ProcessAnimationAction: fast,
                // fastforward, normal or next.
                string onButtonUp = reader.GetAttribute("onButtonUp");
                string onButtonDown = reader.GetAttribute("onButtonDown");
                
                // When IsEFIGS is false, the native label is hidden while waiting and shown again
                // once the animation ends.
                if(!StringDB.instance.IsEFIGS())
                {
                    NativeExtern.UI_SetLabelHidden(3,0,1);
                }
                
                // Input is ignored while paused or loading, but the loop still yields every frame
                // until the animation stops playing.
                while (waitForIt.isPlaying)
                {
                    if(!m_Paused && Loading.instance == null)
                    {
                        //Let any key or button speed it up 
                        if (AndroidNative.IsAButtonPressed(true) || AndroidNative.IsSelectButtonPressed(true))
                        {
                            // The A or select button sets speed 3 on every frame it reports
                            // pressed. No attribute is needed for this.
                            ProcessAnimationAction(waitForIt, "fast");
                        }
                        
                        // Space and the left mouse button run onButtonDown on press, onButton
                        // while held and onButtonUp on release. A missing attribute does nothing.
                        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
                        {
                            if (onButtonDown != null)
                            {
                                ProcessAnimationAction(waitForIt, onButtonDown);
                            }
                        }
                        
                        if (Input.GetKey(KeyCode.Space) || Input.GetMouseButton(0))
                        {
                            if (onButton != null)
                            {
                                ProcessAnimationAction(waitForIt, onButton);
                            }
                        }
                        
                        if (Input.GetKeyUp(KeyCode.Space) || Input.GetMouseButtonUp(0))
                        {
                            if (onButtonUp != null)
                            {
                                ProcessAnimationAction(waitForIt, onButtonUp);
                            }
                        }
                    }
                    yield return null;
                }
                
                if(!StringDB.instance.IsEFIGS())
                {
                    NativeExtern.UI_SetLabelHidden(3,0,0);
                }

                
                // The cutscene camera is re-enabled after every animation wait.
                if(CutsceneCamera != null)
                {
                    CutsceneCamera.enabled = true;
                }
                
                //Reset the speed
                foreach (AnimationState anim in waitForIt)
                {
                    // Speeds changed by actions during the wait are put back to 1, ready for the
                    // next clip on this object.
                    anim.speed = 1;
                }
                break;
                #endregion
                
                // State 0 waits for a press and state 1 for a release. Space or the mouse needs a
                // down frame and then a later up frame. An A or select press satisfies both checks
                // in the same frame, so one press ends the wait at once.
                case "waitforaction":
                int waitForActionState = 0;
                while(waitForActionState < 2)
                {
                    if(!m_Paused && Loading.instance == null)
                    {
                        bool AButtonPressed = AndroidNative.IsAButtonPressed(true) || AndroidNative.IsSelectButtonPressed(true);
                        if (waitForActionState == 0)
                        {
                            if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0) || AButtonPressed)
                            {
                                waitForActionState++;
                            }
                        }
                        if (waitForActionState == 1)
                        {
                            if (Input.GetKeyUp(KeyCode.Space) || Input.GetMouseButtonUp(0) || AButtonPressed)
                            {
                                waitForActionState++;
                            }
                        }                        
                    }
                    yield return null;
                }
                break;
                
                // Wait For Time
                #region WaitForTime
            case "waitfortime":
                // Counts down the time attribute in seconds, but only over frames that are neither
                // paused nor loading. For example, time="2.5" waits about 2.5 such seconds, and a
                // missing value does not wait at all.
                float timer = 0;
                float.TryParse(reader.GetAttribute("time"), NumberStyles.Float, CultureInfo.InvariantCulture, out timer);
                while (timer > 0)
                {
                    if(!m_Paused && Loading.instance == null)
                    {
                        timer -= Time.deltaTime;
                        if (Input.GetKeyDown(KeyCode.Space))
                        {
                            Debug.Log("process onAction '" + reader.GetAttribute("onAction") + "'");
                        }
                    }
                    yield return null;
                }
                break;
                #endregion

                // Wait For Trigger
                #region WaitForTrigger
            case "waitfortrigger":
                // Nothing waits unless the current stage and its pc exist.
                if(GameManager.instance.current_stage != null && GameManager.instance.current_stage.pc != null)
                {
                    GameObject obj = FindGameObject(reader.GetAttribute("object"));
                    string trigger = reader.GetAttribute("trigger");
                    if(obj != null)
                    {
                        //Check for a PlayerCharacter, this will trigger a 
                        //special pass/block enter/exit animation 
                        PlayerCharacter pc = obj.GetComponent<PlayerCharacter>();
                        // For an object with a PlayerCharacter, descend holds while the stage's pc
                        // is ascending, and ascend holds until it is. The flag is read from the
                        // stage's pc, not from the found object's component.
                        if(pc != null)
                        {
                            if(trigger == "descend")
                            {
                                while(GameManager.instance.current_stage.pc.isAscending)
                                    yield return null;
                            }
                            else if(trigger == "ascend")
                            {
                                while(!GameManager.instance.current_stage.pc.isAscending)
                                    yield return null;
                            }
                        }
                        else
                        {
                            // Otherwise, lock names a scene object to turn, and target names a
                            // child of obj, found by path with Transform.Find.
                            Transform lockTarget = null;
                            Transform toLock = null;
                            string lockStr = reader.GetAttribute("lock");
                            if(!String.IsNullOrEmpty(lockStr))
                            {
                                GameObject lockObj = GameObject.Find(lockStr);
                                toLock = (lockObj != null) ? lockObj.transform : null;
                            }
                            string targetStr = reader.GetAttribute("target");
                            if(!String.IsNullOrEmpty(targetStr))
                            {
                                lockTarget = obj.transform.Find(targetStr);
                            }
                            // animationEnd waits while obj's Animation is playing, turning toLock
                            // toward lockTarget each frame when both exist. autodestruct waits
                            // until obj is destroyed, relying on Unity's null test for destroyed
                            // objects.
                            if(String.Compare(trigger,"animationEnd",true) == 0)
                            {
                                if(obj.animation != null)
                                {
                                    while(obj.animation.isPlaying)
                                    {
                                        if(toLock != null && lockTarget != null)
                                        {
                                            toLock.LookAt(lockTarget);
                                        }
                                        yield return null;
                                    }
                                }
                            }
                            else if(String.Compare(trigger,"autodestruct",true) == 0)
                            {
                                string autodestructName = obj.name;
                                while(obj != null)
                                {
                                    Debug.Log(obj.name + "is alive...");
                                    yield return null;
                                }
                                Debug.Log(autodestructName + "is dead!");
                            }
                        }
                    }
                }
                break;
                #endregion
                
                #region Debug
            case "debug":
                Debug.Log("Debug: '" + reader.GetAttribute("text") + "'");
                break;
                #endregion
            
            default:
                // Unknown elements are logged and skipped, so a misspelled instruction does not
                // stop the scene.
                Debug.Log("Unrecognized instruction '" + reader.Name + "'");
                break;
            }
        }
    }

    /// <summary>
    /// Throws on a null or empty name. Otherwise it returns the cached object if that object is
    /// still alive. A missing or destroyed entry falls back to GameObject.Find, which sees only
    /// active objects, and a hit is cached. Returns null when nothing is found, which callers must
    /// handle.
    /// </summary>
    private GameObject FindGameObject(string objName)
    {
        if(string.IsNullOrEmpty(objName))
        {
            throw new Exception("Object name is undefined.");
        }
        
        GameObject obj = null;
        if(!m_LookUp.TryGetValue(objName, out obj) || obj == null)
        {
            obj = GameObject.Find(objName);
            if(obj != null)
            {
                m_LookUp[objName] = obj;
            }
        }
        return obj;
    }

    /// <summary>
    /// All three components must parse with the invariant culture, or the result is Vector3.zero.
    /// For example, x="1" and y="2" with no z give (0,0,0), not (1,2,0). Decimal points are read as
    /// dots whatever the device culture.
    /// </summary>
    private Vector3 ParseVector3(string x, string y, string z)
    {
        Vector3 translation = Vector3.zero;
        if (float.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out translation.x) &&
            float.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out translation.y) &&
            float.TryParse(z, NumberStyles.Float, CultureInfo.InvariantCulture, out translation.z))
        {
            return translation;
        }
        else
        {
           return Vector3.zero;
        }
    }
    

    /// <summary>
    /// If w parses, the four numbers are used as raw quaternion components. If w is missing or not
    /// a number, x, y and z are Euler angles in degrees, so x="0" y="90" z="0" gives a 90-degree
    /// turn about the y axis. A component that fails to parse becomes 0.
    /// </summary>
    private Quaternion ParseQuaternion(string w, string x, string y, string z)
    {
        Quaternion rotation = Quaternion.identity;
        float.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out rotation.x);
        float.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out rotation.y);
        float.TryParse(z, NumberStyles.Float, CultureInfo.InvariantCulture, out rotation.z);
        if (w == null || !float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out rotation.w))
        {
            rotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
        }
        
        return rotation;
    }

    /// <summary>
    /// Looks the object up with GameObject.Find rather than the cache, so an inactive object gives
    /// null. It also returns null when the object has no Animation.
    /// </summary>
    private Animation GetObjectAnimation(string objName)
    {
        if (objName == null)
        {
            return null;
        }
        GameObject target = GameObject.Find(objName);
        if (target == null)
        {
            return null;
        }
        return target.animation;
    }
    
    /// <summary>
    /// Sets every AnimationState of the animation to one speed: fast is 3, fastforward is 2, normal
    /// is 1, and next is 100000, so the clip ends almost at once. Matching ignores case and
    /// surrounding spaces. An unknown or empty action changes nothing.
    /// </summary>
    private void ProcessAnimationAction(Animation animation, string action)
    {
        if (string.IsNullOrEmpty(action))
        {
            action = string.Empty;
        }
        switch (action.Trim().ToLower())
        {
        case "fast":
            foreach (AnimationState anim in animation)
            {
                anim.speed = 3;
            }
            break;
        case "fastforward":
            foreach (AnimationState anim in animation)
            {
                anim.speed = 2;
            }
            break;
        case "normal":
            foreach (AnimationState anim in animation)
            {
                anim.speed = 1;
            }
            break;
        case "next":
            foreach (AnimationState anim in animation)
            {
                anim.speed = 100000;
            }
            break;
        default:
            break;
        }
    }

    //---------------------

    private void Translate(string objName, string x, string y, string z, string origin, string easingType, string easingTime, string easingSpeed)
    {
        // A missing name throws. An unknown name leaves obj null, and nothing happens.
        GameObject obj = FindGameObject(objName);
        if (obj != null)
        {
            //Parse the translation
            Vector3 translation = ParseVector3(x, y, z);
            
            //Check for local translation and add the origin translation...
            if (origin != null)
            {
                // origin picks the frame that x, y and z are measured in: local uses the object
                // itself, parent uses its parent, and any other string names a scene object.
                // TransformPoint turns the point into world space, so local (0,1,0) on an
                // unrotated, unscaled object at (5,0,0) gives (5,1,0). With no origin, an origin
                // not found, or parent on a root object, the values are world coordinates.
                Transform objOrigin = null;
                if (origin.Trim().ToLower() == "local")
                {
                    objOrigin = obj.transform;
                }
                else if (origin.Trim().ToLower() == "parent")
                {
                    objOrigin = obj.transform.parent;
                }
                else
                {
                    GameObject other = GameObject.Find(origin);
                    if (other != null)
                    {
                        objOrigin = other.transform;
                    }
                }
                
                if(objOrigin != null)
                {
                    translation = objOrigin.TransformPoint(translation);
                }
            }

            float easingTimeValue = 0.0f;
            float.TryParse(easingTime, NumberStyles.Float, CultureInfo.InvariantCulture, out easingTimeValue);
            float easingSpeedValue = 0.0f;
            float.TryParse(easingSpeed, NumberStyles.Float, CultureInfo.InvariantCulture, out easingSpeedValue);
            // The easing time is the clip length in seconds. An unparsed time gives 0.
            Translate(obj.transform, translation, easingType, easingTimeValue);
        }
    }

    /// <summary>
    /// Unless the easing is easeinout or linear, the object jumps to the world position and no clip
    /// is made. Otherwise the world target is converted to parent space, because the curves drive
    /// localPosition, and a three-curve clip of easingTime seconds plays once.
    /// </summary>
    private void Translate(Transform obj, Vector3 targetPosition, string easingType, float easingTime)
    {
        AnimationClip moveAnimationClip = new AnimationClip();
        if (string.IsNullOrEmpty(easingType))
        {
            easingType = string.Empty;
        }
        switch (easingType.Trim().ToLower())
        {
        case "easeinout":
            targetPosition = (obj.parent != null) ? obj.parent.InverseTransformPoint(targetPosition) : targetPosition;
            moveAnimationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", AnimationCurve.EaseInOut(0.0f, obj.localPosition.x, easingTime, targetPosition.x));
            moveAnimationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", AnimationCurve.EaseInOut(0.0f, obj.localPosition.y, easingTime, targetPosition.y));
            moveAnimationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", AnimationCurve.EaseInOut(0.0f, obj.localPosition.z, easingTime, targetPosition.z));
            break;
        case "linear":
            targetPosition = (obj.parent != null) ? obj.parent.InverseTransformPoint(targetPosition) : targetPosition;
            moveAnimationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", AnimationCurve.Linear(0.0f, obj.localPosition.x, easingTime, targetPosition.x));
            moveAnimationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.y", AnimationCurve.Linear(0.0f, obj.localPosition.y, easingTime, targetPosition.y));
            moveAnimationClip.SetCurve(string.Empty, typeof(Transform), "localPosition.z", AnimationCurve.Linear(0.0f, obj.localPosition.z, easingTime, targetPosition.z));
            break;
        default:
            obj.position = targetPosition;
            return;
        }
        moveAnimationClip.name = "scriptedMoveToPositionAnimation";
        moveAnimationClip.wrapMode = WrapMode.Once;

        // An Animation component is added when absent, so the clip has somewhere to play.
        Animation anim = obj.GetComponent<Animation>();
        if (!anim)
        {
            anim = obj.gameObject.AddComponent<Animation>();
        }
        anim.AddClip(moveAnimationClip, moveAnimationClip.name);
        // Play stops clips on its own layer by default. Position uses layer 3, rotation layer 2
        // and scale layer 1, so the three clips from MoveToTransform can run together on one
        // Animation.
        anim[moveAnimationClip.name].layer = 3;
        anim[moveAnimationClip.name].blendMode = AnimationBlendMode.Blend;
        anim.Play(moveAnimationClip.name);
    }

    //---------------------

    private void Rotate(string objName, string w, string x, string y, string z, string origin, string easingType, string easingTime, string easingSpeed)
    {
        // A missing name throws. An unknown name leaves obj null, and nothing happens.
        GameObject obj = FindGameObject(objName);
        if (obj != null)
        {
            //Parse the rotation
            Quaternion rotation = ParseQuaternion(w, x, y, z);

            //Check for local rotation and remove the origin rotation...
            if (origin != null)
            {
                // origin is resolved as in Translate. The result is the parsed rotation times the
                // origin's world rotation, which means the origin's rotation followed by the
                // parsed rotation about world axes.
                Transform objOrigin = null;
                if (origin.Trim().ToLower() == "local")
                {
                    objOrigin = obj.transform;
                }
                else if (origin.Trim().ToLower() == "parent")
                {
                    objOrigin = obj.transform.parent;
                }
                else
                {
                    GameObject other = GameObject.Find(origin);
                    if (other != null)
                    {
                        objOrigin = other.transform;
                    }
                }
                
                if(objOrigin != null)
                {
                    rotation *= objOrigin.rotation;
                }
            }
            
            float easingTimeValue = 0.0f;
            float.TryParse(easingTime, NumberStyles.Float, CultureInfo.InvariantCulture, out easingTimeValue);
            float easingSpeedValue = 0.0f;
            float.TryParse(easingSpeed, NumberStyles.Float, CultureInfo.InvariantCulture, out easingSpeedValue);
            Rotate(obj.transform, rotation, easingType, easingTimeValue);
        }
    }

    /// <summary>
    /// No easing sets the world rotation directly. Otherwise the world target is moved into parent
    /// space with the inverse of the parent's rotation, and each of w, x, y and z is animated by
    /// its own curve on layer 2.
    /// </summary>
    private void Rotate(Transform obj, Quaternion targetRotation, string easingType, float easingTime)
    {
        AnimationClip rotAnimationClip = new AnimationClip();
        if (string.IsNullOrEmpty(easingType))
        {
            easingType = string.Empty;
        }
        switch (easingType.Trim().ToLower())
        {
        case "easeinout":
            targetRotation = (obj.parent != null) ? Quaternion.Inverse(obj.parent.rotation) * targetRotation : targetRotation;
            rotAnimationClip.SetCurve(string.Empty, typeof(Transform), "localRotation.w", AnimationCurve.EaseInOut(0.0f, obj.localRotation.w, easingTime, targetRotation.w));
            rotAnimationClip.SetCurve(string.Empty, typeof(Transform), "localRotation.x", AnimationCurve.EaseInOut(0.0f, obj.localRotation.x, easingTime, targetRotation.x));
            rotAnimationClip.SetCurve(string.Empty, typeof(Transform), "localRotation.y", AnimationCurve.EaseInOut(0.0f, obj.localRotation.y, easingTime, targetRotation.y));
            rotAnimationClip.SetCurve(string.Empty, typeof(Transform), "localRotation.z", AnimationCurve.EaseInOut(0.0f, obj.localRotation.z, easingTime, targetRotation.z));
            break;
        case "linear":
            targetRotation = (obj.parent != null) ? Quaternion.Inverse(obj.parent.rotation) * targetRotation : targetRotation;
            rotAnimationClip.SetCurve(string.Empty, typeof(Transform), "localRotation.w", AnimationCurve.Linear(0.0f, obj.localRotation.w, easingTime, targetRotation.w));
            rotAnimationClip.SetCurve(string.Empty, typeof(Transform), "localRotation.x", AnimationCurve.Linear(0.0f, obj.localRotation.x, easingTime, targetRotation.x));
            rotAnimationClip.SetCurve(string.Empty, typeof(Transform), "localRotation.y", AnimationCurve.Linear(0.0f, obj.localRotation.y, easingTime, targetRotation.y));
            rotAnimationClip.SetCurve(string.Empty, typeof(Transform), "localRotation.z", AnimationCurve.Linear(0.0f, obj.localRotation.z, easingTime, targetRotation.z));
            break;
        default:
            obj.rotation = targetRotation;
            return;
        }
        rotAnimationClip.name = "scriptedMoveToRotationAnimation";
        rotAnimationClip.wrapMode = WrapMode.Once;
        
        Animation anim = obj.GetComponent<Animation>();
        if (!anim)
        {
            anim = obj.gameObject.AddComponent<Animation>();
        }
        anim.AddClip(rotAnimationClip, rotAnimationClip.name);
        anim[rotAnimationClip.name].layer = 2;
        anim[rotAnimationClip.name].blendMode = AnimationBlendMode.Blend;
        anim.Play(rotAnimationClip.name);
    }
    
    
    //---------------------
    
    private void Scale(string objName, string x, string y, string z, string origin, string easingType, string easingTime, string easingSpeed)
    {
        GameObject obj = FindGameObject(objName);
        if (obj != null)
        {
            //Parse the scale
            Vector3 scale = ParseVector3(x, y, z);

            //Check for local scale and remove the origin scale...
            if (origin != null)
            {
                // origin multiplies the parsed values by the origin's lossyScale. For example, x=2
                // with a lossy scale of 0.5 on that axis gives 1. The product is applied as
                // localScale.
                Transform objOrigin = null;
                if (origin.Trim().ToLower() == "local")
                {
                    objOrigin = obj.transform;
                }
                else if (origin.Trim().ToLower() == "parent")
                {
                    objOrigin = obj.transform.parent;
                }
                else
                {
                    GameObject other = GameObject.Find(origin);
                    if (other != null)
                    {
                        objOrigin = other.transform;
                    }
                }
                
                if(objOrigin != null)
                {
                    scale = Vector3.Scale(scale, objOrigin.lossyScale);
                }
            }

            // The easing kind is read from the reader's current element, which is the Scale
            // element being dispatched.
            string easingTransformType = reader.GetAttribute("easing");
            if (easingTransformType != null)
            {
                easingTransformType = easingTransformType.ToLower();
            }
            float easingTimeValue = 0.0f;
            float.TryParse(easingTime, NumberStyles.Float, CultureInfo.InvariantCulture, out easingTimeValue);
            float easingSpeedValue = 0.0f;
            float.TryParse(easingSpeed, NumberStyles.Float, CultureInfo.InvariantCulture, out easingSpeedValue);
            Scale(obj.transform, scale, easingTransformType, easingTimeValue);
        }
    }

    /// <summary>
    /// Drives localScale directly, so unlike position and rotation no parent conversion is done. No
    /// easing sets localScale at once. Otherwise the clip plays on layer 1.
    /// </summary>
    private void Scale(Transform obj, Vector3 targetScale, string easingType, float easingTime)
    {
        AnimationClip scaleAnimationClip = new AnimationClip();
        if (string.IsNullOrEmpty(easingType))
        {
            easingType = string.Empty;
        }
        switch (easingType.Trim().ToLower())
        {
        case "easeinout":
            scaleAnimationClip.SetCurve(string.Empty, typeof(Transform), "localScale.x", AnimationCurve.EaseInOut(0.0f, obj.localScale.x, easingTime, targetScale.x));
            scaleAnimationClip.SetCurve(string.Empty, typeof(Transform), "localScale.y", AnimationCurve.EaseInOut(0.0f, obj.localScale.y, easingTime, targetScale.y));
            scaleAnimationClip.SetCurve(string.Empty, typeof(Transform), "localScale.z", AnimationCurve.EaseInOut(0.0f, obj.localScale.z, easingTime, targetScale.z));
            break;
        case "linear":
            scaleAnimationClip.SetCurve(string.Empty, typeof(Transform), "localScale.x", AnimationCurve.Linear(0.0f, obj.localScale.x, easingTime, targetScale.x));
            scaleAnimationClip.SetCurve(string.Empty, typeof(Transform), "localScale.y", AnimationCurve.Linear(0.0f, obj.localScale.y, easingTime, targetScale.y));
            scaleAnimationClip.SetCurve(string.Empty, typeof(Transform), "localScale.z", AnimationCurve.Linear(0.0f, obj.localScale.z, easingTime, targetScale.z));
            break;
        default:
            obj.localScale = targetScale;
            return;
        }
        scaleAnimationClip.name = "scriptedMoveToScaleAnimation";
        scaleAnimationClip.wrapMode = WrapMode.Once;
        
        Animation anim = obj.GetComponent<Animation>();
        if (!anim)
        {
            anim = obj.gameObject.AddComponent<Animation>();
        }
        anim.AddClip(scaleAnimationClip, scaleAnimationClip.name);
        anim[scaleAnimationClip.name].layer = 1;
        anim[scaleAnimationClip.name].blendMode = AnimationBlendMode.Blend;
        anim.Play(scaleAnimationClip.name);
    }

    /// <summary>
    /// Both names must resolve, and easing must be present, since ToLower is called on it. The
    /// target's world position, world rotation and localScale are applied to obj with the same
    /// easing and time.
    /// </summary>
    private void MoveToTransform(string objName, string targetName, string easingType, string easingTime, string easingSpeed)
    {
        GameObject obj = FindGameObject(objName);
        GameObject target = FindGameObject(targetName);
        

        easingType = easingType.ToLower();
        float easingTimeValue = 0.0f;
        float.TryParse(easingTime, NumberStyles.Float, CultureInfo.InvariantCulture, out easingTimeValue);
        float easingSpeedValue = 0.0f;
        float.TryParse(easingSpeed, NumberStyles.Float, CultureInfo.InvariantCulture, out easingSpeedValue);

        //Translate the object 
        Translate(obj.transform, target.transform.position, easingType, easingTimeValue);
        
        //Rotate the object
        Rotate(obj.transform, target.transform.rotation, easingType, easingTimeValue);
        
        //Scale the object
        Scale(obj.transform, target.transform.localScale, easingType, easingTimeValue);
    }

    /// <summary>
    /// Builds a curve from time to textCutoff and plays it on the writer's object, so the text is
    /// revealed as textCutoff rises. Speed is clamped to at least 0.001 seconds per step, so a
    /// speed of 0 or an unparsed speed still gives a valid curve.
    /// </summary>
    private void WriteText(TextWriter writer, string unitType, float writeSpeed, int textLength)
    {
        writer.textLength = textLength;
        writeSpeed = Mathf.Max(writeSpeed, 0.001f);

        // processing lists cutoff values, one per step: every index for letter, the index of each
        // space or line break for word, and the full length for any other unit.
        List<float> processing = new List<float>();
        switch (unitType)
        {
        case "letter":
            for (int i = 0; i < textLength; ++i)
            {
                processing.Add(i);
            }
            break;
        case "word":
            for (int i = 0; i < textLength; ++i)
            {
                //each is a stop, since newline begins a new paragraph and effectively a new window of time
                if (writer.text[i] == ' ' || writer.text[i] == '\n' || writer.text[i] == '\r')
                {
                    processing.Add(i);
                }
            }
            break;
        case "line":
            processing.Add(textLength);
            break;
        case "paragraph":
            processing.Add(textLength);
            break;
        default:
            processing.Add(textLength);
            break;
        }

        AnimationCurve writeCurve = new AnimationCurve();
        // Key i sits at i times speed. For letter with length 5 and speed 0.1, the keys are (0,0),
        // (0.1,1) up to (0.4,4), then a final key at (5+1)*0.1 = 0.6 with value 5. For word with
        // "hi yo" the keys are (0,2) and (0.2,5). For other units they are (0,5) and (0.2,5), so
        // the full text shows at once.
        for (int i = 0; i < processing.Count; ++i)
        {
            writeCurve.AddKey(i * writeSpeed, processing[i]);
        }
        writeCurve.AddKey((processing.Count + 1) * writeSpeed, textLength);

        AnimationClip writeClip = new AnimationClip();
        writeClip.name = "scriptedWriteTextAnimation";
        writeClip.wrapMode = WrapMode.Once;

        writeClip.SetCurve(string.Empty, typeof(TextWriter), "textCutoff", writeCurve);

        // An Animation component is added when the writer's object has none, and writer.animation
        // then finds it.
        if (writer.animation == null)
        {
            writer.gameObject.AddComponent<Animation>();
        }

        // The clip becomes the default clip and is also added by name, so Play can start it by
        // name. A later Write replaces the default clip.
        writer.animation.clip = writeClip;
        writer.animation.AddClip(writeClip, writeClip.name);
        writer.animation.Play(writeClip.name);
    }

    /// <summary>
    /// When IsEFIGS is false, leaving the scene clears and hides the native label that Write
    /// showed.
    /// </summary>
    private void OnDestroy()
    {
        if(!StringDB.instance.IsEFIGS())
        {
            NativeExtern.UI_SetLabelText(3,0,string.Empty);
            NativeExtern.UI_SetLabelHidden(3,0,1);
        }
    }
}
