/*
 * Parses text assets into lookup tables for the menu UI, then answers geometry queries from those
 * tables. The first read of UIData.instance builds the singleton, which reads every sprite-sheet
 * description into a map from sprite name to texture rectangle. It then reads every screen
 * coordinate file into a map keyed "screen-element" holding layout rectangles. Later lookups only
 * read these two maps and return fixed fallback values when a key is absent. Util is a separate
 * set of static helpers: angle math, a trimmed string comparison, even-pixel rounding,
 * PlayerPrefs-backed int collections, a short button re-enable coroutine, and placeholder ad bars
 * drawn from UIData sprites.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
//-----------------------------
using UnityEngine;
using LiftOff.Defs;
//-----------------------------

#pragma warning disable 162
#pragma warning disable 108
#pragma warning disable 618
#pragma warning disable 219

public class UIData
{
    /// <summary>
    /// Resource names of sprite-sheet description files. ReadTextureData loads them as TextAssets
    /// through RuntimeLoad, and the shell sheet name is also loaded as a texture by ShellTexture.
    /// </summary>
    private const string kShellSpriteSheetData            = "lo_ui_menus_sprite";
    private const string kFacebookSpriteSheetData         = "lo_ui_menus_facebook";
    private const string kShopSpriteSheetData             = "lo_ui_menus_sprite_2";
    private const string kLocalizedButtonsSheetDataFull   = "Localized Buttons/lo_ui_localized";
    private const string kLocalizedButtonsSheetDataNoAds  = "Localized Buttons/lo_ui_localized_noads";
    private const string kLocalizedWinMissEFSpriteSheetData = "lo_ui_localized_winmiss_EF";
    private const string kLocalizedWinMissIGSJKSpriteSheetData = "lo_ui_localized_winmiss_IGSJK";
    private const string kAchievementsSpriteSheetData     = "ui_achievements";
    private const string kLocalizedWinMissCRFBSpriteSheetData = "lo_ui_localized_winmiss_ChRuFiPor";

    /// <summary>
    /// Public screen keys. Each names a coordinate file, and callers pass the same string as
    /// screenKey to the Layout* lookups, because layout entries are stored under this string plus
    /// "-" plus the element name.
    /// </summary>
    public const string kFail                             = "lo_ui_Fail_coordinates";
    public const string kWin                              = "lo_ui_win_coordinate";
    public const string kLevelSelect                      = "lo_ui_level select_coordinates_adbar";
    public const string kFoxfireShop                      = "lo_ui_foxfire-shop_a_coordinates";
    public const string kFireworksShop                    = "lo_ui_fireworks-shop_a_coordinates";
    public const string kMainShop                         = "lo_ui_pre-shop_coordinates";
    public const string kAccessoriesShop                  = "lo_ui_accessories_shop_wguy_coordinates";

    private const string kFullVersionSheetData            = "lo_ui_localized_fullversion";
    private const string kNoAdsSheetData                  = "lo_ui_localized_noads";
    private const string kRestoreSheetData                = "lo_ui_localized_restorepurchases";
    public const string kMogaSheetData                    = "lo_moga_sprite";
    private const string kTrusteData                      = "lo_ui_truste_large";

    //texture offset
    private System.Collections.Generic.Dictionary<string, UITextureData> spriteSheetDataObjects;
    //layout offset
    private System.Collections.Generic.Dictionary<string, UILayoutData> screenObjects;

    /// <summary>
    /// Cached textures that their properties load on first access. A load that leaves the field
    /// null is retried on the next access.
    /// </summary>
    private Texture m_ShellTexture;
    private Texture m_FacebookTexture;
    private Texture m_FlowerTexture;
    
    /// <summary>
    /// Sheet list used when NativeExtern.RF_IsSamsungBuild() is true. It holds the full localized
    /// buttons and the full-version sheet. The other list swaps these for the no-ads and
    /// restore-purchases sheets.
    /// </summary>
    private readonly string[] ui_sprite_sheet_data = {
        kShellSpriteSheetData,
        kFacebookSpriteSheetData,
        kAchievementsSpriteSheetData,
        kShopSpriteSheetData,
        kLocalizedButtonsSheetDataFull,
        kLocalizedWinMissEFSpriteSheetData,
        kLocalizedWinMissIGSJKSpriteSheetData,
        kLocalizedWinMissCRFBSpriteSheetData,
        kFullVersionSheetData,
        kMogaSheetData,
        kTrusteData
    };
    
    private readonly string[] ui_sprite_sheet_data_ios_android = {
        kShellSpriteSheetData,
        kFacebookSpriteSheetData,
        kAchievementsSpriteSheetData,
        kShopSpriteSheetData,
        kLocalizedButtonsSheetDataNoAds,
        kLocalizedWinMissEFSpriteSheetData,
        kLocalizedWinMissIGSJKSpriteSheetData,
        kLocalizedWinMissCRFBSpriteSheetData,
        kNoAdsSheetData,
        kRestoreSheetData,
        kMogaSheetData,
        kTrusteData
    };
    
    /// <summary>
    /// Coordinate files parsed by ReadLayoutData, in this order. Order matters only for duplicate
    /// element names within one screen, since each screen key prefixes its own entries.
    /// </summary>
    private readonly string[] ui_screen_coord_data = {
        kFail,
        kLevelSelect, //includes adbar rects
        kWin,
        kMainShop,
        kFoxfireShop,
        kFireworksShop,
        kAccessoriesShop
    };
    
    /// <summary>
    /// Texture data is read before layout data. The two parses do not depend on each other, but
    /// both must finish before any lookup, because no lookup can reload them.
    /// </summary>
    private UIData() {
        //============================= Load .sprsheet (Sprite Textures) + .coord (GUIS Rect Layouts) files to generate screen layout systems
        ReadTextureData();
        ReadLayoutData();
    }

    /// <summary>
    /// Created only by the instance getter. After that it lives for the rest of the run, so the
    /// Samsung or other sheet choice made during its construction is never revisited.
    /// </summary>
    private static UIData shared_instance = null;
    /// <summary>
    /// Seven offsets paired by index with the seven entries of FireworkTexData. Each read builds a
    /// new array, so callers may change the result freely.
    /// </summary>
    public static Vector2[] FireworkOffsets 
    { 
        get { return new Vector2[] { new Vector2(14.2f, -19.22f), new Vector2(8.17f, -12.39f), new Vector2(-1.19f, -3.52f), new Vector2(-7.16f, 9.85f), new Vector2(-13.7f, 16.16f), new Vector2(-4f, -1f), Vector2.zero };}
    }
    
    /// <summary>
    /// Each element is a {position, size} pair from ShellTexData, in the same index order as
    /// FireworkOffsets. A sprite name missing from the sheets yields NNAIGUI.ZeroData in that slot
    /// instead of an error.
    /// </summary>
    public static Vector2[][] FireworkTexData {
        get
        {
            return new Vector2[][] {  instance.ShellTexData("fireworks_color_A"), instance.ShellTexData("fireworks_color_B"), instance.ShellTexData("fireworks_color_C"), instance.ShellTexData("fireworks_color_D"), instance.ShellTexData("fireworks_color_E"), instance.ShellTexData("fireworks_color_shadow"), instance.ShellTexData("fireworks_color_blk") };
        }
    }
    
    #region Update Sprite Sheet Pos/Size
    public Texture ShellTexture
    {
        get 
        {
            if (m_ShellTexture == null)
            {
                RuntimeLoad.AsTexture(kShellSpriteSheetData, out m_ShellTexture, false);
            }
            return m_ShellTexture; 
        }
    }

    public Texture FacebookTexture
    {
        get 
        {
            if (m_FacebookTexture == null)
            {
                RuntimeLoad.AsTexture(kFacebookSpriteSheetData, out m_FacebookTexture, false);
            }
            return m_FacebookTexture; 
        }
    }
    
    public Texture FlowerTexture
    {
        get 
        {
            if (m_FlowerTexture == null)
            {
                RuntimeLoad.AsTexture("lo_ui_texture", out m_FlowerTexture, false);
            }
            return m_FlowerTexture; 
        }
    }

    /// <summary>
    /// Lazy singleton. The first read does all file parsing on the calling thread, so that first
    /// access carries the whole loading cost.
    /// </summary>
    public static UIData instance
    {
        get
        {
            if (shared_instance == null)
            {
                shared_instance = new UIData();
            }
            return shared_instance;
        }
    }
    
    /// <summary>
    /// Builds screenObjects from every coordinate file that RuntimeLoad finds. A missing file is
    /// skipped silently, and lookups for its elements then return the sentinel values.
    /// </summary>
    private void ReadLayoutData ()
    {
        screenObjects = new System.Collections.Generic.Dictionary<string, UILayoutData>();
        
        foreach (string screenkey in ui_screen_coord_data)
        {
            UnityEngine.Object layout;
            if (RuntimeLoad.AsObject(screenkey, typeof(TextAsset), out layout))
            {
                TextAsset textAsset = (TextAsset)layout;
                string screenName = screenkey;
                
                // Splitting on '\n' leaves any '\r' at the line end. The regex still matches
                // because it stops after the last digit run.
                foreach (string s in textAsset.text.Split('\n'))
                {
                    if (!s.StartsWith("//"))
                    {
                        // Matches a line such as "#define btn_play\t\t10, 20, 100, 50". The name
                        // and the numbers must be separated by exactly two tabs, and each comma
                        // must be followed by one whitespace character. That line gives name
                        // "btn_play" and values {10, 20, 100, 50}, passed to UILayoutData in that
                        // order.
                        string pattern = @"#define\s+(.*)\t{2}([-]*\d+),\s([-]*\d+),\s([-]*\d+),\s([-]*\d+)";
                        Regex r = new Regex(pattern, RegexOptions.Singleline);
                        Match m = r.Match(s);
                        
                        while (m.Success)
                        {
                            string elementName = screenName + "-" + m.Groups[1].ToString().Trim();
                            // Groups.Count is 6 here (the whole match plus five captures), so vals
                            // holds the four numbers from groups 2 to 5.
                            int[] vals = new int[m.Groups.Count - 2];
                            
                            for (int i = 2; i < m.Groups.Count; i++)
                            {
                                vals[i-2] = int.Parse(m.Groups[i].ToString());
                            }
                            
                            UILayoutData layout_object = new UILayoutData(vals[0], vals[1], vals[2], vals[3]);
                            
                            // Renames repeated element names so that later entries are stored as
                            // well. The first "X" stays "X", the second becomes "X(0)", and the
                            // third probes "X(0)", finds it taken and becomes "X(1)". Callers
                            // reach them by passing "name(0)" and so on as the element.
                            string tempKey = elementName;
                            for( int i = 0; i < 20; i++ )
                            {
                                if( !screenObjects.ContainsKey(tempKey) )
                                {
                                    break;
                                }
                                tempKey = string.Format("{0}({1})", elementName, i);
                            }
                            elementName = tempKey;
                            
                            screenObjects.Add(elementName, layout_object);
                            
                            m = m.NextMatch();
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Builds spriteSheetDataObjects from blocks that begin with a "[sprite]" line, followed by
    /// lines such as "name=...", "x=...", "y=...", "w=...", "h=...", "frames=..." and "fps=...".
    /// </summary>
    private void ReadTextureData ()
    {
        spriteSheetDataObjects = new System.Collections.Generic.Dictionary<string, UITextureData>();
        
        string[] sheetfileArray;
        if (NativeExtern.RF_IsSamsungBuild()) 
        {
            sheetfileArray = ui_sprite_sheet_data;
        } 
        else 
        {
            sheetfileArray = ui_sprite_sheet_data_ios_android;
        }

        foreach (string texturekey in sheetfileArray)
        {
            UnityEngine.Object textureObj;
            if (RuntimeLoad.AsObject(texturekey, typeof(TextAsset), out textureObj))
            {
                TextAsset textAsset = (TextAsset)textureObj;
                UITextureData current_object = null;
                bool storeObject = false;
                
                // Each line is trimmed before matching, so indentation and a trailing '\r' are
                // ignored. Keys must still sit directly against '=', because parameter[0] is
                // compared untrimmed.
                foreach (string s in textAsset.text.Split('\n'))
                {
                    if (!s.StartsWith("//"))
                    {
                        string line = s.Trim();
                        
                        if (storeObject)
                        {
                            string[] parameter = line.Split('=');
                            if (parameter[0] == "name")
                                current_object.name = parameter[1].Trim();
                            if (parameter[0] == "x")
                                current_object.x = Int16.Parse(parameter[1]);
                            if (parameter[0] == "y")
                                current_object.y = Int16.Parse(parameter[1]);
                            if (parameter[0] == "w")
                                current_object.w = Int16.Parse(parameter[1]);
                            if (parameter[0] == "h")
                                current_object.h = Int16.Parse(parameter[1]);
                            if (parameter[0] == "frames")
                                current_object.frames = Int16.Parse(parameter[1]);
                            // The "fps" line closes the block, so it must come after every other
                            // field of that sprite; fields listed after it never reach the stored
                            // object. Values go through Int16.Parse, which throws on text that is
                            // not a number within the 16-bit range.
                            if (parameter[0] == "fps")
                            {
                                current_object.fps = Int16.Parse(parameter[1]);
                                
                                // When a name is already stored, the first sprite loaded under it
                                // is kept. Sheets earlier in the active list therefore take
                                // precedence.
                                if (spriteSheetDataObjects.ContainsKey(current_object.name))
                                    continue;
                                
                                spriteSheetDataObjects.Add(current_object.name, current_object);
                                
                                storeObject = false;
                            }
                        }
                        
                        else
                        {
                            if (line == "[sprite]")
                            {
                                storeObject = true;
                                current_object = new UITextureData();
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Returns null for a null or empty key, or for a name that no loaded sheet defined. Callers
    /// turn that null into zero vectors or NNAIGUI.ZeroData.
    /// </summary>
    private UITextureData GetTextureData(string key)
    {
        UITextureData uitextureobject = null;
        
        if ((!String.IsNullOrEmpty(key)))
        { 
            if (spriteSheetDataObjects.TryGetValue(key, out uitextureobject))
            {
                return uitextureobject;
            }
            return null;
        }
        
        return null;
    }
    
    /// <summary>
    /// Position of the "blackbar_options" sprite shifted by one unit on each axis. A missing sprite
    /// gives (1, 1).
    /// </summary>
    public Vector2 BlackBGPos
    {
        get { return ShellTexPos("blackbar_options") + Vector2.one; }
    }

    public Vector2 ShellTexPos(string key)
    {
        UITextureData uitextureobject = GetTextureData(key);
        if (uitextureobject != null)
        {
            return uitextureobject.Pos;
        }
        return Vector2.zero;
    }

    public Vector2 ShellTexSize(string key)
    {
        UITextureData uitextureobject = GetTextureData(key);
        if (uitextureobject != null)
        {
            return uitextureobject.Size;
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Returns a new two-element array {Pos, Size}, which is the pair format that NNAIGUI.AddSprite
    /// takes as separate arguments in CreateFakeAdBar.
    /// </summary>
    public Vector2[] ShellTexData(string key)
    {
        UITextureData uitextureobject = GetTextureData(key);
        if (uitextureobject != null)
        {
            return new Vector2[] { uitextureobject.Pos, uitextureobject.Size };
        }
        return NNAIGUI.ZeroData;
    }

    #region Localization Sprite Access

    /// <summary>
    /// Builds a sprite name from the current language abbreviation. An abbreviation A gives
    /// "A_fullversion_B", or "A_fullversion_P" when pressed is true, and that name is then looked
    /// up with ShellTexData.
    /// </summary>
    public Vector2[] GetLocalizedFullVersionSheet(bool pressed = false)
    {
        string langkey = StringDB.instance.GetLanguageNameAbbreviation((LANG)StringDB.instance.LangIndex);
        
        // A null abbreviation returns null here, unlike an unknown sprite name, which returns
        // NNAIGUI.ZeroData. Callers must handle both.
        if (langkey == null)
        {
            return null;
        }
        langkey += "_fullversion";
        
        if (pressed)
        {
            langkey += "_P";
        } 
        
        else 
        {
            langkey += "_B";
        }

        return UIData.instance.ShellTexData(langkey);
    }

    /// <summary>
    /// Same naming scheme as GetLocalizedFullVersionSheet with the "_restorepurchases" infix. Its
    /// sprites come from the restore sheet, which is loaded only in the non-Samsung list.
    /// </summary>
    public Vector2[] GetLocalizedRestoreSheet(bool pressed = false)
    {
        string langkey = StringDB.instance.GetLanguageNameAbbreviation((LANG)StringDB.instance.LangIndex);
        
        if (langkey == null)
        {
            return null;
        }
        langkey += "_restorepurchases";
        
        if (pressed)
        {
            langkey += "_P";
        } 
        
        else 
        {
            langkey += "_B";
        }
        
        return UIData.instance.ShellTexData(langkey);
    }
    
    #endregion
    #endregion
    #region GUIS Layout Coordinate Recovery
    /// <summary>
    /// Rebuilds the "screen-element" key exactly as ReadLayoutData wrote it, with "-" as separator.
    /// Returns null when the key is absent.
    /// </summary>
    private UILayoutData GetLayoutData(System.Collections.Generic.Dictionary<string, UILayoutData> dictionary, string screen, string element)
    {
        UILayoutData uilayoutobject = null;
        string key = string.Format("{0}-{1}", screen, element);
        
        if ((!String.IsNullOrEmpty(key)))
        { 
            if (dictionary.TryGetValue(key, out uilayoutobject))
            {
                return uilayoutobject;
            }
            return uilayoutobject;
        }
        
        return uilayoutobject;
    }
    
    /// <summary>
    /// A missing element gives (-1, -1, zLayer), because the z value is applied after the 2D
    /// lookup.
    /// </summary>
    public Vector3 LayoutCenterOffset(string screenKey, string layoutKey, float zLayer)
    {
        Vector2 val = LayoutCenterOffset(screenKey, layoutKey);
        return new Vector3(val.x, val.y, zLayer);
    }
    
    /// <summary>
    /// The (-1, -1) fallback is also a possible real offset, so callers cannot tell a miss from
    /// valid data by this value alone.
    /// </summary>
    public Vector2 LayoutCenterOffset(string screenKey, string layoutKey)
    {
        UILayoutData uilayoutobject = GetLayoutData(screenObjects, screenKey, layoutKey);
        if (uilayoutobject != null)
        {
            return uilayoutobject.CenterOffset;
        }
        return new Vector2(-1,-1);
    }

    public Vector2 LayoutSize (string screenKey, string layoutKey)
    {
        UILayoutData uilayoutobject = GetLayoutData(screenObjects, screenKey, layoutKey);
        if (uilayoutobject != null)
        {
            return uilayoutobject.Size;
        }
        return new Vector2(-1,-1);
    }
    
    public Vector2 LayoutTopLeftOffset (string screenKey, string layoutKey)
    {
        UILayoutData uilayoutobject = GetLayoutData(screenObjects, screenKey, layoutKey);
        if (uilayoutobject != null)
        {
            return uilayoutobject.TopLeftOffset;
        }
        return new Vector2(-1,-1);
    }
    
    public Vector2 LayoutTopLeft (string screenKey, string layoutKey)
    {
        UILayoutData uilayoutobject = GetLayoutData(screenObjects, screenKey, layoutKey);
        if (uilayoutobject != null)
        {
            return new Vector2(uilayoutobject.left, uilayoutobject.top);
        }
        return new Vector2(-1,-1);
    }
    
    /// <summary>
    /// These scalar lookups fall back to 0f rather than -1, so a missing element looks like a zero
    /// offset.
    /// </summary>
    public float LayoutTopOffset (string screenKey, string layoutKey)
    {
        UILayoutData uilayoutobject = GetLayoutData(screenObjects, screenKey, layoutKey);
        if (uilayoutobject != null)
        {
            return uilayoutobject.TopOffset;
        }
        return 0f;
    }
    
    public float LayoutLeftOffset (string screenKey, string layoutKey)
    {
        UILayoutData uilayoutobject = GetLayoutData(screenObjects, screenKey, layoutKey);
        if (uilayoutobject != null)
        {
            return uilayoutobject.LeftOffset;
        }
        return 0f;
    }

    //Provided Screen and Element Key, Return Normalized Top Left Offset of Element Rect
    public Vector2 LayoutViewportOffset(string screenKey, string layoutKey)
    {
        // Returns ViewportOffset from UILayoutData, or (-1, -1) when the screen and element pair
        // was never parsed.
        UILayoutData uilayoutobject = GetLayoutData(screenObjects, screenKey, layoutKey);
        if (uilayoutobject != null)
        {
            return uilayoutobject.ViewportOffset;
        }
        return new Vector2(-1,-1);
    }
    #endregion
}

/// <summary>
/// Stateless helpers. The persistence methods write to and read from PlayerPrefs keys chosen by the
/// caller.
/// </summary>
public static class Util
{
    /// <summary>
    /// Chooses which cross-product component SignedAngle reads as the normal of the plane: z for
    /// XY, x for YZ, y for XZ.
    /// </summary>
    public enum Axis
    {
        XY = 0,
        YZ,
        XZ
    };

    //---- Static Services
    #region Old Utility Functions
    public static void SetMaterial(Renderer renderer, Material mat)
    {
        renderer.material = mat;
    }
    
    /// <summary>
    /// Vector3.Angle gives an unsigned 0 to 180 degree angle, and the sign comes from the cross
    /// product. For v1 = (1,0,0), v2 = (0,1,0) and XY, cross.z = 1, giving +90. Swapping the
    /// arguments gives -90. A zero component (parallel vectors) counts as positive.
    /// </summary>
    public static float SignedAngle(Vector3 v1, Vector3 v2, Axis axis)
    {
        float angle = Vector3.Angle(v1, v2);
        var cross = Vector3.Cross(v1, v2);
        var sign = 1;
        
        switch (axis)
        {
            case Axis.XY:
                sign = (cross.z < 0) ? -1 : 1;
                break;
            case Axis.YZ:
                sign = (cross.x < 0) ? -1 : 1;
                break;
            case Axis.XZ:
                sign = (cross.y < 0) ? -1 : 1;
                break;
        }
        
        return sign * angle;
    }
    
    /// <summary>
    /// Uses the z term of the 2D cross product as the sign. For u = (1,0) and v = (0,1) it is 1, so
    /// +90, and the result is -90 with the arguments swapped.
    /// </summary>
    public static float SignedAngle(Vector2 u, Vector2 v)
    {
        float angle = Vector2.Angle(u, v);
        float sign = u.x * v.y - u.y * v.x;
        
        if (sign < 0)
        {
            return -angle;
        }
        return angle;
    }
    #endregion
    #region String Methods
    /// <summary>
    /// Compares the two strings as if trimmed, without allocating new strings, and ignores case. A
    /// null argument throws on its Length. A string that is empty after trimming sorts after any
    /// non-empty one.
    /// </summary>
    public static int TrimCompareIgnoreCase(string a, string b) //NOT MEANT FOR GENERAL USE
    {
        int aStart = 0;
        int bStart = 0;
        
        for (; aStart < a.Length && Char.IsWhiteSpace(a[aStart]); aStart++)
        ;
        for(; bStart < b.Length && Char.IsWhiteSpace(b[bStart]); bStart++)
        ;
        
        int aLen = a.Length - aStart;
        int bLen = b.Length - bStart;
        
        for(; aLen > 0 && Char.IsWhiteSpace(a[aStart + aLen - 1]); aLen--)
        ;
        for(; bLen > 0 && Char.IsWhiteSpace(b[bStart + bLen - 1]); bLen--)
        ;
        
        if (aLen == 0 && bLen == 0)
            return 0;
        
        if (aLen == 0)
            return 1;
        
        if (bLen == 0)
            return -1;
        
        // Compares only the shared length of the trimmed ranges with String.Compare and ignoreCase
        // set to true. When those characters match, the shorter string sorts first: " Ab " against
        // "abc" compares "Ab" with "ab", gets 0, then returns -1.
        int result = String.Compare(a, aStart, b, bStart, Mathf.Min(aLen, bLen), true);
        if (result == 0)
        {
            if (aLen < bLen)
                result--;
            if (aLen > bLen)
                result++;
        }
        return result;
    }
    #endregion
    #region Screen and Texture Rect conditioning
    /* Even objects are simple. Odd objects can cause texture filtering artifacting, because of bilinear blur.
    This method forces even pixel sizes, by rounding UP the pixel size */
    
    public static void SpriteFix(ref Vector2 vec)
    {
        // Truncates toward zero, then raises an odd value by one. For example 13.7 becomes 13 and
        // then 14, 12.9 becomes 12, and -3.2 becomes -3 and then -2.
        vec.x = (int)vec.x;

        vec.y = (int)vec.y;
        if (((int)vec.x) % 2 != 0)
        {
            vec.x = ((int)vec.x) + 1;
        }
        if (((int)vec.y) % 2 != 0)
        {
            vec.y = ((int)vec.y) + 1;
        }
    }
    
    /// <summary>
    /// Same even-rounding as the Vector2 overload. z is left unchanged.
    /// </summary>
    public static void SpriteFix(ref Vector3 vec)
    {
        vec.x = (int)vec.x;

        vec.y = (int)vec.y;
        if (((int)vec.x) % 2 != 0)
        {
            vec.x = ((int)vec.x) + 1;
        }
        if (((int)vec.y) % 2 != 0)
        {
            vec.y = ((int)vec.y) + 1;
        }
    }
    #endregion
    #region Device Rotation Utility
    /// <summary>
    /// These three return angles in radians derived from the quaternion components. GetYaw passes
    /// its argument to Mathf.Asin, which yields NaN if that value leaves [-1, 1], as can happen
    /// with a quaternion that is not unit length.
    /// </summary>
    public static float GetPitch( Quaternion q ) {
	    return Mathf.Atan2(2*q.y*q.z+2*q.w*q.x, q.w*q.w-q.x*q.x-q.y*q.y+q.z*q.z);
    }
    
    public static float GetYaw( Quaternion q ) {
	    return Mathf.Asin(-2*(q.x*q.z-q.w*q.y));
    }
    
    public static float GetRoll( Quaternion q ) {
	    return Mathf.Atan2(2*q.x*q.y+2*q.w*q.z,q.w*q.w+q.x*q.x-q.y*q.y-q.z*q.z);
    }
    #endregion
    #region Array Handling
    /// <summary>
    /// Single Value Array Population
    /// </summary>
    /// <param name="arr">The Array</param>
    /// <param name="defaultValue">The Value</param>
    public static void AutoPopulate<T>(this T[] arr, T defaultValue)
    {
        // Writes the same value into every slot. For reference types every slot then holds the
        // same object.
        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = defaultValue;
        }
    }
    #endregion
    #region HashSet Saving
    /// <summary>
    /// Produces "name[Total=n] | ( a b )". An empty set with no name gives "[Total=0] | ( )".
    /// Element order follows HashSet enumeration, and a null element throws at ToString.
    /// </summary>
    public static string PrintSet<T>(this System.Collections.Generic.HashSet<T> tSet)
    {
        return PrintSet<T>(tSet, string.Empty);
    }
    
    public static string PrintSet<T>(this System.Collections.Generic.HashSet<T> tSet, string name)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        
        sb.AppendFormat("{0}[Total={1}] | ( ", name, tSet.Count);
        
        foreach(T value in tSet)
        {
            sb.Append(value.ToString() + " ");
        }
        sb.Append(")");
        
        return sb.ToString();
    }
    
    public static string PrintList<T>(this System.Collections.Generic.List<T> list)
    {
        return PrintList<T>(list, string.Empty);
    }
    
    public static string PrintList<T>(this System.Collections.Generic.List<T> list, string name)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        
        sb.AppendFormat("{0}[Total={1}] | ( ", name, list.Count);
        
        // Same layout as PrintSet, but in list order.
        list.ForEach( (i) => {
            sb.Append(i.ToString() + " ");
        });
        sb.Append(")");
        
        return sb.ToString();
    }
    
    
    public static bool LoadListFromIntArray(ref System.Collections.Generic.List<int> list, string prefsKey)
    {
        return LoadListFromIntArray(ref list, prefsKey, null);
    }
    
    /// <summary>
    /// Returns true only when PlayerPrefsX gave a non-null array, and the list is then replaced by
    /// a new copy. On false, the list becomes a copy of defaultList if one is given. Otherwise an
    /// existing list is cleared in place, which other holders of that list also see, or a new empty
    /// list is made.
    /// </summary>
    public static bool LoadListFromIntArray(ref System.Collections.Generic.List<int> list, string prefsKey, System.Collections.Generic.IEnumerable<int> defaultList)
    {
        int[] array = PlayerPrefsX.GetIntArray(prefsKey);
        
        if (array != null)
        {
            list = new System.Collections.Generic.List<int>(array);
            return true;
        }
        else 
        {
            if (defaultList != null) {
                list = new System.Collections.Generic.List<int>(defaultList);
            } else {
                if (list != null)
                {
                    list.Clear();
                } else {
                    list = new System.Collections.Generic.List<int>();
                }
            }

            return false;
        }
    }
    
    public static bool LoadSetFromIntArray(ref System.Collections.Generic.HashSet<int> hSet, string prefsKey)
    {
        return LoadSetFromIntArray(ref hSet, prefsKey, null);
    }
    
    /// <summary>
    /// Same rules as LoadListFromIntArray for a HashSet. Duplicate stored values collapse into one
    /// entry.
    /// </summary>
    public static bool LoadSetFromIntArray(ref System.Collections.Generic.HashSet<int> hSet, string prefsKey, System.Collections.Generic.IEnumerable<int> defaultList)
    {
        int[] array = PlayerPrefsX.GetIntArray(prefsKey);
        
        if (array != null)
        {
            hSet = new System.Collections.Generic.HashSet<int>(array);
            return true;
        }
        else 
        {
            if (defaultList != null) {
                hSet = new System.Collections.Generic.HashSet<int>(defaultList);
            } else {
                if (hSet != null)
                {
                    hSet.Clear();
                } else {
                    hSet = new System.Collections.Generic.HashSet<int>();
                }
            }
            
            return false;
        }
    }
    
    /// <summary>
    /// Saves only when uid was not already present. The whole set is written with PlayerPrefsX and
    /// flushed at once with PlayerPrefs.Save, so each new id costs a full write.
    /// </summary>
    public static void TryAddUid(this System.Collections.Generic.HashSet<int> hSet, int uid, string saveKey, string description)
    {
        if (hSet.Add(uid))
        {
            PlayerPrefsX.SetIntArray(saveKey, hSet.ToArray());
            PlayerPrefs.Save();
        }
    }
    
    public static bool LoadIntArrayWithSize(ref int[] array, string prefsKey, int expectedSize)
    {
        return LoadIntArrayWithSize(ref array, prefsKey, expectedSize, null);
    }
    
    /// <summary>
    /// A stored array is accepted only when its length equals expectedSize. For example, a saved
    /// array of 5 with expectedSize 6 falls back to the default.
    /// </summary>
    public static bool LoadIntArrayWithSize(ref int[] array, string prefsKey, int expectedSize, int[] defaultArray)
    {
        int[] newArray = PlayerPrefsX.GetIntArray(prefsKey);
        
        if (newArray != null && newArray.Length == expectedSize)
        {
            array = newArray;
            return true;
        }
        else
        {
            if (defaultArray != null) {
                // The default array is assigned by reference, not copied, so later writes through
                // array also change defaultArray.
                array = defaultArray;
            } else {
                array = new int[expectedSize];
                array.AutoPopulate(0);
            }
            return false;
        }
    }
    #endregion
    #region Button State Control
    /// <summary>
    /// Coroutine, so it must be started with StartCoroutine to run. It disables the button, waits
    /// 0.1 s of scaled time through WaitForSeconds, then enables it again. If the button is
    /// disabled elsewhere during the wait, it is still enabled at the end.
    /// </summary>
    public static IEnumerator DelayUntilActive(GUIButton gb)
    {
        gb.SetEnabled(false);
        yield return new WaitForSeconds(.1f);
        gb.SetEnabled(true);
        yield return null;
    }
    
    public static IEnumerator DelayUntilActive(GUITouchButton gtb)
    {
        gtb.SetEnabled(false);
        yield return new WaitForSeconds(.1f);
        gtb.SetEnabled(true);
        yield return null;
    }
    #endregion
    #region AD BAR SUPPORT
    /// <summary>
    /// Copies the set into a new array of exactly Count elements, in enumeration order. TryAddUid
    /// uses it to save sets.
    /// </summary>
    public static T[] ToArray<T>(this System.Collections.Generic.HashSet<T> hSet)
    {
        T[] array = new T[hSet.Count];
        hSet.CopyTo(array);
        return array;
    }


    /// <summary>
    /// Creates two placeholder sprites at the bottom of the screen. Each y is -HalfScreenSize.y
    /// plus half its height so its lower edge meets the screen bottom: with a half height of 480
    /// and a height of 100, y is -430. The z values -20 and -30 place them on separate layers.
    /// </summary>
    public static void CreateFakeAdBar(ref Sprite xAdBar_AdMob, ref Sprite xAdBar_iAd, SpriteManager sm_main, GameObject parent)
    {
        Vector2[] dat = UIData.instance.ShellTexData("blackbar_options");
        Vector2[] missingtexdat = new Vector2[] { new Vector2(900, 780), Vector2.one };
        float iAdHeight = GameManager.instance.iPad ? 66f : 66f;
        float AdMobHeight = GameManager.instance.iPad ? 50f : 100f;
        float AdMobWidth = GameManager.instance.iPad ? 1024 : 640f;
        
        // The iAd placeholder spans ScreenSize.x and uses a fixed texture position with a 1x1
        // size. The AdMob placeholder takes the "blackbar_options" sprite, so it depends on UIData
        // having loaded the shell sheet.
        xAdBar_iAd = NNAIGUI.AddSprite("Dummy Nab/iAd", sm_main, parent, missingtexdat[0], missingtexdat[1], 
            new Vector3(0f, -GameManager.instance.HalfScreenSize.y + iAdHeight * .5f, -20f), new Vector2(GameManager.instance.ScreenSize.x, iAdHeight), false);
        xAdBar_AdMob = NNAIGUI.AddSprite("Dummy AdMob", sm_main, parent, dat[0], dat[1], 
            new Vector3(0f, -GameManager.instance.HalfScreenSize.y + AdMobHeight * .5f, 
            -30f), new Vector2(AdMobWidth, AdMobHeight), false);
    }
    
    /// <summary>
    /// Single-bar version that creates only the iAd placeholder, with the same position and size
    /// rules as the two-bar overload.
    /// </summary>
    public static void CreateFakeAdBar(ref Sprite xAdBar_iAd, SpriteManager sm_main, GameObject parent)
    {
        Vector2[] missingtexdat = new Vector2[] { new Vector2(900, 780), Vector2.one };
        float iAdHeight = GameManager.instance.iPad ? 66f : 66f;
        
        xAdBar_iAd = NNAIGUI.AddSprite("Dummy Nab/iAd", sm_main, parent, missingtexdat[0], missingtexdat[1], 
            new Vector3(0f, -GameManager.instance.HalfScreenSize.y + iAdHeight * .5f, -20f), new Vector2(GameManager.instance.ScreenSize.x, iAdHeight), false);
    }

    /// <summary>
    /// Either argument may be null and is then skipped. Visibility follows
    /// PlayerData.instance.FullVersion on every call, so a purchase made after creation hides both
    /// bars on the next call.
    /// </summary>
    public static void UpdateFakeAdBar(Sprite xAdBar_AdMob, Sprite xAdBar_iAd)
    {
        if (PlayerData.instance.FullVersion == false)
        {
            if (xAdBar_AdMob != null)
            {
                if (xAdBar_AdMob.hidden)
                {
                    xAdBar_AdMob.hidden = false;
                }
                
                // Labels are centred vertically 33 units above the screen bottom and inset 10
                // units from each side. The second label mirrors the first with right alignment.
                NNAIGUI.DrawStringWithShadow(1, "[iAd/Galtano Ad]", 
                    new Vector3(-GameManager.instance.HalfScreenSize.x + 10f, -GameManager.instance.HalfScreenSize.y + 33f, 0f), 
                    .5f, 
                    BitmapFontHorizontalAlignment.LEFT, BitmapFontVerticalAlignment.MIDDLE, Color.white);
                
                NNAIGUI.DrawStringWithShadow(1, "[iAd/Galtano Ad]", 
                    new Vector3(GameManager.instance.HalfScreenSize.x - 10f, -GameManager.instance.HalfScreenSize.y + 33f, 0f), 
                    .5f, 
                    BitmapFontHorizontalAlignment.RIGHT, BitmapFontVerticalAlignment.MIDDLE, Color.white);
            }
            
            if (xAdBar_iAd != null)
            {
                if (xAdBar_iAd.hidden)
                {
                    xAdBar_iAd.hidden = false;
                }
                
                NNAIGUI.DrawStringWithShadow(1, "[AdMob Ad]", 
                    new Vector3(0, -GameManager.instance.HalfScreenSize.y + 33f, 0f), 
                    .5f, 
                    BitmapFontHorizontalAlignment.CENTER, BitmapFontVerticalAlignment.MIDDLE, Color.white);
            }
        }
        
        else
        {
            // The full version hides both placeholders. The hidden flag is set only when it
            // changes.
            if (xAdBar_AdMob != null)
            {
                if (!xAdBar_AdMob.hidden)
                    xAdBar_AdMob.hidden = true;
            }
            
            if (xAdBar_iAd != null)
            {
                if (!xAdBar_iAd.hidden)
		            xAdBar_iAd.hidden = true;
            }
        }
    }
    #endregion
}
