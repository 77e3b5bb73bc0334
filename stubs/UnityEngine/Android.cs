// Stand-in for the Unity engine: AndroidJavaObject/AndroidJavaClass. There is no device here: calls reach nothing but the platform's
// sign-in (startLogin), which signs in the user that PlatformUser names (the start's setting) and answers as the platform would, by
// UnitySendMessage to the object carrying PlatformSDKInterface: OnStartLogin("userID#token#appId#nickname"), with no user OnLoginCanceled.
// The payment never reports paid.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>The platform's user that its sign-in signs in; none: the sign-in is cancelled.</summary>
        public static string PlatformUser;

        readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void Call(string methodName, params object[] args)
        {
            if (methodName != "startLogin") { Debug.Log("Android " + className + "." + methodName + ": no device"); return; }
            bool none = string.IsNullOrEmpty(PlatformUser);
            EngineLoop.UnitySendMessage("PlatformSDKInterface", none ? "OnLoginCanceled" : "OnStartLogin", none ? "cancelled" : PlatformUser + "#token#0#" + PlatformUser);
        }
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return default(T); }
        public void CallStatic(string methodName, params object[] args) => Call(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);
        public T Get<T>(string fieldName) => default(T);
        public void Set<T>(string fieldName, T value) { }
        public T GetStatic<T>(string fieldName) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default(T);
        public void SetStatic<T>(string fieldName, T value) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
