/*
 * Static helpers for a Unity menu GUI. They supply layout values (panel sizes, viewport positions,
 * atlas rectangles from UIData) and convert between viewport fractions, top-left pixel coordinates
 * and screen-centred offsets, all measured against GameManager.instance.ScreenSize. They also
 * build GUI objects (cameras, sprite managers, sprites, buttons, sliders, panels): each builder
 * creates a GameObject, puts it on Layer.Gui where a layer is set, parents it and fills in a
 * component's fields. Many getters branch on GameManager.instance.iPad, iPhoneAspect or
 * PlayerData.instance.FullVersion and are recomputed on every read. GUICam is shared state:
 * CreateGUICamera stores it, FindGUICamera prefers it and ClearGUICam destroys it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Every member is static, so the only state kept between calls is in the public static fields
/// below, GUICam above all.
/// </summary>
public class NNAIGUI
{
	public const string kSpriteVertexColorBlend = "LiftOff/Sprite/VertexColorBlend";
	public const string kSimpleSprite = "LiftOff/Sprite/Simple";
	/// <summary>
	/// CreateSpriteManager compares its texture name against kMenuUITextureName,
	/// kFacebookUITextureName and kFlowerTextureName to pick a texture already held by UIData; any
	/// other name is loaded through RuntimeLoad instead.
	/// </summary>
	public const string kMenuUITextureName = "lo_ui_menus_sprite";
	public const string kShopUITextureName = "lo_ui_menus_sprite_2";
	public const string kFlowerTextureName = "lo_ui_texture";
	public const string kLocalizedTitleButtonsFull = "Localized Buttons/lo_ui_localized";
	public const string kLocalizedTitleButtonsNoAds = "Localized Buttons/lo_ui_localized_noads";
	public const string kLocalizedWinFailEFName = "lo_ui_localized_winmiss_EF";
	public const string kLocalizedWinFailIGSJKName = "lo_ui_localized_winmiss_IGSJK";
	public const string kPopupTextureName = "popup";
	public const string kTMSign = "TM";
	public const string kFacebookUITextureName = "lo_ui_menus_facebook";
	public const string kAchievementsTextureName = "ui_achievements";
	public const string kLocalizedWinFailCRFBName = "lo_ui_localized_winmiss_ChRuFiPor";
	public const string kLocalizedTitleUICRFBName = "lo_ui_localized_buttons_ChRuFiPor";
	public const string kLocalizedFullVersionName = "lo_ui_localized_fullversion";
	public const string kLocalizedNoAdsName = "lo_ui_localized_noads";
	public const string kLocalizedRestoreName = "lo_ui_localized_restorepurchases";
	public const string kMogaSpriteName = "lo_moga_sprite";
	public const int L0_90_3004 = 0;
	public const int L9_12_3020 = 1;
	
	public static Color FadedColor = new Color(0.3f, 0.3f, 0.3f, 1f);
	public static float twitterXOffset = 0.05f;
	public static float facebookXOffset = 0.15f;
	public static float twfbYOffset = 0.04f;
	/// <summary>
	/// Set by the CreateGUICamera overloads that build a camera, read first by FindGUICamera and
	/// destroyed by ClearGUICam. Making a new GUI camera overwrites this reference but leaves the
	/// earlier camera's GameObject in the scene.
	/// </summary>
	public static Camera GUICam = null;
	
	public static Vector2[] ZeroData {
		get { return new Vector2[2] {Vector2.zero, Vector2.zero}; }
	}
	
	/// <summary>
	/// Atlas lookups come in pairs: when GameManager.instance.iPad is true the plain key is used,
	/// otherwise the same key with an "_iphone" suffix. The value comes from UIData.instance on
	/// every read; nothing is cached here.
	/// </summary>
	public static Vector2[] BackUpData {
		get {
			if(GameManager.instance.iPad)
				return UIData.instance.ShellTexData("back_up");
			return UIData.instance.ShellTexData("back_up_iphone");
		}
	}
	
	/// <summary>
	/// Pressed-state partner of BackUpData, with the same iPad / "_iphone" key choice.
	/// </summary>
	public static Vector2[] BackDownData {
		get {
			if(GameManager.instance.iPad)
				return UIData.instance.ShellTexData("back_down");
			return UIData.instance.ShellTexData("back_down_iphone");
		}
	}	
	
	/// <summary>
	/// Shop button normal and pressed rectangles, chosen like the back button data.
	/// </summary>
	public static Vector2[] ShopUpData {
		get {
			if(GameManager.instance.iPad)
				return UIData.instance.ShellTexData("shop_up");
			return UIData.instance.ShellTexData("shop_up_iphone");
		}
	}
	
	public static Vector2[] ShopDownData {
		get {
			if(GameManager.instance.iPad)
				return UIData.instance.ShellTexData("shop_down");
			return UIData.instance.ShellTexData("shop_down_iphone");
		}
	}		
	
	/// <summary>
	/// Leaderboard button rectangles; the Down getter below is the pressed state.
	/// </summary>
	public static Vector2[] LeaderBUpData {
		get {
			if(GameManager.instance.iPad)
				return UIData.instance.ShellTexData("leaderb_up");
			return UIData.instance.ShellTexData("leaderb_up_iphone");
		}
	}
	
	public static Vector2[] LeaderBDownData {
		get {
			if(GameManager.instance.iPad)
				return UIData.instance.ShellTexData("leaderb_down");
			return UIData.instance.ShellTexData("leaderb_down_iphone");
		}
	}		
	
	/// <summary>
	/// The Twitter, Facebook and badge getters follow the same key pairing; FacebookBadgeData has
	/// no up/down pair.
	/// </summary>
	public static Vector2[] TwitterBUpData {
        get
        {
            if (GameManager.instance.iPad)
                return UIData.instance.ShellTexData("twitter_up");
            return UIData.instance.ShellTexData("twitter_up_iphone");
        }
	}	
	
	public static Vector2[] TwitterBDownData {
        get
        {
            if (GameManager.instance.iPad)
                return UIData.instance.ShellTexData("twitter_down");
            return UIData.instance.ShellTexData("twitter_down_iphone");
        }
	}	
	
	public static Vector2[] FacebookBUpData {
        get
        {
            if (GameManager.instance.iPad)
                return UIData.instance.ShellTexData("facebook_up");
            return UIData.instance.ShellTexData("facebook_up_iphone");
        }
	}	
	
	public static Vector2[] FacebookBDownData {
        get
        {
            if (GameManager.instance.iPad)
                return UIData.instance.ShellTexData("facebook_down");
            return UIData.instance.ShellTexData("facebook_down_iphone");
        }
	}	
	
	public static Vector2[] FacebookBadgeData {
        get
        {
            if (GameManager.instance.iPad)
                return UIData.instance.ShellTexData("facebook_badge");
            return UIData.instance.ShellTexData("facebook_badge_iphone");
        }
	}	
	
	/// <summary>
	/// Trophy and options button rectangles, again one key per device branch.
	/// </summary>
	public static Vector2[] TrophyUpData {
		get {
			if(GameManager.instance.iPad)
				return UIData.instance.ShellTexData("trophy_up");
			return UIData.instance.ShellTexData("trophy_up_iphone");
		}
	}
	
	public static Vector2[] TrophyDownData {
		get {
			if(GameManager.instance.iPad)
				return UIData.instance.ShellTexData("trophy_down");
			return UIData.instance.ShellTexData("trophy_down_iphone");
		}
	}		
	
	public static Vector2[] OptionsUpData {
		get {
			if(GameManager.instance.iPad)
				return UIData.instance.ShellTexData("options_up");
			return UIData.instance.ShellTexData("options_up_iphone");
		}
	}
	
	public static Vector2[] OptionsDownData {
		get {
			if(GameManager.instance.iPad)
				return UIData.instance.ShellTexData("options_down");
			return UIData.instance.ShellTexData("options_down_iphone");
		}
	}
	
    public static Vector2 SmallerHeaderPanelSize {
		get { return new Vector2(524, 73); }
	}
	
	/// <summary>
	/// Centres the smaller header horizontally at a fixed 44 from the top edge; with a ScreenSize
	/// width of 1024 this gives x = 512 - 262 = 250.
	/// </summary>
	public static Vector2 SmallerHeaderTopLeft {
		get { return new Vector2(GameManager.instance.ScreenSize.x / 2 - SmallerHeaderPanelSize.x / 2, 44); }
	}

    /// <summary>
    /// Converts a fixed viewport point to a centre offset; with a 1024x768 ScreenSize, (0.5,
    /// 0.92838544) becomes (0, 713 - 384) = (0, 329).
    /// </summary>
    public static Vector2 HeaderPanelOffset
    {
        get
        {
            Vector2 ssOffset = new Vector2(0.5f, 0.92838544f);
            return ViewportToCenterOffset(ssOffset);
        }
    }
	
	/// <summary>
	/// Header text scale; the non-iPad branch uses a smaller 8.8.
	/// </summary>
	public static float HeaderCharacterSize {
		get { 
			if(GameManager.instance.iPad)
				return 10.0f;
			return 8.8f;
		}
	}

    /// <summary>
    /// Slightly higher than HeaderPanelOffset's viewport y, so the text sits a little above the
    /// panel's centre.
    /// </summary>
    public static Vector2 HeaderTextOffset
    {
        get
        {
            Vector2 ttmOffset = new Vector2(0.5f, 0.9349f);
            return ViewportToCenterOffset(ttmOffset);
        }
    }	
	
	public static Vector2 HeaderPanelSize {
		get { 
			if(GameManager.instance.iPad)
				return new Vector2(482, 62);
			return new Vector2(452, 50);
		}
	}
	
	/// <summary>
	/// On iPad the size comes from the "PANEL" entry of the fail-screen layout held by UIData;
	/// otherwise a fixed 800x500 is used.
	/// </summary>
	public static Vector2 FailPanelSize {
		get {  
			if(GameManager.instance.iPad)
				return UIData.instance.LayoutSize("lo_ui_Fail_coordinates", "PANEL");
			return new Vector2(800, 500);
		}
	}
	
	/// <summary>
	/// Centre offset of the fail panel, read from the same layout entry as FailPanelSize on iPad,
	/// or a fixed 30 units down elsewhere.
	/// </summary>
	public static Vector2 FailPanelOffset {
		get {  
			if(GameManager.instance.iPad)
				return UIData.instance.LayoutCenterOffset("lo_ui_Fail_coordinates", "PANEL");
			return new Vector2(0, -30);
		}
	}
	
	/// <summary>
	/// Viewport position of the retry button, read from a named element of the fail layout on iPad
	/// and from a fixed fraction elsewhere.
	/// </summary>
	public static Vector2 FailRetryPos {
		get {  
			if(GameManager.instance.iPad)
				return UIData.instance.LayoutViewportOffset("lo_ui_Fail_coordinates", "LEVEL SELECT BUTTON COPY 2");
			return new Vector2(0.7921875f, 0.194375f);
		}
	}
	
	/// <summary>
	/// Same source rules as FailRetryPos; in the fixed branch both buttons share y = 0.194375 and
	/// differ only in x.
	/// </summary>
	public static Vector2 FailLevelSelectPos {
		get {  
			if(GameManager.instance.iPad)
				return UIData.instance.LayoutViewportOffset("lo_ui_Fail_coordinates", "RETRY SELECT BUTTON");
			return new Vector2(0.6276042f, 0.194375f);
		}
	}
	
	/// <summary>
	/// Centre offset for the fail caption sprite, read from the "FAIL!" layout entry on iPad.
	/// </summary>
	public static Vector2 FailTextSpriteOffset {
		get {  
			if(GameManager.instance.iPad)
				return UIData.instance.LayoutCenterOffset("lo_ui_Fail_coordinates", "FAIL!");
			return new Vector2(-188.5f, 130);
		}
	}
	
	public static Vector2 LevelSelectPanelSize {
		get {
			if(GameManager.instance.iPad)
				return new Vector2(815, 517);
			return new Vector2(815, 500);
		}
	}
	
	/// <summary>
	/// Level-select panel offset: further down on iPad (-42.5) than elsewhere (-20).
	/// </summary>
	public static Vector2 LevelSelectPanelOffset {
		get {  
			if(GameManager.instance.iPad)
				return new Vector2(0, -42.5f);
			return new Vector2(0, -20);
		}
	}

    /// <summary>
    /// Kept as subtractions of two terms; on iPad this evaluates to (7.5, 275.5) and otherwise to
    /// (0, 230).
    /// </summary>
    public static Vector2 HeaderPageSpriteOffset
    {
        get
        {
            if (GameManager.instance.iPad)
                return new Vector2(7.5f, 330f - 54.5f);
            return new Vector2(0, 275 - 45.0f);
        }
    }
	
	/// <summary>
	/// Width 580 on both branches; only the height differs (586 vs 526).
	/// </summary>
	public static Vector2 TabbedPanelSize {
		get { 
			Vector2 size = Vector2.zero;
			if(GameManager.instance.iPad)
				size = new Vector2(580f, 586);
			else
				size = new Vector2(580f, 526);
			return size;
		}
	}
	
	/// <summary>
	/// When GameManager.instance.iPhoneAspect is true the offset depends on iPad; for other aspects
	/// one fixed (-250, -56) is used whatever the device.
	/// </summary>
	public static Vector2 TabbedPanelOffset {
		get { 
            if (GameManager.instance.iPhoneAspect)
            {
                Vector2 offset = Vector2.zero;
                if (GameManager.instance.iPad)
                    offset = new Vector2(-192f, -56);
                else
                    offset = new Vector2(-180f, -44);
                return offset;
            }
            else
            {
                Vector2 offset = Vector2.zero;
                offset = new Vector2(-250f, -56);
                return offset;
            }
		}
	}	

	/// <summary>
	/// Fixed toolbar size in pixels, the same on every device.
	/// </summary>
	public static Vector2 TabbedPanelToolbarSize {
		get { return new Vector2(527, 36); }
	}	
	
	public static float TabbedPanelToolbarEdgeOffset {
		get { return 26f; }
	}

	/// <summary>
	/// World-space offset of the tabbed panel toolbar, per device branch.
	/// </summary>
	public static Vector2 TabbedPanelToolbarWorldOffset {
		get { 
			Vector2 offset = Vector2.zero;
			if(GameManager.instance.iPad)
				offset = new Vector2(-198f, -313f);
			else
				offset = new Vector2(-185.6f,-275.7f);
			return offset;
		}
	}
	
	/// <summary>
	/// Same as TabbedPanelToolbarWorldOffset on iPad; on the other branch y is 2 units lower
	/// (-277.7).
	/// </summary>
	public static Vector2 TabbedPanelToolbarWorldOffsetSocial {
		get { 
			Vector2 offset = Vector2.zero;
			if(GameManager.instance.iPad)
				offset = new Vector2(-198f, -313f);
			else
				offset = new Vector2(-185.6f, (-275.7f-2.0f));
			return offset;
		}
	}
	
	public static Vector2 TabbedPanelShopSize {
		get { 
			if(GameManager.instance.iPad)
				return new Vector2(565f, 515f);
			return new Vector2(565f, 300);
		}
	}
	
	/// <summary>
	/// The left and right arrow x fractions (0.2339 and 0.7671) sum to about 1, so the arrows
	/// mirror each other about the vertical midline at the same height.
	/// </summary>
	public static Vector2 LeftArrowHeaderOffset {
		get 
		{
			Vector2 offset = new Vector2(0.23388672f,0.9264323f);
			return ViewportToCenterOffset(offset);
		}
	}
	
	public static Vector2 RightArrowHeaderOffset {
		get 
		{
            Vector2 offset = new Vector2(0.76708984f, 0.9264323f);
			return ViewportToCenterOffset(offset);
		}
	}	
	
	/// <summary>
	/// Viewport position whose y depends on both device and PlayerData.instance.FullVersion;
	/// FullVersion true uses the smaller y on each branch.
	/// </summary>
	public static Vector2 DevSceneBtnPos {
		get { 
			if(GameManager.instance.iPad)
			{
                if (PlayerData.instance.FullVersion)
                    return new Vector2(0.5f, 0.083334f);
                else
                    return new Vector2(0.5f, 0.1413f);
			}
			
            if (PlayerData.instance.FullVersion)
                return new Vector2(0.500f, 0.095f);
            else
                return new Vector2(0.5f, 0.195f);
		}
	}		
	
	/// <summary>
	/// Back and shop buttons share the same y on each branch (0.9456 on iPad, 0.906 otherwise) and
	/// sit at opposite x edges.
	/// </summary>
	public static Vector2 BackBtnPos {
		get { 
			if(GameManager.instance.iPad)
				return new Vector2(0.0415f,0.9456f);
            return new Vector2(0.063f, 0.906f);
		}
	}	
	
	public static Vector2 OptionsBtnPos {
		get { 
			if(GameManager.instance.iPad)
				return new Vector2(0.9585f,0.5f);
            return new Vector2(0.934589f, 0.5f);
		}
	}		
	
	public static Vector2 ShopBtnPos {
		get { 
			if(GameManager.instance.iPad)
				return new Vector2(0.9585f,0.9456f);
            return new Vector2(0.937f, 0.906f);
		}
	}		
	
	/// <summary>
	/// Both branches return the same point (0.1, 0.1).
	/// </summary>
	public static Vector2 SubmitBtnPos {
		get { 
			if(GameManager.instance.iPad)
				return new Vector2(0.1f,0.1f);
			return new Vector2(0.1f,0.1f);
		}
	}		
	
	/// <summary>
	/// Achievements, Twitter, Facebook and Leaderboard positions form one row: each uses the same y
	/// rule as DevSceneBtnPos's x-branch pairing (0.053334 or 0.1413 on iPad, 0.095 or 0.195
	/// otherwise), with x stepping left to right.
	/// </summary>
	public static Vector2 AchievBtnPos {
		get { 
			if(GameManager.instance.iPad)
			{
                if (PlayerData.instance.FullVersion)
                    return new Vector2(0.0415f, 0.053334f);
                else
                    return new Vector2(0.0415f, 0.1413f);
			}
			
            if (PlayerData.instance.FullVersion)
                return new Vector2(0.063f , 0.095f);
            else
                return new Vector2(0.063f, 0.195f);
		}
	}
	
	public static Vector2 LeaderBtnPos {
		get { 
			if(GameManager.instance.iPad)
			{
                if (PlayerData.instance.FullVersion)
                    return new Vector2(0.9585f, 0.053334f);
                else
                    return new Vector2(0.9585f, 0.1413f);
			}

            if (PlayerData.instance.FullVersion)
                return new Vector2(0.937f, 0.095f);
            else
                return new Vector2(0.937f, 0.195f);
		}
	}		
	
	public static Vector2 TwitterBtnPos {
		get { 
			if(GameManager.instance.iPad)
			{
                if (PlayerData.instance.FullVersion)
                    return new Vector2(0.3415f, 0.053334f);
                else
                    return new Vector2(0.3415f, 0.1413f);
			}

            if (PlayerData.instance.FullVersion)
                return new Vector2(0.363f, 0.095f);
            else
                return new Vector2(0.363f, 0.195f);
		}
	}		
	
	public static Vector2 FacebookBtnPos {
		get { 
			if(GameManager.instance.iPad)
			{
                if (PlayerData.instance.FullVersion)
                    return new Vector2(0.6585f, 0.053334f);
                else
                    return new Vector2(0.6585f, 0.1413f);
			}

            if (PlayerData.instance.FullVersion)
                return new Vector2(0.637f, 0.095f);
            else
                return new Vector2(0.637f, 0.195f);
		}
	}		
    
    /// <summary>
    /// Derived from ShopBtnPos; on iPad this is (0.9585 - 0.015, 0.9456 - 0.15) = (0.9435, 0.7956).
    /// </summary>
    public static Vector2 FacebookBtnResPos
    {
        get
        {
            return ShopBtnPos + new Vector2(-0.015f, -0.15f);
        }
    }	
    
    /// <summary>
    /// One more 0.15 step down from FacebookBtnResPos, so on iPad (0.9435, 0.6456).
    /// </summary>
    public static Vector2 TwitterBtnResPos
    {
        get
        {
            return FacebookBtnResPos + new Vector2(0, -0.15f);
        }
    }	

	public static float FoxfireFontScale
	{
		get
		{
			return 0.3f;
		}
	}
	
	/// <summary>
	/// Icon position near the top right; iPhoneAspect picks x 0.853 and other aspects push it to
	/// 0.95.
	/// </summary>
	public static Vector2 FoxfireOffset {
		get 
		{
			if(GameManager.instance.iPhoneAspect)
                return ViewportToCenterOffset(new Vector2(0.853027f, 0.932292f));
            return ViewportToCenterOffset(new Vector2(0.95f, 0.932292f));
		}
	}	
	
	/// <summary>
	/// Returned as Vector3 through the Vector2 conversion, so z is always 0; the text sits about
	/// 0.03 of the width right of the icon on each branch.
	/// </summary>
	public static Vector3 FoxfireTextOffset {
		get { 
			if(GameManager.instance.iPhoneAspect)
                return ViewportToCenterOffset(new Vector2(0.885254f, 0.932292f));
            return ViewportToCenterOffset(new Vector2(0.98f, 0.932292f));
		}
	}		
	
	public static Vector2 FailItemAreaSize
	{
		get { return new Vector2(414, 369); }
	}
	
	/// <summary>
	/// Only the y component changes by device: 132 on iPad, 82 otherwise.
	/// </summary>
	public static Vector2 FailItemCenterOffset {
		get { 
			if(GameManager.instance.iPad)
				return new Vector2(233, 132);
			return new Vector2(233, 82);
		}
	}
	
	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, but GUICam is nulled at once, so
	/// FindGUICamera stops returning it straight away.
	/// </summary>
	public static void ClearGUICam()
	{
		if(GUICam != null)
		{
			UnityEngine.Object.Destroy(GUICam.gameObject);
			GUICam = null;			
		}
	}

	/// <summary>
	/// Walks the whole hierarchy. Without overrideCurrent only objects still on layer 0 are
	/// changed, but recursion continues into every child either way, so a child on layer 0 under an
	/// already-layered parent is still set.
	/// </summary>
	public static void SetGameObjectLayer(GameObject obj, bool overrideCurrent, int layer)
	{
        if (obj == null)
            return;

        if (overrideCurrent || (obj.layer == 0))
        {
            obj.layer = layer;
        }

        foreach (Transform trans in obj.transform)
        {
            NNAIGUI.SetGameObjectLayer(trans.gameObject, overrideCurrent, layer);
        }
    }
	
	/// <summary>
	/// Sets the active flag on the object and explicitly on every descendant, so children's own
	/// flags end up matching status too. Only a GameObject or Transform is acted on; any other
	/// UnityEngine.Object type does nothing.
	/// </summary>
	public static void SetObjectActive(UnityEngine.Object obj, bool status)
	{
		if(obj == null)
			return;

		Transform trans = null;
		if(obj is GameObject)
		{
			GameObject go = obj as GameObject;
			go.SetActive(status);
			trans = go.transform;
		}
		else if(obj is Transform)
		{
			Transform t = obj as Transform;
			t.gameObject.SetActive(status);
			trans = t;
		}
		
		if(trans != null)
		{
			foreach(Transform t in trans)
			{
				SetObjectActive(t.gameObject, status);
			}
		}
		else
		{			
			return;
		}
	}
	
	/// <summary>
	/// Counts descendants only; the root itself is not included. The pair's x holds the number of
	/// active objects and y the inactive ones.
	/// </summary>
	public static IntPair CountGameObjectStatus(GameObject obj)
	{
		IntPair l_IntPair = new IntPair(0, 0);
		foreach (var trans in obj.transform)
		{
			_CountGameObjectStatus( ((Transform)trans).gameObject, ref l_IntPair );
		}
		
		return l_IntPair;
	}
	
	/// <summary>
	/// Uses the legacy GameObject.active flag; each object adds 1 to exactly one of the two
	/// counters before its children are visited.
	/// </summary>
	private static void _CountGameObjectStatus(GameObject obj, ref IntPair p)
	{
		if(obj.active == true)
			p.x = p.x + 1;
		else
			p.y = p.y + 1;
		
		foreach (var trans in obj.transform)
		{
			_CountGameObjectStatus(((Transform)trans).gameObject, ref p);
		}
		
		return;
	}
	
	/// <summary>
	/// Adds the number of all descendants to count without resetting it, so the caller must start
	/// count at 0 for a plain total.
	/// </summary>
	public static void CountChildrenOfGameObject(GameObject obj, ref int count)
	{
        foreach (Transform trans in obj.transform)
        {
            count = count + 1;

            CountChildrenOfGameObject(trans.gameObject, ref count);
        }        
    }
	
	/// <summary>
	/// Builds a text listing of every descendant, first by Transform name and then by GameObject
	/// name, using the two list helpers below; the root is not listed.
	/// </summary>
	public static void GetTransforms(Transform t)
	{
		List<Transform> transList = TransformToList(t);
		List<GameObject> goList = GameObjectToList(t.gameObject);
		
		string output = String.Empty;
		
		output += "----------\nTRANSFORMS:\n";
		transList.ForEach((Transform o)=> { output += o.name + "\n"; });
		output += "----------\nGAME OBJECTS:\n";
		goList.ForEach((GameObject o)=> { output += o.name + "\n"; });
	}
	
	/// <summary>
	/// Depth-first pre-order: each child is added before its own descendants, and the root
	/// transform is excluded.
	/// </summary>
	public static List<Transform> TransformToList(Transform inTransform)
	{
		List<Transform> l_Temp = new List<Transform>();
		foreach (Transform trans in inTransform)
		{
			if(trans != null)
				l_Temp.Add(trans);			
			l_Temp.AddRange(TransformToList(trans));
		}
		
		return l_Temp;
	}
	
	/// <summary>
	/// Same traversal as TransformToList but collects GameObjects.
	/// </summary>
	static List<GameObject> GameObjectToList(GameObject inGameObject)
	{
		List<GameObject> l_Temp = new List<GameObject>();
		foreach (Transform trans in inGameObject.transform)
		{
			if(trans != null)
				l_Temp.Add(trans.gameObject);
			l_Temp.AddRange(GameObjectToList(trans.gameObject));
		}
		
		return l_Temp;
	}

	/// <summary>
	/// With no parent the camera name becomes "GUI Camera (-)".
	/// </summary>
	public static Camera CreateGUICamera()
	{
		return CreateGUICamera(null, "-");
	}	
	
	/// <summary>
	/// The empty name is only used when parent is null, giving "GUI Camera ()"; with a parent the
	/// parent's name is used instead.
	/// </summary>
	public static Camera CreateGUICamera(GameObject parent)
	{
		return CreateGUICamera(parent, String.Empty);
	}

	public static Camera CreateGUICamera(string name)
	{
		return CreateGUICamera(null, name);
	}
	
	/// <summary>
	/// Builds an orthographic camera that renders only Layer.Gui, stores it in GUICam and returns
	/// it.
	/// </summary>
	public static Camera CreateGUICamera(GameObject parent, string name)
	{
		GameObject guicamObj = new GameObject("GUI Camera");
		Camera guicam = guicamObj.AddComponent<Camera>();
		guicam.orthographic = true;
		CameraSettings.SetGUIOrthographicSize(guicam);
		guicam.backgroundColor = new Color(0.19f, 0.30f, 0.47f, 0.02f);
		// If a main camera already exists the GUI camera draws after it (depth + 1) and clears
		// only depth, so the scene shows beneath the GUI. Otherwise it becomes the main camera
		// itself: depth 0, skybox clear, GUILayer, AudioListener and the MainCamera tag.
		if(Camera.main != null)
		{
			guicam.depth = Camera.main.depth + 1;
			guicam.clearFlags = CameraClearFlags.Depth;
			guicam.backgroundColor = new Color(0.19f,0.30f,0.47f,0.02f);
		}
		else
		{
			guicamObj.name = "GUI Camera (MainCamera)";
			guicam.depth = 0;
			guicam.clearFlags = CameraClearFlags.Skybox;
			guicam.backgroundColor = new Color(0.19f,0.30f,0.47f,0.02f);
			guicam.gameObject.AddComponent<GUILayer>();
			guicam.gameObject.AddComponent<AudioListener>();
			guicam.gameObject.tag = "MainCamera";
		}
		
		// Only the GUI layer is rendered, so game-world objects never show through this camera.
		guicam.cullingMask = (1 << Layer.Gui);
		
		// The suffix is the parent's name when parented, otherwise the name argument.
		if(parent != null)
		{
			guicam.transform.parent = parent.transform;
			guicamObj.name += String.Format(" ({0})", parent.name);
		}
		else
		{
			guicamObj.name += String.Format(" ({0})", name);
		}

        // reset guicam's x and y position
        Vector3 guicam_pos = guicam.transform.position;
        // Runs after parenting, and transform.position is world space, so it is world x and y that
        // become 0 while z is kept.
        guicam_pos.x = guicam_pos.y = 0;
        guicam.transform.position = guicam_pos;

		// Overwrites any earlier GUICam reference without destroying that camera.
		GUICam = guicam;
		
		return guicam;
	}

	/// <summary>
	/// Differs from the named overload in three ways: in the no-main-camera case the parent name is
	/// already built into the name, with no parent no suffix is added, and the near plane is set to
	/// 5.
	/// </summary>
	public static Camera CreateGUICamera(GameObject parent, bool forceToMainCamera)
	{
		GameObject guicamObj = new GameObject("GUI Camera");
		Camera guicam = guicamObj.AddComponent<Camera>();
		guicam.orthographic = true;
		CameraSettings.SetGUIOrthographicSize(guicam);
		guicam.backgroundColor = new Color(0.19f, 0.30f, 0.47f, 0.02f);
		if(Camera.main != null)
		{
			guicam.depth = Camera.main.depth + 1;
			guicam.clearFlags = CameraClearFlags.Depth;
			guicam.backgroundColor = new Color(0.19f,0.30f,0.47f,0.02f);
		}
		else
		{
			guicamObj.name = parent != null ? String.Format("GUI Camera (MainCamera) ({0})", parent.name) : "GUI Camera (MainCamera)";
			guicam.depth = 0;
			guicam.clearFlags = CameraClearFlags.Skybox;
			guicam.backgroundColor = new Color(0.19f,0.30f,0.47f,0.02f);
			guicam.gameObject.AddComponent<GUILayer>();
			guicam.gameObject.AddComponent<AudioListener>();
			guicam.gameObject.tag = "MainCamera";
		}
		
		guicam.cullingMask = (1 << Layer.Gui);
		
		if(parent != null)
		{
			guicam.transform.parent = parent.transform;
			guicamObj.name += String.Format(" ({0})", parent.name);
		}
		
		// reset guicam's x and y position
        Vector3 guicam_pos = guicam.transform.position;
        guicam_pos.x = guicam_pos.y = 0;
        guicam.transform.position = guicam_pos;
		
		guicam.near = 5;
		
		GUICam = guicam;
		
		return guicam;
	}
	
	/// <summary>
	/// Moves the camera back along z by its far distance and then extends far by 100. With far =
	/// 1000 the camera ends at z = -1000 with far 1100, so the z = 0 plane lies inside its range.
	/// Each further call moves it back again by the new far value.
	/// </summary>
	public static void SetGUICameraPosition(Camera cam)
	{
		cam.transform.position = new Vector3(cam.transform.position.x, 
												cam.transform.position.y, 
												-cam.far);
		cam.far = cam.far + 100;
	}
	
	public static float GetMaxCameraDepth()
	{
		// make sure loading ex gui does not interfere with touches
		if(Loading.instance != null && Loading.instance.LoadingCamera != null)
		{
			// Two below the loading camera's depth, so the value stays under it even after a
			// caller adds 1; other cameras are not examined in this case.
			return Loading.instance.LoadingCamera.depth - 2f;			
		}
		
		// Starting at -1 means an empty camera list returns -1, and cameras with depth below -1
		// never lower the result.
		float max = -1;
		foreach (Camera cam in Camera.allCameras)
		{
			max = Mathf.Max(max, cam.depth);
		}

		return max;
	}
	
	/// <summary>
	/// Perspective camera for the layers with player models: 60 degree field of view, far plane 20,
	/// clearing depth only, so it draws over whatever lower-depth cameras rendered.
	/// </summary>
	public static Camera CreatePlayerModelCamera(string name, float depth, GameObject parent)
	{
		GameObject obj = new GameObject(name);
		obj.AddComponent(typeof(Camera));			// MUST ADD THE COMPONENT AT RUNTIME OR IT WONT SEE IT
		// Legacy accessor for the Camera component just added above.
		Camera cam = obj.camera;
		cam.depth = depth;
		cam.clearFlags = CameraClearFlags.Depth;
		if(parent != null)
		{
			cam.transform.parent = parent.transform;
			// The camera is both parented and moved onto the parent's world position, so it starts
			// at the parent's origin.
			cam.transform.position = parent.transform.position;
		}
		cam.cullingMask = (1 << Layer.PlayerModel) | (1 << Layer.PlayerDescending) | (1 << Layer.PlayerAscending);
		cam.orthographic = false;
		cam.fov = 60;
		cam.far = 20;
		
		return cam;
	}

	/// <summary>
	/// Lookup order: the stored GUICam, then the first orthographic camera in Camera.allCameras,
	/// then Camera.main, which can itself be null.
	/// </summary>
	public static Camera FindGUICamera()
	{
		if(GUICam != null)
		{
			return GUICam;
		}
		
		foreach(Camera cam in Camera.allCameras)
		{
			if(cam.orthographic)
				return cam;
		}
		return Camera.main;
	}
	
	/// <summary>
	/// Defaults to render queue 3000 and black at 30% alpha.
	/// </summary>
	public static DimBlock CreateDimmedBlock(string name, float depth, int layer, Transform parent)
	{
		return CreateDimmedBlock(name, depth, layer, 3000, new Color(0f, 0f, 0f, 0.3f), parent);
	}
	
	public static DimBlock CreateDimmedBlock(string name, float depth, int layer, int renderQueue, Color color, Transform parent)
	{
		DimBlock block = new GameObject(name).AddComponent<DimBlock>();
		// Zeroed before parenting; assigning transform.parent keeps world position, so the block
		// stays at the world origin.
		block.transform.position = Vector3.zero;
		block.transform.parent = parent;
		block.gameObject.layer = layer;
		block.zLayer = depth;
		block.renderQueue = renderQueue;
		block.color = color;
		return block;
	}
	
	/// <summary>
	/// Inverse of the point form of TopLeftToCenterOffsetV2: adds half the screen width to x and
	/// flips y around half the height, so centre (0, 0) maps to the screen midpoint.
	/// </summary>
	public static Vector2 CenterOffsetToTopLeft(float x, float y)
	{
		Vector2 v = new Vector2(x + GameManager.instance.HalfScreenSize.x, GameManager.instance.HalfScreenSize.y - y);		
		return v;
	}
	
	public static Vector2 TopLeftToCenterOffsetV2(float sx, float sy, float sw, float sh)
	{
		return TopLeftToCenterOffsetV2 (sx, sy, sw, sh, GameManager.instance.ScreenSize.x, GameManager.instance.ScreenSize.y);
	}

	/// <summary>
	/// Turns a rectangle given by its top-left corner and size (y growing down) into the offset of
	/// its centre from the screen centre (y growing up). With a 1024x768 screen, (100, 50, 200,
	/// 100) gives x = 100 + 100 - 512 = -312 and y = 384 - (50 + 50) = 284.
	/// </summary>
	public static Vector2 TopLeftToCenterOffsetV2(float sx, float sy, float sw, float sh, float screen_width, float screen_height)
	{
		Vector2 v = new Vector2(sx + (sw / 2.0f) - (screen_width / 2.0f), (screen_height / 2.0f) - (sy + (sh / 2.0f)));
		return v;		
	}
	
	public static Vector3 TopLeftToCenterOffsetV3(float sx, float sy, float sw, float sh)
	{
		return TopLeftToCenterOffsetV3 (sx, sy, sw, sh, GameManager.instance.ScreenSize.x, GameManager.instance.ScreenSize.y);
	}

	public static Vector3 TopLeftToCenterOffsetV3(float sx, float sy, float sw, float sh, float screen_width, float screen_height)
	{
		// Same arithmetic as the Vector2 form, with z fixed at 0.
		Vector3 v = new Vector3(sx + (sw / 2.0f) - (screen_width / 2.0f), (screen_height / 2.0f) - (sy + (sh / 2.0f)), 0);
		return v;		
	}

	public static Vector3 TopLeftToCenterOffsetV3(float x, float y)
	{
		Vector2 v = TopLeftToCenterOffsetV2(x, y);
		return new Vector3(v.x, v.y, 0);
	}

	/// <summary>
	/// Converts a single point, not a rectangle; with a 1024x768 screen, (0, 0) becomes (-512,
	/// 384).
	/// </summary>
	public static Vector2 TopLeftToCenterOffsetV2(float x, float y)
	{
		float s_width = GameManager.instance.ScreenSize.x;
		float s_height = GameManager.instance.ScreenSize.y;
		return new Vector2(x - s_width / 2, s_height / 2 - y);
	}

	public static Vector2 CenterOffsetToViewport(Vector2 v)
	{
		return CenterOffsetToViewportV2(v.x, v.y);
	}

	public static void CenterOffsetToViewport(ref Vector2 v)
	{
		v = CenterOffsetToViewportV2(v.x, v.y);
	}

	/// <summary>
	/// Inverse of ViewportToCenterOffset: (0, 329) on a 1024x768 screen gives (512/1024, 713/768) =
	/// (0.5, about 0.928).
	/// </summary>
	public static Vector2 CenterOffsetToViewportV2(float x, float y)
	{
		float screen_width = GameManager.instance.ScreenSize.x;
		float screen_height = GameManager.instance.ScreenSize.y;
		
		return new Vector2((screen_width / 2 + x) / screen_width, (screen_height / 2 + y) / screen_height);
	}

    public static Vector3 CenterOffsetToViewport(Vector3 v)
    {
        return CenterOffsetToViewportV3(v.x, v.y, v.z);
    }
	
	/// <summary>
	/// The ref overloads overwrite the caller's vector in place; z passes through unchanged.
	/// </summary>
	public static void CenterOffsetToViewport(ref Vector3 v)
	{
		v = CenterOffsetToViewportV3(v.x, v.y, v.z);
	}
	
	public static Vector3 CenterOffsetToViewportV3(float x, float y, float z)
	{
		float screen_width = GameManager.instance.ScreenSize.x;
		float screen_height = GameManager.instance.ScreenSize.y;
		
		return new Vector3((screen_width / 2 + x) / screen_width, (screen_height / 2 + y) / screen_height, z);
	}

    public static Vector3 ViewportToCenterOffset(Vector3 v)
    {
        return new Vector3(
            GameManager.instance.ScreenSize.x * v.x - GameManager.instance.ScreenSize.x / 2.0f,
            GameManager.instance.ScreenSize.y * v.y - GameManager.instance.ScreenSize.y / 2.0f,
            v.z);
    }

    /// <summary>
    /// Viewport fraction (0 to 1) times the screen size, minus half the screen, so (0.5, 0.5) is
    /// (0, 0) and (0, 0) is (-width/2, -height/2).
    /// </summary>
    public static Vector2 ViewportToCenterOffset(Vector2 v)
    {
        return new Vector2(
            GameManager.instance.ScreenSize.x * v.x - GameManager.instance.ScreenSize.x / 2.0f,
            GameManager.instance.ScreenSize.y * v.y - GameManager.instance.ScreenSize.y / 2.0f);
    }
	
	/// <summary>
	/// Picks the texture, wraps it in a material with the given shader and render queue, and puts a
	/// SpriteManager with clockwise winding on a new Layer.Gui object under parent. parent must not
	/// be null, since its transform is read.
	/// </summary>
	public static SpriteManager CreateSpriteManager(string name, string shellTextureName, GameObject parent, string shaderType, int renderQueue)
	{
		Texture texture = null;
		if(shellTextureName == kMenuUITextureName)
		{
			texture = UIData.instance.ShellTexture;
		}
		else if(shellTextureName == kFacebookUITextureName)
		{
			texture = UIData.instance.FacebookTexture;
		}
		else if (shellTextureName == NNAIGUI.kFlowerTextureName)
		{
			texture = UIData.instance.FlowerTexture;
		}
		else
		{
			// Every other texture name is loaded at runtime by name through RuntimeLoad.
			RuntimeLoad.AsTexture(shellTextureName, out texture, false);
		}
		
		Material material = CreateMaterial(shaderType, texture, renderQueue);
		
		GameObject spriteMgrGameObject = new GameObject(name);
		spriteMgrGameObject.layer = Layer.Gui;
		spriteMgrGameObject.transform.position = Vector3.zero;
		spriteMgrGameObject.transform.parent = parent.transform;
		SpriteManager manager = spriteMgrGameObject.AddComponent<SpriteManager>();
		manager.material = material;
		manager.winding = SpriteManager.WINDING_ORDER.CW;
		
		return manager;
	}
	
	/// <summary>
	/// Resolves the shader by name with Shader.Find, so shaderType must be a full shader name such
	/// as the kSpriteVertexColorBlend or kSimpleSprite constants.
	/// </summary>
	public static Material CreateMaterial(string shaderType, Texture texture, int renderQueue)
	{
		var mat = new Material(Shader.Find(shaderType));
		mat.mainTexture = texture;
		mat.renderQueue = renderQueue;
		return mat;	
	}
	
	/// <summary>
	/// Builds a TEXT_AND_SPRITE_WITH_CAPTIONS button through AddButton, then adds a caption sprite
	/// and a caption text label placed relative to the normal sprite's size.
	/// </summary>
	public static GUIButton AddCaptionedButton( 
		string name, GameObject parent, SpriteManager sm,
		GUIButton.PressedStyle pressedStyle,
		Vector2 worldScale, Vector2 viewportPosition, 
		float zLayer,
		Vector2[] normalData, Vector2[] touchedData, Vector2[] spriteLabelData, Vector2[] glowData, Vector2[] captionData,
		string captionLabel, int captionFontIndex, float captionSize, GUIButtonSoundType soundType
	)
	{
		// Each data array is (top-left, size) in atlas pixels; null arrays become ZeroData so the
		// [0] and [1] reads below cannot fail.
		Vector2[] nData = normalData != null ? normalData : ZeroData;
		Vector2[] tData = touchedData != null ? touchedData : ZeroData;
		Vector2[] sData = spriteLabelData != null ? spriteLabelData : ZeroData;
		Vector2[]	gData = glowData != null ? glowData : ZeroData;
		Vector2[] cData = captionData != null ? captionData : ZeroData;

		GUIButton b = AddButton
		(
			name, parent, sm, 
			GUIButton.LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS,
			pressedStyle,
			string.Empty, Color.white, 0, 0, Vector3.zero,
			worldScale, viewportPosition, zLayer,
			nData[0], nData[1], 
			tData[0], tData[1], 
			sData[0], sData[1], 
			gData[0], gData[1],
			soundType			
		);
		// These overwrite the font index and size AddButton stored, because the main label was
		// passed in empty; the caption text goes to CaptionLabel instead.
		b.m_LabelFontIndex = captionFontIndex;
		b.m_LabelSize = captionSize;
		b.m_LabelStatus = GUIButton.LabelStatus.SPRITE;
		b.m_CaptionSpriteExists = true;
		b.m_CaptionSpritePixelStart = cData[0];
		b.m_CaptionSpritePixelSize = cData[1];
		b.m_CaptionLabelExists = true;
		b.CaptionLabel = captionLabel;
		// With a normal sprite 200x80 and a caption 60x20, the caption sprite sits at (-60, 50)
		// and the caption label at (30, 50): both are raised by normal height minus caption height
		// minus 10.
		b.m_CaptionSpriteOffset = new Vector3(-cData[1].x, nData[1].y - cData[1].y - 10, 0);
		b.m_CaptionLabelOffset = new Vector3( cData[1].x / 2, nData[1].y - cData[1].y - 10, 0);
		return b;
	}
	
	/// <summary>
	/// Same as the full overload with GUIButtonSoundType.NoSound.
	/// </summary>
	public static GUIButton AddCaptionedButton(
		string name, GameObject parent, SpriteManager sm, 
		GUIButton.PressedStyle pressedStyle,
		Vector2 scale, Vector2 position, float zLayer,
		Vector2[] nData, Vector2[] tData, Vector2[] sData, Vector2[] gData, Vector2[] cData,
		string cLabel, int cFontIndex, float cSize
	)
	{
		return AddCaptionedButton(name, parent, sm, pressedStyle, scale, position, zLayer, nData, tData, sData, gData, cData, cLabel, cFontIndex, cSize, GUIButtonSoundType.NoSound);
	}	
	
	/// <summary>
	/// Returns null when labelStyle is TEXT, since this builder has no text to show; callers must
	/// check for that.
	/// </summary>
	public static GUIButton AddTextLessButton
	(
		string name, GameObject parent, SpriteManager sm, 
		GUIButton.LabelStyle labelStyle,
		GUIButton.PressedStyle pressedStyle,
		Vector2 worldScale, Vector2 viewportPosition, 
		float zLayer,
		Vector2[] normalData, Vector2[] touchedData, Vector2[] spriteLabelData, Vector2[] glowData,
		GUIButtonSoundType soundType		
	)
	{
		if(labelStyle == GUIButton.LabelStyle.TEXT)
			return null;
		
		Vector2[] nData = normalData != null ? normalData : ZeroData;
		Vector2[] tData = touchedData != null ? touchedData : ZeroData;
		Vector2[] sData = spriteLabelData != null ? spriteLabelData : ZeroData;
		Vector2[] gData = glowData != null ? glowData : ZeroData;
		
		return AddButton
				(					
					name, parent, sm, 
					labelStyle, 
					pressedStyle,
					string.Empty, Color.white, 0, 0, Vector3.zero,
					worldScale, viewportPosition, zLayer,
					nData[0], nData[1], 
					tData[0], tData[1], 
					sData[0], sData[1], 
					gData[0], gData[1],
					soundType
				);		
	}

	/// <summary>
	/// Sprite-label and glow data default to null, which becomes ZeroData; sound is NoSound.
	/// </summary>
	public static GUIButton AddTextLessButton(string name, GameObject parent, SpriteManager sm, 
		GUIButton.LabelStyle labelStyle, GUIButton.PressedStyle pressedStyle,
		Vector2 scale, Vector2 position, float zLayer,
		Vector2[] nData, Vector2[] tData, Vector2[] sData = null, Vector2[] gData = null)
	{
		return AddTextLessButton(name, parent, sm, labelStyle, pressedStyle, scale, position, zLayer, nData, tData, sData, gData, GUIButtonSoundType.NoSound);
	}
	
	/// <summary>
	/// Text-only button with DEFAULT_PRESSED style; the sprite-label and glow rectangles are passed
	/// as zero because TEXT style does not read them.
	/// </summary>
	public static GUIButton AddSimpleTextButton
	(
		string name, GameObject parent, 
		SpriteManager sm, 
		string label,
		Color labelColor,
		int fontIndex, 
		float labelSize, 
		Vector2 labelOffset,
		Vector2 worldScale, Vector2 viewportPosition, 
		float zLayer,
		Vector2[] _nData, 
		Vector2[] _tData,
		GUIButtonSoundType soundType
	)
	{
		Vector2[] nData = _nData != null ? _nData : ZeroData;
		Vector2[] tData = _tData != null ? _tData : ZeroData;

		return AddButton
		(
			name, parent, sm, 
			GUIButton.LabelStyle.TEXT,
			GUIButton.PressedStyle.DEFAULT_PRESSED,
			label, labelColor, fontIndex, labelSize, labelOffset,
			worldScale, viewportPosition, zLayer,
			nData[0], nData[1], 
			tData[0], tData[1], 
			Vector2.zero, Vector2.zero, 
			Vector2.zero, Vector2.zero,
			soundType
		);
	}
	
	/// <summary>
	/// Same as the full overload with NoSound.
	/// </summary>
	public static GUIButton AddSimpleTextButton
	(
		string name, GameObject parent, 
		SpriteManager sm, 
		string label, 
		Color lColor,
		int fontIndex, float lSize, Vector2 lOffset,
		Vector2 scale, Vector2 position, float zLayer,
		Vector2[] nData, Vector2[] tData
	)
	{
		return AddSimpleTextButton(name, parent, sm, label, lColor, fontIndex, lSize, lOffset, scale, position, zLayer, nData, tData, GUIButtonSoundType.NoSound);
	}
	
	/// <summary>
	/// Central builder for GUIButton: creates the object on Layer.Gui under parent, uses
	/// FractionalCentered coordinates so viewportPosition is a screen fraction, and fills only the
	/// fields the label and pressed styles use.
	/// </summary>
	public static GUIButton AddButton
	(
		string name, GameObject parent, SpriteManager sm, 
		GUIButton.LabelStyle labelStyle,
		GUIButton.PressedStyle pressedStyle,
		string label, Color labelColor,
		int fontIndex, float labelSize, Vector3 labelOffset,
		Vector2 worldScale, Vector2 viewportPosition, 
		float zLayer,
		Vector2 normalTopLeft, Vector2 normalSize,
		Vector2 touchedTopLeft, Vector2 touchedSize,
		Vector2 spriteLabelTopLeft, Vector2 spriteLabelSize,
		Vector2 glowTopLeft, Vector2 glowSize,
		GUIButtonSoundType soundType
	)
	{
		GameObject obj = new GameObject(name);
		obj.layer = Layer.Gui;
		obj.transform.parent = parent.transform;
		
		GUIButton b = obj.AddComponent<GUIButton>();		
		b.SoundType = soundType;
		b.coordStyle = GUIButton.CoordStyle.FractionalCentered;
		b.worldScale = worldScale;
		b.spriteManager = sm;
		b.m_LabelStyle = labelStyle;
		// Text fields are set for TEXT and both TEXT_AND_SPRITE styles; the sprite styles also
		// take the label sprite rectangle and switch the status to SPRITE.
		if(labelStyle == GUIButton.LabelStyle.TEXT ||
			labelStyle == GUIButton.LabelStyle.TEXT_AND_SPRITE ||
			labelStyle == GUIButton.LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS)
		{
			b.m_Label = label;
			b.m_LabelSize = labelSize;
			b.m_LabelFontIndex = fontIndex;
			b.labelOffset = labelOffset;
			b.m_LabelColor = labelColor;
			// The touched label keeps the label colour at 75% alpha.
			Color touchedColor = labelColor;
			touchedColor.a = 0.75f;
			b.m_TouchedLabelColor = touchedColor;
			
			b.m_LabelStatus = GUIButton.LabelStatus.TEXT;
			if(labelStyle == GUIButton.LabelStyle.TEXT_AND_SPRITE ||
				labelStyle == GUIButton.LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS)
			{
				b.labelSpritePixelStart = spriteLabelTopLeft;
				b.labelSpritePixelSize = spriteLabelSize;
				b.m_LabelStatus = GUIButton.LabelStatus.SPRITE;
			}
		}
		else if(labelStyle == GUIButton.LabelStyle.SPRITE)
		{
			b.labelSpritePixelStart = spriteLabelTopLeft;
			b.labelSpritePixelSize = spriteLabelSize;
			b.m_LabelStatus = GUIButton.LabelStatus.SPRITE;
		}
		b.m_PressedStyle = pressedStyle;
		// Glow rectangles are stored only for the two glow pressed styles; other styles ignore
		// glowTopLeft and glowSize.
		if(pressedStyle == GUIButton.PressedStyle.NORMAL_WITH_GLOW ||
			pressedStyle == GUIButton.PressedStyle.TOUCHED_WITH_GLOW)
		{
			b.glowSpritePixelStart = glowTopLeft;
			b.glowSpritePixelSize = glowSize;
		}
		b.m_ViewportPosition = viewportPosition;
		//render priority
		b.zLayer = zLayer;
		
		// One regular sprite frame is stored, as a one-entry list.
		b.matchTouchSizeToPixelSize = true;
		b.regularSpritePixelStarts = new List<Vector2>(1);
		b.regularSpritePixelStarts.Add(normalTopLeft);
		b.regularSpritePixelSizes = new List<Vector2>(1);
		b.regularSpritePixelSizes.Add(normalSize);
		b.touchedSpritePixelStart = touchedTopLeft;
		b.touchedSpritePixelSize = touchedSize;

		return b;
	}
	
	/// <summary>
	/// Like AddButton, but takes several regular frames and reads raw data arrays with no ZeroData
	/// substitution. touchedData always needs two entries; spriteLabelData is read only for
	/// TEXT_AND_SPRITE and SPRITE, and glowData only for the glow styles.
	/// </summary>
	public static GUIButton AddMultiButton
	(
		string name, GameObject parent, SpriteManager sm, 
		GUIButton.LabelStyle labelStyle,
		GUIButton.PressedStyle pressedStyle,
		string label, Color labelColor,
		int fontIndex, float labelSize, float labelYOffset,
		Vector2 worldScale, Vector2 viewportPosition, 
		float zLayer,
		Vector2[] normalTopLefts, Vector2[] normalSizes,
		Vector2[] touchedData, 
		Vector2[] spriteLabelData, 
		Vector2[] glowData,
		GUIButtonSoundType soundType
	)
	{
		GameObject obj = new GameObject(name);
		obj.layer = Layer.Gui;
		obj.transform.parent = parent.transform;
		
		GUIButton b = obj.AddComponent<GUIButton>();
		b.SoundType = soundType;
		b.coordStyle = GUIButton.CoordStyle.FractionalCentered;
		b.worldScale = worldScale;
		b.spriteManager = sm;
		b.m_LabelStyle = labelStyle;
		if(labelStyle == GUIButton.LabelStyle.TEXT ||
			labelStyle == GUIButton.LabelStyle.TEXT_AND_SPRITE ||
			labelStyle == GUIButton.LabelStyle.TEXT_AND_SPRITE_WITH_CAPTIONS)
		{
			b.m_Label = label;
			b.m_LabelSize = labelSize;
			b.m_LabelFontIndex = fontIndex;
			// Only the y of the existing label offset is replaced; x and z keep the component's
			// current values.
			Vector3 tempLOffset = b.labelOffset;
			tempLOffset.y = labelYOffset;
			b.labelOffset = tempLOffset;
			b.m_LabelColor = labelColor;
			Color touchedColor = labelColor;
			touchedColor.a = 0.75f;
			b.m_TouchedLabelColor = touchedColor;
			
			b.m_LabelStatus = GUIButton.LabelStatus.TEXT;
			// Here only TEXT_AND_SPRITE switches to the sprite label;
			// TEXT_AND_SPRITE_WITH_CAPTIONS keeps TEXT status in this builder.
			if(labelStyle == GUIButton.LabelStyle.TEXT_AND_SPRITE)
			{
				b.labelSpritePixelStart = spriteLabelData[0];
				b.labelSpritePixelSize = spriteLabelData[1];
				b.m_LabelStatus = GUIButton.LabelStatus.SPRITE;
			}
		}
		else if(labelStyle == GUIButton.LabelStyle.SPRITE)
		{
			b.labelSpritePixelStart = spriteLabelData[0];
			b.labelSpritePixelSize = spriteLabelData[1];
			b.m_LabelStatus = GUIButton.LabelStatus.SPRITE;
		}
		b.m_PressedStyle = pressedStyle;
		if(pressedStyle == GUIButton.PressedStyle.NORMAL_WITH_GLOW ||
			pressedStyle == GUIButton.PressedStyle.TOUCHED_WITH_GLOW)
		{
			b.glowSpritePixelStart = glowData[0];
			b.glowSpritePixelSize = glowData[1];
		}
		b.m_ViewportPosition = viewportPosition;
		//render priority
		b.zLayer = zLayer;
		
		b.matchTouchSizeToPixelSize = true;
		// The arrays are copied into new lists, so later changes to the caller's arrays do not
		// reach the button.
		b.regularSpritePixelStarts = new List<Vector2>(normalTopLefts);
		b.regularSpritePixelSizes = new List<Vector2>(normalSizes);
		b.touchedSpritePixelStart = touchedData[0];
		b.touchedSpritePixelSize = touchedData[1];
		
		return b;
	}
	
	public static GUIButton AddMultiButton(string name, GameObject parent, SpriteManager sm, 
		GUIButton.LabelStyle lStyle, GUIButton.PressedStyle pStyle,
		string label, Color lColor,
		int fontIndex, float lSize, float lYOffset,
		Vector2 scale, Vector2 position, float zLayer,
		Vector2[] nTopLefts, Vector2[] nSizes,
		Vector2[] tData, Vector2[] sData, Vector2[] gData)
	{
		return AddMultiButton(name, parent, sm, lStyle, pStyle, label, lColor,
			fontIndex, lSize, lYOffset, scale, position, zLayer, nTopLefts, nSizes,
			tData, sData, gData, GUIButtonSoundType.NoSound);
	}
	
	/// <summary>
	/// Level button with separate locked, unlocked and unlocked-pressed sprites; all four data
	/// arrays must be non-null with two entries each, and the label status is always SPRITE.
	/// </summary>
	public static GUILevelButton AddLevelButton
	(
		string name, GameObject parent, SpriteManager sm, 
		GUILevelButton.PressedStyle pressedStyle,
		string label, Color labelColor,
		int fontIndex, float labelSize, float labelYOffset,
		Vector2 worldScale, Vector2 viewportPosition, 
		float zLayer,
		Vector2[] regularLockedData, Vector2[] regularUnlockedData, 
		Vector2[] regularUnlockedPressedData, Vector2[] spriteLabelData,
		GUIButtonSoundType soundType
	)
	{
		GameObject obj = new GameObject(name);
		obj.layer = Layer.Gui;
		obj.transform.parent = parent.transform;
		
		GUILevelButton b = obj.AddComponent<GUILevelButton>();
		b.SoundType = soundType;
		b.coordStyle = GUILevelButton.CoordStyle.FractionalCentered;
		b.worldScale = worldScale;
		b.spriteManager = sm;
		b.m_Label = label;
		b.m_LabelSize = labelSize;
		b.m_LabelFontIndex = fontIndex;
		// As in AddMultiButton, only the y of the label offset is replaced.
		Vector3 tempLOffset = b.labelOffset;
		tempLOffset.y = labelYOffset;
		b.labelOffset = tempLOffset;
		b.m_LabelColor = labelColor;
		
		Color touchedColor = labelColor;
		touchedColor.a = 0.75f;
		b.m_TouchedLabelColor = touchedColor;
		
		b.labelSpritePixelStart = spriteLabelData[0];
		b.labelSpritePixelSize = spriteLabelData[1];
		b.m_LabelStatus = GUILevelButton.LabelStatus.SPRITE;
			
		b.m_PressedStyle = pressedStyle;
		b.m_ViewportPosition = viewportPosition;
		//render priority
		b.zLayer = zLayer;		
		
		b.matchTouchSizeToPixelSize = true;
		b.regularLockedSpritePixelStart = regularLockedData[0];
		b.regularLockedSpritePixelSize = regularLockedData[1];
		b.regularUnlockedSpritePixelStart = regularUnlockedData[0];
		b.regularUnlockedSpritePixelSize = regularUnlockedData[1];
		b.touchedSpritePixelStart = regularUnlockedPressedData[0];
		b.touchedSpritePixelSize = regularUnlockedPressedData[1];	
		
		return b;
	}
	
	/// <summary>
	/// Passes an empty label with font 1 and size 0.5, so the touch area ends up equal to
	/// touchPadding.
	/// </summary>
	public static GUITouchButton AddTextLessTouchButton(
		string name, GameObject parent, 
		Vector2 worldScale, Vector2 viewportPosition, float zLayer,
		Vector2 touchPadding, GUITouchButton.Anchor anchor, GUIButtonSoundType soundType) 
	{		
		return AddTouchButton(name, parent, 
							string.Empty, Color.white, 1, 0.5f, 
							worldScale, viewportPosition, 
							zLayer, touchPadding, anchor, soundType);	
	}
	
	/// <summary>
	/// Builds a touch area sized from the label text plus padding, then shifts its centre so the
	/// given anchor point lands on viewportPosition.
	/// </summary>
	public static GUITouchButton AddTouchButton(
		string name, GameObject parent,
		string label, Color labelColor,
		int fontIndex, float labelSize,
		Vector2 worldScale, Vector2 viewportPosition, float zLayer,
		Vector2 touchPadding, GUITouchButton.Anchor anchor,
		GUIButtonSoundType soundType)
	{
		GameObject obj = new GameObject(name);
		obj.layer = Layer.Gui;
		obj.transform.parent = parent.transform;
		GUITouchButton b = obj.AddComponent<GUITouchButton>();
        b.SoundType = soundType;
		b.coordStyle = GUITouchButton.CoordStyle.FractionalCentered;
		b.worldScale = worldScale;
		// An empty or null label marks the button as having no text; the label fields are then
		// left untouched.
		if(string.IsNullOrEmpty(label))
		{
			b.NoText = true;
		}
		else
		{
			b.m_Label = label;
			b.m_LabelSize = labelSize;
			b.m_LabelFontIndex = fontIndex;
			b.labelOffset = Vector2.zero;
			b.m_LabelColor = labelColor;
		}
		// Set even for text-less buttons, from labelColor at 75% alpha.
		Color touchedColor = labelColor;
		touchedColor.a = 0.75f;
		b.m_TouchedLabelColor = touchedColor;
		
		//render priority
		b.zLayer = zLayer;
		
		b.matchTouchSizeToPixelSize = true;
		// label must not be null here, because GetStringSize iterates over it; an empty label
		// gives a size of zero, leaving only the padding.
		b.touchSize = NNAIGUI.GetStringSize(label, fontIndex, labelSize) + touchPadding;
		
		// Corner anchors move the centre by half the touch size, converted to a screen fraction.
		// For a 200x100 area on a 1024x768 screen, TopLeft at (0.1, 0.9) gives (0.1 + 100/1024,
		// 0.9 - 50/768), about (0.198, 0.835).
		switch(anchor) 
		{
			case GUITouchButton.Anchor.Center:				
				b.m_ViewportPosition = viewportPosition;				
				break;
			case GUITouchButton.Anchor.TopLeft:				
				b.m_ViewportPosition = new Vector2(viewportPosition.x + b.touchSize.x / 2.0f / GameManager.instance.ScreenSize.x,
					viewportPosition.y - b.touchSize.y / 2.0f / GameManager.instance.ScreenSize.y);				
				break;
			case GUITouchButton.Anchor.TopRight:					
				b.m_ViewportPosition = new Vector2(viewportPosition.x - b.touchSize.x / 2.0f / GameManager.instance.ScreenSize.x,
					viewportPosition.y - b.touchSize.y / 2.0f / GameManager.instance.ScreenSize.y);				
				break;
			case GUITouchButton.Anchor.BottomLeft:				
				b.m_ViewportPosition = new Vector2(viewportPosition.x + b.touchSize.x / 2.0f / GameManager.instance.ScreenSize.x,
					viewportPosition.y + b.touchSize.y / 2.0f / GameManager.instance.ScreenSize.y);				
				break;
			case GUITouchButton.Anchor.BottomRight:					
				b.m_ViewportPosition = new Vector2(viewportPosition.x - b.touchSize.x / 2.0f / GameManager.instance.ScreenSize.x,
					viewportPosition.y + b.touchSize.y / 2.0f / GameManager.instance.ScreenSize.y);			
				break;
			// The edge anchors shift by the full touch width or height rather than half; Center
			// and any unlisted value keep viewportPosition unchanged.
			case GUITouchButton.Anchor.Top:				
				b.m_ViewportPosition = new Vector2(viewportPosition.x,
					viewportPosition.y + b.touchSize.y / GameManager.instance.ScreenSize.y);				
				break;
			case GUITouchButton.Anchor.Left:				
				b.m_ViewportPosition = new Vector2(viewportPosition.x + b.touchSize.x / GameManager.instance.ScreenSize.x,
					viewportPosition.y);				
				break;
			case GUITouchButton.Anchor.Right:					
				b.m_ViewportPosition = new Vector2(viewportPosition.x - b.touchSize.x / GameManager.instance.ScreenSize.x,
					viewportPosition.y);			
				break;
			case GUITouchButton.Anchor.Bottom:				
				b.m_ViewportPosition = new Vector2(viewportPosition.x,
					viewportPosition.y - b.touchSize.y / GameManager.instance.ScreenSize.y);				
				break;
			default: 
				break;	
		}
		
		return b;		
	}
	
	/// <summary>
	/// Defaults to the Center anchor and the Confirm sound.
	/// </summary>
	public static GUITouchButton AddTouchButton(
		string name, GameObject parent,
		string label, Color labelColor,
		int fontIndex, float labelSize,
		Vector2 worldScale, Vector2 viewportPosition, float zLayer,
		Vector2 touchPadding, GUITouchButton.Anchor anchor = GUITouchButton.Anchor.Center)
	{
		return AddTouchButton(name, parent, label, labelColor, fontIndex, labelSize,
			worldScale, viewportPosition, zLayer, touchPadding, anchor, GUIButtonSoundType.Confirm);
	}
	
	/// <summary>
	/// Text-less variant with font 0, size 0 and the Confirm sound; unlike AddTextLessTouchButton
	/// it cannot pick a sound.
	/// </summary>
	public static GUITouchButton AddTouchButton(
		string name, GameObject parent,
		Vector2 worldScale, Vector2 viewportPosition, float zLayer,
		Vector2 touchPadding, GUITouchButton.Anchor anchor)
	{
		return AddTouchButton(name, parent, string.Empty, Color.white, 0, 0, 
			worldScale, viewportPosition, zLayer, touchPadding, anchor, GUIButtonSoundType.Confirm);
	}
	
	/// <summary>
	/// Page button with active, touched and idle sprites; it takes a Transform parent directly, and
	/// each data array must hold top-left then size.
	/// </summary>
	public static GUIPageButton AddPageButton(
		Transform parentTransform,
		SpriteManager sm,
		string name,
		Vector2 worldScale, Vector2 viewportPosition, float zLayer,
		Vector2[] activeData, Vector2[] touchedData, Vector2[] idleData)
	{
		GameObject obj = new GameObject(name);
		obj.layer = Layer.Gui;
		obj.transform.parent = parentTransform;
		
		GUIPageButton b = obj.AddComponent<GUIPageButton>();
		b.coordStyle = GUIPageButton.CoordStyle.FractionalCentered;
		b.worldScale = worldScale;
		b.spriteManager = sm;
		b.viewportPosition = viewportPosition;
		b.zLayer = zLayer;
		b.matchTouchSizeToPixelSize = true;
		b.regularSpritePixelStart = activeData[0];
		b.regularSpritePixelSize = activeData[1];
		b.touchedSpritePixelStart = touchedData[0];
		b.touchedSpritePixelSize = touchedData[1];
		b.idleSpritePixelStart = idleData[0];
		b.idleSpritePixelSize = idleData[1];
		return b;
	}
	
	/// <summary>
	/// Slider whose label is right-aligned and white. pipData[0] holds the normal pip (top-left,
	/// size) and pipData[1] the pressed pip; bar, fill and background arrays hold top-left then
	/// size.
	/// </summary>
	public static GUISlider AddSliderWithFill(
		GameObject parent, SpriteManager sm, string name,
		string label, float labelSize, int fontIndex, Vector2 labelOffset,
		Vector2 worldScale, Vector2 viewportPosition, float zLayer, Vector3 touchSize,
		float sliderPipEndCoverageInPixels, 
		Vector2[] barData, Vector2[] fillData, Vector2[] bgData, Vector2[][] pipData)
	{
		GameObject obj = new GameObject(name);
		obj.layer = Layer.Gui;
		obj.transform.parent = parent.transform;
		GUISlider b = obj.AddComponent<GUISlider>();
		b.worldScale = worldScale;
		b.labelHorizontalAlignment = BitmapFontHorizontalAlignment.Right;
		b.spriteManager = sm;
		b.viewportPosition = viewportPosition;
		b.zLayer = zLayer;
		b.touchSize = touchSize;
		b.sliderPipEndCoverageInPixels = sliderPipEndCoverageInPixels;
		b.sliderBarTopLeft = barData[0];
		b.sliderBarSize = barData[1];
		b.sliderFillTopLeft = fillData[0];
		b.sliderFillSize = fillData[1];
		b.sliderBgTopLeft = bgData[0];
		b.sliderBgSize = bgData[1];
		b.sliderPipTopLeft = pipData[0][0];
		b.sliderPipSize = pipData[0][1];
		b.sliderPipDownTopLeft = pipData[1][0];
		b.sliderPipDownSize = pipData[1][1];
		b.label = label;
		b.labelSize = labelSize;
		b.labelColor = Color.white;
		b.labelFontIndex = fontIndex;
		b.labelOffset = labelOffset;
		return b;
	}
	
	/// <summary>
	/// Converts an atlas rectangle given from the texture's top-left in pixels into UV space with
	/// origin at the bottom-left. On a 1024x1024 texture, pos (0, 0) size (64, 32) gives uvPos (0,
	/// (1024 - 32)/1024 = 0.96875) and uvSize (0.0625, 0.03125).
	/// </summary>
	public static Sprite AddSprite(string name, SpriteManager sm, GameObject parent,
		Vector2 texPos, Vector2 texSize, Vector3 screenPos, Vector2 screenSize, bool billboarded = false)
	{
		GameObject obj = new GameObject("Sprite OBJ: " + name);
		obj.layer = Layer.Gui;
		obj.transform.parent = parent.transform;
		Vector2 uvPos = new Vector2(texPos.x / sm.material.mainTexture.width,
			(sm.material.mainTexture.height - (texPos.y + texSize.y)) / sm.material.mainTexture.height);
		Vector2 uvSize = new Vector2(texSize.x / sm.material.mainTexture.width,
			texSize.y / sm.material.mainTexture.height);
		// screenSize sets the sprite's drawn size and screenPos its offset, which is in the same
		// centre-offset units as the other helpers.
		Sprite s = sm.AddSprite(obj, "Sprite: " + name, screenSize.x, screenSize.y, uvPos, uvSize, billboarded);
		s.SetOffset(screenPos);
		
		return s;
	}
	/// <summary>
	/// Draws the sprite at its atlas pixel size.
	/// </summary>
	public static Sprite AddSprite(string name, SpriteManager sm, GameObject parent, 
		Vector2 texPos, Vector2 texSize,
		 Vector3 screenPos, bool billboarded)
	{		
		return AddSprite(name, sm, parent, texPos, texSize,
			screenPos, texSize, billboarded);
	}
	/// <summary>
	/// texData holds top-left then size; the size is also used as the drawn size.
	/// </summary>
	public static Sprite AddSprite(string name, SpriteManager sm, GameObject parent, 
		Vector2[] texData, Vector3 screenPos, bool billboarded = false)
	{		
		return AddSprite(name, sm, parent, texData[0], texData[1],
			screenPos, texData[1], billboarded);
	}
	
	/// <summary>
	/// Takes the atlas rectangle as fractions of the texture and the screen rectangle as top-left
	/// plus size, and places the sprite at that rectangle's centre offset.
	/// </summary>
	public static Sprite AddSprite(string name, SpriteManager sm, GameObject parent,
		float frac_tx, float frac_ty, 
		float frac_tw, float frac_th, 
		float sx, float sy, 
		float sw, float sh, 
		bool billboarded,
		float screen_width, float screen_height)
	{
		Vector2 manager_size = new Vector2(sm.material.mainTexture.width, sm.material.mainTexture.height);
		GameObject obj = new GameObject("Sprite OBJ: " + name);
		obj.layer = Layer.Gui;
		obj.transform.parent = parent.transform;
		
		// The fractions are scaled to pixels and then divided back, so uvPos.x equals frac_tx and
		// uvPos.y = 1 - frac_ty - frac_th; for (0.25, 0.5) with height 0.25 that is y = 0.25.
		Vector2 tex_pos = new Vector2(frac_tx * manager_size.x, frac_ty * manager_size.y);
		Vector2 tex_size = new Vector2(frac_tw * manager_size.x, frac_th * manager_size.y);
		Vector3 screen_pos = TopLeftToCenterOffsetV3(sx, sy, sw, sh, screen_width, screen_height);
		
		Vector2 uvPos = new Vector2(tex_pos.x / manager_size.x,
			(manager_size.y - (tex_pos.y + tex_size.y)) / manager_size.y);
		Vector2 uvSize = new Vector2(tex_size.x / manager_size.x,
			tex_size.y / manager_size.y);
		
		Sprite s = sm.AddSprite(obj, "Sprite: " + name, sw, sh, uvPos, uvSize, billboarded);
		s.SetOffset(screen_pos);
		
		return s;
	}
	
	public static Sprite AddSprite(string name, SpriteManager sm, GameObject parent,
		float frac_tx, float frac_ty, 
		float frac_tw, float frac_th, 
		float sx, float sy, 
		float sw, float sh, 
		bool billboarded)
	{
		// Uses GameManager.instance.ScreenSize as the screen dimensions.
		return AddSprite(name, sm, parent, frac_tx, frac_ty, frac_tw, frac_th, 
			sx, sy, sw, sh, billboarded, GameManager.instance.ScreenSize.x, 
			GameManager.instance.ScreenSize.y);
	}
	
	/// <summary>
	/// Size and offset go through Util.SpriteFix before use; offset.z becomes the panel's kDepth.
	/// </summary>
	public static FlowerPanel SetupFlowerPanel(string name, GameObject parent, 
		Vector2 bgSize, Vector3 offset, int renderQueue)
	{
		Util.SpriteFix(ref bgSize);
		Util.SpriteFix(ref offset);
		
		GameObject obj = new GameObject(name);
		obj.transform.parent = parent.transform;
		obj.active = true;
		
		FlowerPanel panel = obj.AddComponent<FlowerPanel>();
		panel.Client = obj;

		panel.name = name;
		panel.renderQueue = renderQueue;
		panel.m_BGSize = bgSize;
		
		// Outside the iPhone aspect, and for any panel not named "Panel", the width is scaled by
		// the ratio of the real aspect to ScreenSize's aspect. With Screen 1136x640 and ScreenSize
		// 1024x768, 580 becomes 580 * 1136/1024 * 768/640, about 772.
		if((!GameManager.instance.iPhoneAspect) && (name != "Panel"))
			panel.m_BGSize.x = bgSize.x * Screen.width / GameManager.instance.ScreenSize.x * GameManager.instance.ScreenSize.y / Screen.height;
		
		panel.m_PanelBGOffset = offset;
		panel.kDepth = offset.z;
		return panel;
	}
	
	/// <summary>
	/// Like SetupFlowerPanel, but the group object is also moved to the fixed offset, and the width
	/// rescale applies whatever the name.
	/// </summary>
	public static TabGroup SetupTabGroup(string name, GameObject parent,
		int numTabs, string[] tabNames, float normalTabScaleFactor, float maxTabHeight,
		Vector2 bgSize, Vector3 offset, float kDepth, int renderQueue)
	{
		Util.SpriteFix(ref bgSize);
		Util.SpriteFix(ref offset);
		
		GameObject obj = new GameObject(name);
		obj.transform.parent = parent.transform;
		obj.transform.position = offset;
		obj.active = true;		
		
		TabGroup group = obj.AddComponent<TabGroup>();
		group.Client = obj;
		
		group.renderQueue = renderQueue;
		group.m_BGSize = bgSize;
		
		if(!GameManager.instance.iPhoneAspect)
			group.m_BGSize.x = bgSize.x * Screen.width / GameManager.instance.ScreenSize.x * GameManager.instance.ScreenSize.y / Screen.height;
		
		group.m_PanelOffset = offset;
		group.kDepth = kDepth;
		group.m_NumTabs = numTabs;
		group.m_NormalTabFactor = normalTabScaleFactor;
		group.m_TabSize.y = maxTabHeight;
		return group;
	}

	/// <summary>
	/// Stores its values as given: unlike the two setups above there is no Util.SpriteFix call and
	/// no width rescale.
	/// </summary>
	public static TabbedPanel SetupTabbedPanel(string name, GameObject parent,
		int numTabs, string[] tabLabels, float normalTabScaleFactor, float maxTabHeight,
		Vector2 bgSize, Vector3 panelOffset,
		float depth, int renderQueue)
	{
		GameObject obj = new GameObject(name);
		obj.transform.parent = parent.transform;
		obj.active = true;
		
		TabbedPanel panel = obj.AddComponent<TabbedPanel>();
		panel.Client = obj;
		
		panel.renderQueue = renderQueue;
		panel.m_BGSize = bgSize;
		panel.m_PanelOffset = panelOffset;
		panel.kDepth = depth;
		panel.TabLabels = tabLabels;
		panel.NumTabs = numTabs;
		panel.NormalTabScaleFactor = normalTabScaleFactor;
		panel.MaxTabHeight = maxTabHeight;
		return panel;
	}
	
	/// <summary>
	/// Defaults: size 0.5, left and top alignment.
	/// </summary>
	public static void DrawOSDString(float width, string text, Vector2 offset, Color textColor)
	{
		DrawOSDString(width, text, offset, 0.5f, textColor, BitmapFontHorizontalAlignment.Left, BitmapFontVerticalAlignment.Top);
	}
	
	public static void DrawOSDString(float width, string text, Vector2 offset, float fontSize, Color textColor)
	{
		DrawOSDString(width, text, offset, fontSize, textColor, BitmapFontHorizontalAlignment.Left, BitmapFontVerticalAlignment.Top);
	}
	
	public static void DrawOSDString(float width, string text, Vector2 offset, Color textColor, BitmapFontHorizontalAlignment hAlign, BitmapFontVerticalAlignment vAlign)
	{
		DrawOSDString(width, text, offset, 0.5f, textColor, hAlign, vAlign);
	}
	
	public static void DrawOSDString(float width, string text, Vector2 offset, float fontSize, Color textColor, BitmapFontHorizontalAlignment hAlign, BitmapFontVerticalAlignment vAlign)
	{
		// offset is measured from the screen's top-left with y growing down, shifted 15 units
		// upward, and drawn at z = -150. With a 1024x768 screen, (10, 20) lands at (-502, 379).
		Vector3 newPos = new Vector3(-GameManager.instance.ScreenSize.x / 2 + offset.x, GameManager.instance.ScreenSize.y / 2 + 15 - offset.y, -150f);
		// Always draws with font index 1.
		BitmapFont font = FontManager.GetInstance().GetFont(1);
		font.DrawWrappedString(width, text, newPos, fontSize, hAlign, vAlign, textColor);
	}
	
	public static void DrawString(int index, string text, Vector3 offset, float mainScale,
		BitmapFontHorizontalAlignment horizAlign, BitmapFontVerticalAlignment vertAlign, Color mainColor)
	{
		BitmapFont font = FontManager.GetInstance().GetFont(index);
		// Skips drawing when FontManager has no font at that index.
		if(font != null)
			font.DrawString(text, offset, mainScale, horizAlign, vertAlign, mainColor);		
	}

	public static void DrawWrappedString(int index, float size, string text, Vector3 offset, float mainScale,
		BitmapFontHorizontalAlignment horizAlign, BitmapFontVerticalAlignment vertAlign, Color mainColor)
	{
		BitmapFont font = FontManager.GetInstance().GetFont(index);
		if(font != null)
			font.DrawWrappedString(size, text, offset, mainScale, horizAlign, vertAlign, mainColor);	
	}
	
	/// <summary>
	/// The shadow pass is drawn first so the main text is drawn over it; there is no null check on
	/// the font here.
	/// </summary>
	public static void DrawStringWithShadow(int index, string text, Vector3 offset, Vector3 shadowOffset,
		float mainScale, float secondaryScale, BitmapFontHorizontalAlignment horizAlign, BitmapFontVerticalAlignment vertAlign, Color mainColor, Color secondaryColor)
	{
		FontManager.GetInstance().GetFont(index).DrawString(text, shadowOffset, secondaryScale,
					horizAlign, vertAlign, secondaryColor);
		FontManager.GetInstance().GetFont(index).DrawString(text, offset, mainScale,
					horizAlign, vertAlign, mainColor);
	}
	
	public static void DrawStringWithShadow(int index, string text, Vector3 offset, float mainScale,
		BitmapFontHorizontalAlignment horizAlign, BitmapFontVerticalAlignment vertAlign, Color mainColor)
	{
		// Default shadow: offset 2 right and 2 down, black with the main colour's alpha.
		DrawStringWithShadow(index, text, offset, offset + new Vector3(2f, -2f, 0f), mainScale, mainScale,
			horizAlign, vertAlign, mainColor, new Color(0,0,0,mainColor.a));
	}
	
	public static void DrawWrappedStringWithShadow(int index, float size, string text, Vector3 offset, Vector3 shadowOffset,
		float mainScale, float secondaryScale, BitmapFontHorizontalAlignment horizAlign, BitmapFontVerticalAlignment vertAlign, Color mainColor, Color secondaryColor)
	{
		FontManager.GetInstance().GetFont(index).DrawWrappedString(size, text, shadowOffset, secondaryScale,
					horizAlign, vertAlign, secondaryColor);
		FontManager.GetInstance().GetFont(index).DrawWrappedString(size, text, offset, mainScale,
					horizAlign, vertAlign, mainColor);
	}
	
	public static void DrawWrappedStringWithShadow(int index, float size, string text, Vector3 offset,
		float mainScale, BitmapFontHorizontalAlignment horizAlign, BitmapFontVerticalAlignment vertAlign, Color mainColor)
	{
		// Same default shadow as DrawStringWithShadow, applied to wrapped text.
		DrawWrappedStringWithShadow(index, size, text, offset, offset + new Vector3(2f, -2f, 0f), mainScale, mainScale,
			horizAlign, vertAlign, mainColor, new Color(0,0,0,mainColor.a));
	}
	
	/// <summary>
	/// Width is the sum of the per-character widths and height the largest character height, both
	/// times twice fontScale. The sums are then multiplied by the font texture's pixel width and
	/// height.
	/// </summary>
	public static Vector2 GetStringSize(string str, int fontIndex, float fontScale)
	{
		Vector2 result = Vector2.zero;
		
		BitmapFont bf = FontManager.GetInstance().GetFont(fontIndex);
		
		// Doubling means a fontScale of 0.5 measures at factor 1.0.
		fontScale *= 2.0f;
		
		float data_w = 0.0f;
		float data_h = 0.0f;
		foreach (char c in str)
		{
			data_w = bf.GetCharWidth(c) * fontScale;
			data_h = bf.GetCharHeight(c) * fontScale;

			result.x += data_w;
			result.y = Mathf.Max(result.y, data_h);
		}
		
		// The totals are scaled to pixel units of the font texture; an empty string stays (0, 0).
		result.x *= bf.material.mainTexture.width;
		result.y *= bf.material.mainTexture.height;
		
		return result;
	}
}
