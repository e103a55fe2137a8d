// Stand-in for the Unity engine: AndroidJavaObject / AndroidJavaClass as empty shells (there is no Java VM here):
// calls do nothing; a call that returns an object gives another empty shell, a string gives "".
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
        internal AndroidJavaObject() { }

        public string ClassName { get; }

        static T Empty<T>()
        {
            if (typeof(T) == typeof(string)) return (T)(object)"";
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject();
            return default(T);
        }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => Empty<T>();
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) => Empty<T>();
        public T Get<T>(string fieldName) => Empty<T>();
        public T GetStatic<T>(string fieldName) => Empty<T>();
        public void Set<T>(string fieldName, T val) { }
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
