using UnityEngine;
using System;

/// <summary>
/// Android binding of the native calls. Members that return a constant without calling Java do
/// nothing on this platform; the rest forward through one shared facade.
/// </summary>
public class NativeExtern
{
	/// <summary>
	/// Built by the static initializer on first use of any member, so it exists before Init, which
	/// does nothing.
	/// </summary>
	private static AndroidNativeFacade gAndroidNativeFacade = new AndroidNativeFacade();
	public static void Init()
	{
	}

	public static string DeviceType()
	{
        string text = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<string>("JF_DeviceType");
		return text;
	}
	public static string BuildVersion()
	{
        string text = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<string>("JF_BuildVersion");
		return text;
	}
	public static int SplashComplete()
	{
		return 0;
	}

	public static int DrawText(string str, float x, float y, float r, float g, float b, float a)
	{
		// JNI picks the Java method from the argument types, here one String and six floats.
		// Changing a parameter type here changes the signature looked up.
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_DrawText",str, x,y,r,g,b,a);
		return success;
	}

    public static int UI_SetLabelText(int viewID, int labelID, string text)
	{
        Debug.Log("Set Label Text :" + text);
        AndroidNative.SetLabelText(viewID, labelID, text);
		return 0;
	}

    public static int UI_SetLabelTextUsingUnlocalizedString(int viewID, int labelID, string text)
    {
        return 0;
    }

    public static int UI_SetLabelTextSubstr(int viewID, int labelID, int start, int length, string text)
    {
        AndroidNative.SetLabelTextSubstr(viewID, labelID, start, length, text);
        return 0;
    }

    public static int UI_SetLabelTextSubstrPct(int viewID, int labelID, float pct, string text)
    {
        return 0;
    }

    public static int UI_SetLabelTextFormat(int viewID, int labelID, int nParams, params string[] args)
	{
        // Requires at least two args. args[0] is sent as the text ID and args[1] as the single
        // format argument; further args are not sent. Fewer than two throws
        // IndexOutOfRangeException.
        AndroidNative.SetLabelTextFormat(viewID, labelID, args[0], args[1]);
        return 0;
	}

    public static int UI_SetLabelTextFormatSubstr(int viewID, int labelID, int nParams, int start, int length, params string[] args)
    {
        return 0;
    }

    public static int UI_SetLabelHidden(int viewID, int labelID, int status)
    {
        AndroidNative.SetLabelHidden(viewID, labelID, status);
        return 0;
    }


    public static int UI_FlushAll()
	{
		return 0;
	}

	public static int UI_FlushView(int viewID)
	{
        // Flushing a view sends the same AttachView request as UI_AttachView.
        AndroidNative.AttachView(viewID);
		return 0;
	}

	public static int UI_FlushLabel(int viewID, int labelID)
	{
		return 0;
	}

    public static int UI_AttachView(int viewID)
	{
        AndroidNative.AttachView(viewID);
        return 0;
	}

    public static int UI_AttachViewWithLayout(int viewID, int layout)
	{
		return 0;
	}

    public static int UI_DetachView(int viewID)
	{
        AndroidNative.DetachView(viewID);
		return 0;
	}

	public static int UI_GetLocalizedTextLength(string textId)
	{
		return AndroidNative.GetLocalizedTextLength(textId);
	}

	public static string UI_GetLocalizedText(string textId)
	{
		return AndroidNative.GetLocalizedText(textId);
	}

	public static int UI_SetLabelOffset(int viewID, int labelID, float x, float y, int anchor)
	{
		return 0;
	}

	public static int UI_SetViewLayout(int viewId, int layout)
	{
		return 0;
	}

	public static int MNG_DoShow()
	{
		AndroidNative.LaunchMNG();
		return 0;
	}

	public static int MNG_IsActive()
	{
		// Always reports active, whether or not MNG_DoShow was called.
		return 1;
	}

	public static int OF_DoShowTwitter(string msg, string slink, string simage)
	{
        int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_DoShowTwitter", msg, slink, simage);
		return success;
	}

	public static void NotyfiMessageRecieverAdded()
	{
        gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("NotyfiMessageRecieverAdded");
	}

