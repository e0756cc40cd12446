// Stand-in for UnityEngine (the engine is not rebuilt): Application (storage paths set by Engine.Reset, platform, level loading), Screen and SystemInfo.
namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }
        public static string temporaryCachePath { get; internal set; }
        public static string streamingAssetsPath { get; internal set; }
        public static string dataPath { get; internal set; }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static int loadedLevel { get; private set; }

        public static void LoadLevel(int index)
        {
            loadedLevel = index;
            Engine.LoadLevel();
        }

        /// <summary>
        /// Only logs the address; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720; Unity reports the real window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        public static bool supportsRenderTextures { get { return false; } }
    }
}
