// Stand-in for the Unity engine: AndroidJavaObject / AndroidJavaClass as empty shells (there is no Java VM here):
// calls do nothing; a call that returns an object gives another empty shell, a string gives "". The device's
// locale (java.util.Locale.getDefault().getLanguage()/getCountry()) answers from this machine's culture.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>
        /// The arguments are ignored here, while Unity passes them to the Java constructor.
        /// </summary>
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
        public T Call<T>(string methodName, params object[] args)
        {
            if (ClassName == "java.util.Locale" && typeof(T) == typeof(string))
            {
                System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
                bool invariant = string.IsNullOrEmpty(culture.Name);
                if (methodName == "getLanguage") return (T)(object)(invariant ? "en" : culture.TwoLetterISOLanguageName);
                if (methodName == "getCountry") return (T)(object)(invariant || !culture.Name.Contains("-") ? "US" : new System.Globalization.RegionInfo(culture.Name).TwoLetterISORegionName);
            }
            return Empty<T>();
        }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (ClassName == "java.util.Locale" && methodName == "getDefault" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject("java.util.Locale");
            return Empty<T>();
        }
        public T Get<T>(string fieldName) => Empty<T>();
        public T GetStatic<T>(string fieldName) => Empty<T>();
        public void Set<T>(string fieldName, T val) { }
        public void SetStatic<T>(string fieldName, T val) { }
        /// <summary>
        /// Does nothing here, while in Unity Dispose releases the reference to the Java object.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
