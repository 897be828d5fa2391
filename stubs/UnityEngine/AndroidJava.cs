// Stand-in of the Unity engine (UnityEngine): the door to the device's Java side. Calls go to the plain stand-in of the Java classes in ../Device;
// the Java side's messages back (UnityPlayer.UnitySendMessage) arrive on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;

        internal AndroidJavaObject(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args) { RocketFoxDevice.Call(className, methodName, typeof(void), args); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)RocketFoxDevice.Call(className, methodName, typeof(ReturnType), args);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    // Unity's player on the Java side (com.unity3d.player.UnityPlayer): a message to the scene object of that name, delivered
    // by the frame loop at the start of the next frame.
    internal static class UnityPlayer
    {
        static readonly Queue<(string objectName, string methodName, string message)> s_Messages = new Queue<(string, string, string)>();

        public static void UnitySendMessage(string objectName, string methodName, string message) { s_Messages.Enqueue((objectName, methodName, message)); }

        internal static void Deliver()
        {
            for (int n = s_Messages.Count; n > 0; n--)
            {
                var (objectName, methodName, message) = s_Messages.Dequeue();
                GameObject go = GameObject.Find(objectName);
                if (go != null) go.SendMessage(methodName, message);
                else Debug.LogWarning("UnitySendMessage: object " + objectName + " not found");
            }
        }

        internal static void Clear() { s_Messages.Clear(); }
    }
}
