// Stand-in for the Unity engine: Screen, SystemInfo, Handheld, Caching and ScreenCapture.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Screen
    {
        static int w = 1920, h = 1080;

        public static int width => w;
        public static int height => h;
        public static float dpi { get; set; } = 326f;

        /// <summary>Sets the size the game sees (as the engine's call does); tests use it to pick a screen.</summary>
        public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }
    }

    public static class SystemInfo
    {
        static string cachedId, cachedFor;

        /// <summary>A GUID made once per persistent-data folder and kept in it, so it stays the same across runs.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string dir = EngineSettings.PersistentDataPath;
                if (cachedId != null && cachedFor == dir) return cachedId;
                string file = Path.Combine(dir, "device-id.txt");
                string id = File.Exists(file) ? File.ReadAllText(file).Trim() : "";
                if (id.Length == 0)
                {
                    id = Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(dir);
                    File.WriteAllText(file, id);
                }
                cachedFor = dir;
                return cachedId = id;
            }
        }

        public static string deviceModel => "StandIn Device";
        public static string deviceName => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    public static class Handheld
    {
        /// <summary>How many times the game asked to vibrate (nothing vibrates here).</summary>
        public static int VibrateCount { get; private set; }
        public static void Vibrate() { VibrateCount++; }
    }

    public static class Caching
    {
        public static bool ready => true;
        public static bool ClearCache() => true;
    }

    public static class ScreenCapture
    {
        /// <summary>Nothing is drawn, so no picture is written; the last file name asked for is kept.</summary>
        public static string LastScreenshotName { get; private set; }
        public static void CaptureScreenshot(string filename) { LastScreenshotName = filename; }
    }
}
