// Stand-in of the device's Java side (com.elrira.rocketfox.AndroidNativeFacade and com.elrira.rocketfox.RocketFoxActivity), not rebuilt:
// a plain answer to each method the game calls through AndroidJavaClass. Nothing is shown, sent, logged remotely or bought.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class RocketFoxDevice
    {
        public const string FacadeClass = "com.elrira.rocketfox.AndroidNativeFacade";
        public const string ActivityClass = "com.elrira.rocketfox.RocketFoxActivity";

        public struct JavaCall
        {
            public string className, methodName;
            public object[] args;
            public override string ToString() { return className + "." + methodName + "(" + string.Join(", ", args) + ")"; }
        }

        // Every call received, in order (for tests).
        public static readonly List<JavaCall> Calls = new List<JavaCall>();

        // RF_IsFreemium: the freemium build, so the full-version check stays in force. Only a test may change it.
        public static bool Freemium { get; set; } = true;

        // RF_GetQuality: a name of GameManager.QSettings (LOW, MEDIUM, HIGH).
        public static string Quality { get; set; } = "HIGH";

        // No gamepad button is ever down: the state methods answer -1, which is none of the game's key states.
        // The back key is the device's (Unity's KeyCode.Escape): down on the frame it goes down.
        const int NoKeyState = -1;
        const int BackKeyDown = 1;

        static readonly HashSet<string> facade = new HashSet<string>
        {
            "JF_DeviceType", "JF_BuildVersion", "JF_DrawText", "JF_DoShowTwitter", "JF_DoShowFacebook", "NotyfiMessageRecieverAdded",
            "JF_AchievementReport", "JF_AchievementsReset", "JF_OFLoadAchievements",
            "JF_FlurryLogEvent", "JF_FlurryLogEventWithParam", "JF_FlurryLogEventWithParams", "JF_FlurryLogTimedEvent",
            "JF_FlurryLogTimedEventWithParam", "JF_FlurryStopTimedEvent", "JF_FlurryStopTimedEventWithParam",
            "JF_ResumeAdBar", "JF_SuspendAdBar", "JF_StopAdBar", "IAP_RequestProduct", "IAP_RequestProductData", "IAP_RestoreData",
            "RF_Comics_DoShow", "RF_Truste_DoShow", "RF_HasPlayhaven", "RF_HasMoreGames", "RF_HasMoga", "RF_IsSamsung",
            "RF_IsFreemium", "RF_IsNook", "RF_HasFocus", "RF_IsDebugging", "RF_GetQuality", "BN_CheckoutPromotion", "JF_CallOne",
        };

        static readonly HashSet<string> activity = new HashSet<string>
        {
            "getX", "getY", "getX1", "getY1", "getAState", "getBState", "getYState", "getL1State", "getR1State", "getL2State", "getR2State",
            "getStartState", "getSelectState", "getBackButtonState", "getMogaConnectionState", "getMogaControllerType", "resetAllMogaButtons",
            "ScreenOnFlag", "SetFullVersion", "GetLanguageIndex", "SetAttachView", "SetDetachView", "SetLabelHidden", "SetLabelText", "SetLabelTextFormat",
            "SetLabelTextSubstr", "GetLocalizedTextLength", "GetLocalizedText", "LaunchMNG",
            "JF_AdManager_LaunchInterstitial", "JF_AdManager_LaunchChartboostAd", "JF_AdManager_LaunchFlurryAd", "JF_AdManager_LaunchMoreGames",
        };

        internal static object Call(string className, string methodName, Type returnType, object[] args)
        {
            Calls.Add(new JavaCall { className = className, methodName = methodName, args = args ?? new object[0] });
            HashSet<string> known = className == FacadeClass ? facade : className == ActivityClass ? activity : null;
            if (known == null || !known.Contains(methodName))
                Debug.LogWarning("RocketFoxDevice: no method " + methodName + " in " + className);
            object answer = null;
            switch (methodName)
            {
                case "RF_IsFreemium": answer = Freemium ? 1 : 0; break;
                case "RF_GetQuality": answer = Quality; break;
                case "getBackButtonState": answer = Input.GetKeyDown(KeyCode.Escape) ? BackKeyDown : NoKeyState; break;
                default:
                    if (methodName.StartsWith("get") && methodName.EndsWith("State") && methodName != "getMogaConnectionState") answer = NoKeyState;
                    break;
            }
            return Plain(answer, returnType);
        }

        // The answer converted to the asked type, or that type's plain value (0, false, "", null).
        static object Plain(object answer, Type type)
        {
            if (type == typeof(void)) return null;
            if (answer != null) return Convert.ChangeType(answer, type);
            if (type == typeof(string)) return "";
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
