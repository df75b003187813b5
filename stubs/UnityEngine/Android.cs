// Stand-in for the Unity engine's Android bridge (AndroidJavaClass, AndroidJavaObject): the activity's calls are logged; "finish" ends the player.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_className;
        public AndroidJavaObject(string className, params object[] args) { m_className = className; }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("[Android] " + m_className + "." + methodName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : a.ToString())) + ")");
            if (methodName == "finish") Host.Quit();
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return (T)(object)new AndroidJavaObject(fieldName == "currentActivity" ? "com.unity3d.player.UnityPlayerActivity" : m_className + "." + fieldName);
            // Any other type of field gives default(T) here, where Unity reads the value of the
            // Java static field.
            return default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
