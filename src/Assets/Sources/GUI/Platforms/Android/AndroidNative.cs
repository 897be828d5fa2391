using UnityEngine;

/// <summary>
/// Static bridge to the Java activity class. Every call crosses JNI, so the *Timed wrappers keep
/// one timestamp per control in static fields shared by all callers.
/// </summary>
public class AndroidNative
{
	public const float READ_KEY_STATUS_INTERVAL = 0.25f;
	public const float MOTION_MENU_NAVIGATION_MIN = 0.6f;

	/// <summary>
	/// Built when the type is first touched. If the Java class cannot be loaded, every member of
	/// this class fails with a type-initialization error.
	/// </summary>
	private static AndroidJavaClass jc = new AndroidJavaClass("com.elrira.rocketfox.RocketFoxActivity");

	/// <summary>
	/// Timestamps start at -1, so with Time.time near 0 the first check passes for intervals up to
	/// 1 second. A longer interval blocks reads until Time.time reaches interval - 1.
	/// </summary>
	private static float timeAButtonWasLastPressed = -1f;
	private static float timeBButtonWasLastPressed = -1f;
	private static float timeYButtonWasLastPressed = -1f;
	private static float timeL1ButtonWasLastPressed = -1f;
	private static float timeR1ButtonWasLastPressed = -1f;
	private static float timeL2ButtonWasLastPressed = -1f;
	private static float timeR2ButtonWasLastPressed = -1f;
	private static float timeXMotionWasLastRead = -1f;
	private static float timeYMotionWasLastRead = -1f;
	private static float timeX1MotionWasLastRead = -1f;
	private static float timeY1MotionWasLastRead = -1f;
	private static float timeStartButtonWasLastPressed = -1f;
	private static float timeSelectButtonWasLastPressed = -1f;

	/// <summary>
	/// Menu-navigation read that returns 0 during the cooldown. Only a deflection of at least
	/// MOTION_MENU_NAVIGATION_MIN starts a cooldown, so a smaller value is still returned but does
	/// not throttle. Example: a read of 0.8 at t=1.0 makes every read before t=1.25 return 0.
	/// </summary>
	public static float GetXMotionTimed(float interval = READ_KEY_STATUS_INTERVAL)
	{
		// Time.time is scaled game time and fixed within a frame, so while Time.timeScale is 0 a
		// started cooldown does not run out.
		float t = Time.time;
		if (t - timeXMotionWasLastRead < interval) {
			return 0f;
		}

		float motion = GetXMotion();
		if(Mathf.Abs(motion) >= MOTION_MENU_NAVIGATION_MIN) {
			timeXMotionWasLastRead = t;
		}

		return motion;
	}
	
	public static float GetYMotionTimed(float interval = READ_KEY_STATUS_INTERVAL)
	{
		float t = Time.time;
		if (t - timeYMotionWasLastRead < interval) {
			return 0f;
		}

		float motion = GetYMotion();
		if(Mathf.Abs(motion) >= MOTION_MENU_NAVIGATION_MIN) {
			timeYMotionWasLastRead = t;
		}
		
		return motion;
	}

	public static float GetX1MotionTimed(float interval = READ_KEY_STATUS_INTERVAL)
	{
		float t = Time.time;
		if (t - timeX1MotionWasLastRead < interval) {
			return 0f;
		}
		
		float motion = GetX1Motion();
		if(Mathf.Abs(motion) >= MOTION_MENU_NAVIGATION_MIN) {
			timeX1MotionWasLastRead = t;
		}
		
		return motion;
	}
	
	public static float GetY1MotionTimed(float interval = READ_KEY_STATUS_INTERVAL)
	{
		float t = Time.time;
		if (t - timeY1MotionWasLastRead < interval) {
			return 0f;
		}
		
		float motion = GetY1Motion();
		if(Mathf.Abs(motion) >= MOTION_MENU_NAVIGATION_MIN) {
			timeY1MotionWasLastRead = t;
		}
		
		return motion;
	}

	public static float GetXMotion() {
		return jc.CallStatic<float>("getX");
	}
	
	public static float GetYMotion() {
		return jc.CallStatic<float>("getY");
	}
	
