// Stand-in of the Unity engine (UnityEngine): the door to the device's Java side. Calls go to the plain stand-in of the Java classes in ../Device.
using System;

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
}
