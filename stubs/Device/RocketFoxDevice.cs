// Stand-in of the device's Java side (com.elrira.rocketfox.AndroidNativeFacade and com.elrira.rocketfox.RocketFoxActivity), not rebuilt:
// a plain answer to each method the game calls through AndroidJavaClass. Nothing is shown, posted, logged remotely or bought.
// Its store lists the four foxfire packs and answers every purchase, on a later frame (UnitySendMessage), as not paid.
// With the MOGA service (the host's `moga` option) it carries a MOGA pad that the host connects, pushes and presses.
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

        // RF_HasMoga: the device has the MOGA service. Off unless the host or a test sets it.
        public static bool Moga { get; set; }

        // The MOGA pad (with the MOGA service only): its left stick (x to the right, y up; the game reads a push to the right
        // as getX < 0) and the button that is down (A, B, Y, L1, R1, START, SELECT...), whose state method answers KEY_DOWN
        // while it is down; a button that is up answers -1, which is none of the game's key states.
        // The back key is the device's (Unity's KeyCode.Escape): down on the frame it goes down.
        public static bool PadConnected { get; private set; }
        public static Vector2 PadStick { get; set; }
        public static string PadButton { get; set; }
        const int NoKeyState = -1;
        const int KeyDown = 1;

        // The store's products as FoxfireShopMenu.PopulatePurchaseList reads them, "title|price|index|amount" each; the
        // amounts are FoxfireShopMenu.bundleValues.
        const string Products = "1000 Foxfire|$0.99|0|1000;2500 Foxfire|$1.99|1|2500;5000 Foxfire|$3.99|2|5000;10000 Foxfire|$6.99|3|10000";
        const int UpgradeIndex = 5;
        const string UpgradeFailed = "1"; // ShopRebound.CBPURCHASE_FAILED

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
                case "RF_HasMoga": answer = Moga ? 1 : 0; break;
                case "IAP_RequestProductData": UnityPlayer.UnitySendMessage("Foxfire Shop", "PopulatePurchaseList", Products); break;
                case "IAP_RequestProduct":
                    if ((int)args[0] == UpgradeIndex) UnityPlayer.UnitySendMessage("Shop Rebound", "PurchaseFullVersionResponse", UpgradeFailed);
                    else UnityPlayer.UnitySendMessage("Foxfire Shop", "PurchaseCompletedWithString", "0");
                    break;
                case "getBackButtonState": answer = Input.GetKeyDown(KeyCode.Escape) ? KeyDown : NoKeyState; break;
                case "getMogaConnectionState": answer = PadConnected ? 0 : 1; break; // the game reads 0 as connected
                case "getX": answer = PadConnected ? -PadStick.x : 0f; break;
                case "getY": answer = PadConnected ? PadStick.y : 0f; break;
                default:
                    if (methodName.StartsWith("get") && methodName.EndsWith("State"))
                        answer = PadConnected && string.Equals(methodName, "get" + PadButton + "State", StringComparison.OrdinalIgnoreCase) ? KeyDown : NoKeyState;
                    break;
            }
            return Plain(answer, returnType);
        }

        // The MOGA service tells the game (the Message Reciever) that the pad connected or disconnected.
        public static void ConnectPad(bool connected)
        {
            if (!Moga) return;
            PadConnected = connected;
            UnityPlayer.UnitySendMessage("Message Reciever", "ChangeMogaControllerState", connected ? "true" : "false");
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