	public static float GetX1Motion() {
		return jc.CallStatic<float>("getX1");
	}
	
	public static float GetY1Motion() {
		return jc.CallStatic<float>("getY1");
	}
	
	public static bool IsAButtonPressed(bool reset = false) {
		return jc.CallStatic<int>("getAState", reset) == (int) MessageReciever.ButtonState.KEY_DOWN;
	}
	
	/// <summary>
	/// True if A, R1 or R2 reports KEY_HOLD. The || short-circuits, so once one button holds, the
	/// later getters are not called and reset is not sent to them.
	/// </summary>
	public static bool IsDivePressed(bool reset = false) {
		return (jc.CallStatic<int>("getAState", reset) == (int) MessageReciever.ButtonState.KEY_HOLD ||
		   jc.CallStatic<int>("getR1State", reset) == (int) MessageReciever.ButtonState.KEY_HOLD ||
		   jc.CallStatic<int>("getR2State", reset) == (int) MessageReciever.ButtonState.KEY_HOLD);
	}
	
	public static bool IsDiveReleased(bool reset = false) {
		return jc.CallStatic<int>("getAState", reset) == (int) MessageReciever.ButtonState.KEY_DOWN;
	}
	
	/// <summary>
	/// Cooldown wrapper. During the cooldown the Java getter is not called, so reset is not
	/// forwarded and the native state stays as it is. Only a true result restarts the cooldown.
	/// </summary>
	public static bool IsAButtonTimedPressed(bool reset = false, float interval = READ_KEY_STATUS_INTERVAL) {
		float t = Time.time;
		if (t - timeAButtonWasLastPressed < interval) {
			return false;
		}

		bool buttonPressed = IsAButtonPressed(reset);
		if(buttonPressed) {
			timeAButtonWasLastPressed = t;
		}

		return buttonPressed;
	}
	
	/// <summary>
	/// Same cooldown rule as IsAButtonTimedPressed, with a separate timestamp per button.
	/// </summary>
	public static bool IsBButtonTimedPressed(bool reset = false, float interval = READ_KEY_STATUS_INTERVAL) {
		float t = Time.time;
		if (t - timeBButtonWasLastPressed < interval) {
			return false;
		}

		bool buttonPressed = IsBButtonPressed(reset);
		if(buttonPressed) {
			timeBButtonWasLastPressed = t;
		}
		
		return buttonPressed;
	}
	
	public static bool IsYButtonTimedPressed(bool reset = false, float interval = READ_KEY_STATUS_INTERVAL) {
		float t = Time.time;
		if (t - timeYButtonWasLastPressed < interval) {
			return false;
		}
		
		bool buttonPressed = IsYButtonPressed(reset);
		if(buttonPressed) {
			timeYButtonWasLastPressed = t;
		}
		
		return buttonPressed;
	}
	
	public static bool IsL1ButtonTimedPressed(bool reset = false, float interval = READ_KEY_STATUS_INTERVAL) {
		float t = Time.time;
		if (t - timeL1ButtonWasLastPressed < interval) {
			return false;
		}
		
		bool buttonPressed = IsL1ButtonPressed(reset);
		if(buttonPressed) {
			timeL1ButtonWasLastPressed = t;
		}
		
		return buttonPressed;
	}
	
	public static bool IsR1ButtonTimedPressed(bool reset = false, float interval = READ_KEY_STATUS_INTERVAL) {
		float t = Time.time;
		if (t - timeR1ButtonWasLastPressed < interval) {
			return false;
		}
		
		bool buttonPressed = IsR1ButtonPressed(reset);
		if(buttonPressed) {
			timeR1ButtonWasLastPressed = t;
		}
		
		return buttonPressed;
	}
	
	public static bool IsL2ButtonTimedPressed(bool reset = false, float interval = READ_KEY_STATUS_INTERVAL) {
		float t = Time.time;
		if (t - timeL2ButtonWasLastPressed < interval) {
			return false;
		}
		
		bool buttonPressed = IsL2ButtonPressed(reset);
		if(buttonPressed) {
			timeL2ButtonWasLastPressed = t;
		}
		
		return buttonPressed;
	}
	