	public static bool HaveTwitter()
	{
		// Always true; no Java check is made.
		return true;
	}

	public static int OF_DoShowFacebook(string msg, string slink, string simage, string sdesc)
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_DoShowFacebook", msg, string.Empty, simage, sdesc);
		return success;
	}

	public static int GC_DoShow()
	{
		return 0;
	}

	public static bool GC_CheckEnabled()
	{
		return false;
	}

	// Ratings Prompt
	public static int RatingsPrompt_IncrementEvent()
	{
		return 0;
	}

	public static int RatingsPrompt_Show()
	{
		return 0;
	}

	public static int RatingsPrompt_ForceMaxEvent()
	{
		return 0;
	}

	public static int RatingsPrompt_Reset()
	{
		return 0;
	}

	// Achievements
	public static int Achievement_Report(int achievementID)
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_AchievementReport", achievementID) ;
		return success;
	}

	public static int Achievements_ReportDeferred()
	{
		int success = 0;

		return success;
	}

	public static int Achievements_Reset()
	{
        int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_AchievementsReset") ;
		return success;
	}

	public static int OF_LoadAchievements()
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_OFLoadAchievements");
		return success;
	}

	public static int GC_LoadAchievements()
	{
		return 0;
	}

	// Leaderboards
	public static int Leaderboard_Report(int leaderboardID, int score)
	{
		return 0;
	}

	public static int Leaderboard_UpdateReport(int leaderboardID, int updateAmount)
	{
		return 0;
	}

	// Loading
	public static int ShowLoading(int x, int y, int style)
	{
		return 0;
	}

	public static int StopLoading()
	{
		return 0;
	}

	// Flurry
	public static int Flurry_LogEvent(string eventName)
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_FlurryLogEvent", eventName) ;
		return success;
	}

	public static int Flurry_LogEventWithParam(string eventName, string key, string obj)
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_FlurryLogEventWithParam", eventName, key, obj) ;
		return success;
	}
	
	public static int Flurry_LogEventWithParams(string eventName, int numPairs, params string[] args)
	{
		// args goes over as a Java String array. numPairs is sent as given and is not checked
		// against args.Length.
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_FlurryLogEventWithParams", eventName, numPairs, args) ;
		return success;
	}
	
	public static int Flurry_LogTimedEvent(string eventName)
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_FlurryLogTimedEvent", eventName) ;
		return success;
	}

	public static int Flurry_LogTimedEventWithParam(string eventName, string key, string obj)
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_FlurryLogTimedEventWithParam", eventName, key, obj) ;
		return success;
	}

	public static int Flurry_StopTimedEvent(string eventName)
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_FlurryStopTimedEvent", eventName) ;
		return success;
	}

	public static int Flurry_StopTimedEventWithParam(string eventName, string key, string obj)
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_FlurryStopTimedEventWithParam", eventName, key, obj) ;
		return success;
	}

	public static int ResumeAdBar()
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_ResumeAdBar") ;
		return success;
	}

	public static int SuspendAdBar()
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_SuspendAdBar") ;
		return success;
	}

	public static int StopAdBar(int shouldWait)
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("JF_StopAdBar", shouldWait) ;
		return success;
	}

	public static int NUSDK_SetAdMobAds(int status)
	{
		return 0;
	}

	public static int NUSDK_AlertWindowEligible(int inTitleScreen)
	{
		return 0;
	}

	public static void AdManager_LaunchInterstitial(string placement)
	{
        Debug.Log(string.Format("AdManager_LaunchInterstitial.request={0} ", placement));
		// Placement gating happens in AndroidNative, after this log line.
		AndroidNative.AdManager_LaunchInterstitial(placement);
	}

	public static void AdManager_LaunchMoreGames(string placement)
	{
		Debug.Log(string.Format("AdManager_LaunchMoreGames.request={0} ", placement));
		AndroidNative.AdManager_LaunchMoreGames(placement);
	}

	public static void AdManager_LaunchFlurryAd()
	{
        Debug.Log(string.Format("AdManager_LaunchFlurryAd"));
		AndroidNative.AdManager_LaunchFlurryAd();
	}
	
	public static void AdManager_LaunchChartboostAd(string placement)
	{
        Debug.Log(string.Format("AdManager_LaunchChartboostAd"));
		AndroidNative.AdManager_LaunchChartboostAd(placement);
	}

	public static int OF_DoShowLeaderboards()
	{
		return 0;
	}

	public static int OF_DoShowAchievements()
	{
		return 0;
	}

	// IAP
	public static int PurchaseUpgradeBypass()
	{
		// FullVersion is saved before GameManager is notified, so the flag persists even if the
		// completion handler throws.
		PlayerData.instance.FullVersion = true;
		PlayerData.instance.Save();
		GameManager.UpgradePurchaseCompleted(1);
		return 0;
	}

	public static int PurchaseUpgrade()
	{
        Debug.Log("NativeExtern.PurchaseUpgrade");
        int gIndex = 5;
        // Uses the same request path as PurchaseIndex with a fixed index. The Java result is
        // discarded and 0 is returned at once.
        gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("IAP_RequestProduct", gIndex);
		return 0;
	}


    public static int PurchaseIndex(int index)
    {
		gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("IAP_RequestProduct", index);
        return 0;
    }

	public static int PurchaseBypass(int amount)
	{
		return 0;
	}

	public static int StartLevelSelect()
	{
		return 0;
	}

	public static int Comics_DoShow()
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("RF_Comics_DoShow") ;
		
		return success;
	}

	
	public static int Truste_DoShow()
	{
		int success = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("RF_Truste_DoShow") ;
		
		return success;
	}

	
	public static bool RF_HasPlayhaven()
	{
		bool result = true;
		
		// Any nonzero Java result counts as true. The initial value is always overwritten, and
		// nothing is cached: each call crosses JNI again, as do the RF_* checks below.
		result = (gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("RF_HasPlayhaven") != 0);
		return result;
	}
	
	public static bool RF_HasMoreGames()
	{
		bool result = true;

		result = (gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("RF_HasMoreGames") != 0);
		return result;
	}

    public static bool RF_HasMoga()
	{
        bool result = false;

        result = (gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("RF_HasMoga") != 0);
		return result;
	}
	
	public static bool RF_IsSamsungBuild()
	{
		bool result = false;
		
		result = (gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("RF_IsSamsung") != 0);
		return result;
	}

	public static int IAP_RequestProductData()
	{
		gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("IAP_RequestProductData");
		return 0;
	}

	public static void IAP_SyncPurchaseData()
	{
		gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("IAP_RestoreData");
	}

	public static bool RF_IsFreemium()
	{
		bool result = true;
		
		result = (gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("RF_IsFreemium") != 0);
		return result;
	}
	
	public static bool RF_IsNook()
	{
		bool result = true;
		
		result = (gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("RF_IsNook") != 0);
		return result;
	}
	
	public static bool RF_HasFocus()
	{
		bool result = true;
		
		result = (gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("RF_HasFocus") != 0);
		return result;
	}
	
	public static bool RF_IsDebugging()
	{
		bool result = false;
		
		result = (gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("RF_IsDebugging") != 0);
		return result;
	}
	
	public static GameManager.QSettings RF_GetNativeQuality()
	{
		GameManager.QSettings result = GameManager.QSettings.MEDIUM; 
		
		string nativeQuality = gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<string>("RF_GetQuality") ;
		// Enum.Parse is case-sensitive and throws if the Java string is null or names no QSettings
		// member, so the MEDIUM default above is never a fallback.
		result = (GameManager.QSettings)Enum.Parse(typeof(GameManager.QSettings), nativeQuality);
		
		return result;
	}
	
	public static bool BN_CheckoutPromotion()
	{
		int result = 0;
		
		// Unless this availability flag is set, Java is not called and false is returned.
		if ( GameManager.BarnesAndNoble_isAvailable )
		{
			result =  gAndroidNativeFacade.cls_AndroidNativeFacade.CallStatic<int>("BN_CheckoutPromotion");
			if (result != 0)
			{
				Debug.Log("BN_CheckoutPromotion[UNITY] -> received tshirt");
			}
		}
		
		return (result != 0);
	}
}
