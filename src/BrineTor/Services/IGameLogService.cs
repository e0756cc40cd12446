namespace BrineTor.Services
{
    /// <summary>
    /// Writes the game's log to a file.
    /// </summary>
    public interface IGameLogService
    {
        void Init(string filePath);

        void Resume();

        void Pause();

        void Log(string message, params object[] args);
    }
}