	public static bool IsR2ButtonTimedPressed(bool reset = false, float interval = READ_KEY_STATUS_INTERVAL) {
		float t = Time.time;
		if (t - timeR2ButtonWasLastPressed < interval) {
			return false;
		}
		
		bool buttonPressed = IsR2ButtonPressed(reset);
		if(buttonPressed) {
			timeR2ButtonWasLastPressed = t;
		}
		
		return buttonPressed;
	}
	
	public static bool IsStartButtonTimedPressed(bool reset = false, float interval = READ_KEY_STATUS_INTERVAL) {
		float t = Time.time;
		if (t - timeStartButtonWasLastPressed < interval) {
			return false;
		}
		
		bool buttonPressed = IsStartButtonPressed(reset);
		if(buttonPressed) {
			timeStartButtonWasLastPressed = t;
		}
		
		return buttonPressed;
	}

	public static bool IsSelectButtonTimedPressed(bool reset = false, float interval = READ_KEY_STATUS_INTERVAL) {
		float t = Time.time;
		if (t - timeSelectButtonWasLastPressed < interval) {
			return false;
		}
		
		bool buttonPressed = IsSelectButtonPressed(reset);
		if(buttonPressed) {
			timeSelectButtonWasLastPressed = t;
		}
		
		return buttonPressed;
	}
	
	public static bool IsBButtonPressed(bool reset = false) {
		return jc.CallStatic<int>("getBState", reset) == (int) MessageReciever.ButtonState.KEY_DOWN;
	}
	
	public static bool IsYButtonPressed(bool reset) {
		return jc.CallStatic<int>("getYState", reset) == (int) MessageReciever.ButtonState.KEY_DOWN;
	}
	
	public static bool IsL1ButtonPressed(bool reset) {
		return jc.CallStatic<int>("getL1State", reset) == (int) MessageReciever.ButtonState.KEY_DOWN;
	}
	
	public static bool IsR1ButtonPressed(bool reset) {
		return jc.CallStatic<int>("getR1State", reset) == (int) MessageReciever.ButtonState.KEY_DOWN;
	}
	
	public static bool IsL2ButtonPressed(bool reset) {
		return jc.CallStatic<int>("getL2State", reset) == (int) MessageReciever.ButtonState.KEY_DOWN;
	}
	
	public static bool IsR2ButtonPressed(bool reset) {
		return jc.CallStatic<int>("getR2State", reset) == (int) MessageReciever.ButtonState.KEY_DOWN;
	}
	
	public static bool IsStartButtonPressed(bool reset) {
		return jc.CallStatic<int>("getStartState", reset) == (int) MessageReciever.ButtonState.KEY_DOWN;
	}
	
	public static bool IsSelectButtonPressed(bool reset) {
		return jc.CallStatic<int>("getSelectState", reset) == (int) MessageReciever.ButtonState.KEY_DOWN;
	}
	
	/// <summary>
	/// Takes no reset flag and compares against BackButtonState, not ButtonState.
	/// </summary>
	public static bool IsBackButtonPressed() {
		return jc.CallStatic<int>("getBackButtonState") == (int) MessageReciever.BackButtonState.BACK_KEY_DOWN;
	}
	
	public static float GetMogaConnectionState() {
		return jc.CallStatic<float>("getMogaConnectionState");
	}
	
	public static int GetMogaControllerType() {
		return jc.CallStatic<int>("getMogaControllerType");
	}
	
	public static void ResetMogaButtons() {
		jc.CallStatic<float>("resetAllMogaButtons");
	}
	
	public static void KeepScreenOn(bool on) {
		// While MessageReciever.keepScreenOn is set, requests are dropped here and the native flag
		// is left unchanged.
		if (!MessageReciever.keepScreenOn)
		{
			jc.CallStatic("ScreenOnFlag", on);
		}
	}
	
	public static int LanguageIndex() {
		return jc.CallStatic<int>("GetLanguageIndex");
	}
	
	public static int StartLevelSelect() {
		return 0;
	}

	public static void AttachView(int viewID) {
		jc.CallStatic("SetAttachView", viewID);
	}

