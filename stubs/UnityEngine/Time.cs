// Stand-in for UnityEngine (the engine is not rebuilt): Time, advanced by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }
}