	public static void SetFullVersion(bool fullVersion) {
		jc.CallStatic ("SetFullVersion", fullVersion);
	}

	public static void DetachView(int viewID) {
		jc.CallStatic("SetDetachView", viewID);
	}
	
	public static void SetLabelText(int viewID, int labelID, string text) {
		jc.CallStatic("SetLabelText", viewID, labelID, text);
	}

	public static void SetLabelTextSubstr(int viewID, int labelID, int start, int length, string text) {
		jc.CallStatic("SetLabelTextSubstr", viewID, labelID, start, length, text);
	}
	
	public static void SetLabelHidden(int viewID, int labelID, int status) {
		jc.CallStatic("SetLabelHidden", viewID, labelID, status);
	}

	public static void SetLabelTextFormat(int viewID, int labelID, string textID, string arg) {
		jc.CallStatic("SetLabelTextFormat", viewID, labelID, textID, arg);
	}
	
	public static int GetLocalizedTextLength(string textID) {
		return jc.CallStatic<int>("GetLocalizedTextLength", textID);
	}
	
	public static string GetLocalizedText(string textID) {
		return jc.CallStatic<string>("GetLocalizedText", new object[]{textID});
	}

	public static void LaunchMNG() {
		// The int argument selects the JNI signature the Java method is looked up by, so it cannot
		// be dropped.
		int dummy = 0;
		jc.CallStatic("LaunchMNG", dummy);
	}

	public static void AdManager_LaunchInterstitial(string placement) 
	{
        Debug.Log(string.Format("AdManager_LaunchInterstitial.placement={0}", placement));

        // For win_screen_display, when RF_IsSamsungBuild is true the ad is shown unless
        // FullVersion is set and RF_HasPlayhaven is false. Otherwise it is shown whenever
        // RF_IsNook is false, even with FullVersion, and never when RF_IsNook is true.
        // string.Compare is case-sensitive, and a null placement takes the else branch.
        if ( string.Compare( placement, "win_screen_display" ) == 0 )
        {
            if ( NativeExtern.RF_IsSamsungBuild() )
            {
                if (!PlayerData.instance.FullVersion || NativeExtern.RF_HasPlayhaven())
                {
                    jc.CallStatic("JF_AdManager_LaunchInterstitial", new object[]{placement});
                }
            }
            else if ( !NativeExtern.RF_IsNook() )
            {
    		    jc.CallStatic("JF_AdManager_LaunchInterstitial", new object[]{placement});
            }
        }
        else
        {
            // For other placements, RF_HasPlayhaven shows the ad regardless of device or
            // FullVersion. Otherwise it shows only when RF_IsNook and FullVersion are both false.
            // RF_IsNook is asked first, so PlayerData.instance is read only when it is false.
            if ( ( !NativeExtern.RF_IsNook() && !PlayerData.instance.FullVersion ) || ( NativeExtern.RF_HasPlayhaven() ) )
            {
                jc.CallStatic("JF_AdManager_LaunchInterstitial", new object[]{placement});
            }
        }
	}

	public static void AdManager_LaunchMoreGames(string placement) 
	{		
		Debug.Log(string.Format("AdManager_LaunchMoreGames.placement={0}", placement));	
		jc.CallStatic("JF_AdManager_LaunchMoreGames", new object[]{placement});
	}

	public static void AdManager_LaunchFlurryAd()
	{			
		Debug.Log(string.Format("AdManager_LaunchFlurryAd"));
        // Unlike interstitials, there is no RF_HasPlayhaven override: RF_IsNook or FullVersion
        // alone suppresses this ad.
        if ( !NativeExtern.RF_IsNook() && !PlayerData.instance.FullVersion ) 
        {
    		jc.CallStatic("JF_AdManager_LaunchFlurryAd");
        }
	}

	public static void AdManager_LaunchChartboostAd(string placement)
	{			
		Debug.Log(string.Format("AdManager_LaunchChartboostAd.placement={0}", placement));	
        if ( !NativeExtern.RF_IsNook() && !PlayerData.instance.FullVersion )
        {
		    jc.CallStatic("JF_AdManager_LaunchChartboostAd", new object[]{placement});
        }
	}
}
