using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Cirrious.CrossCore;

namespace BrineTor.Services
{
    /// <summary>
    /// A class which handles some logging.
    /// </summary>
    public class GameLogService : IGameLogService
    {
        /// <summary>
        /// The file path.
        /// </summary>
        private string filePath;

        /// <summary>
        /// The stream writer.
        /// </summary>
        private StreamWriter writer;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameLogService"/> class.
        /// </summary>
        public GameLogService()
        {
        }

        /// <summary>
        /// Initializes the specified file path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void Init(string filePath)
        {
            // Only the first Init with no open writer opens a file; a later Init while a writer is
            // open changes only the path the next Resume appends to.
            this.filePath = filePath;
            if (this.writer == null)
            {
                try
                {
                    // FileMode.Create truncates an existing file, so each Init that opens a writer
                    // starts an empty log.
                    this.writer = new StreamWriter(new FileStream(filePath, FileMode.Create));
                    // Every line reaches the file as it is written, so nothing is lost if the app
                    // stops before Pause.
                    this.writer.AutoFlush = true;
                }
                catch (Exception)
                { // We just won't save this.
                }
            }
        }

        /// <summary>
        /// Resumes this instance.
        /// </summary>
        public void Resume()
        {
            // Appends to the path from the last Init. With no Init, the path is null, opening
            // throws and logging stays off.
            if (this.writer == null)
            {
                try
                {
                    this.writer = new StreamWriter(new FileStream(this.filePath, FileMode.Append));
                    this.writer.AutoFlush = true;
                }
                catch (Exception)
                { // We just won't save this.
                }
            }
        }

        /// <summary>
        /// Pauses this instance.
        /// </summary>
        public void Pause()
        {
            if (this.writer != null)
            {
                try
                {
                    this.writer.Flush();
                    this.writer.Close(); // it's OK to close it more than once.
                }
                catch (Exception)
                { // We just won't save this.
                }

                // Cleared even when Close threw, so a later Resume can still reopen the file.
                this.writer = null;
            }
        }

        /// <summary>
        /// Logs the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="args">The arguments.</param>
        public void Log(string message, params object[] args)
        {
            // Messages are dropped while paused or after the file failed to open; format errors
            // are dropped too.
            if (this.writer != null)
            {
                try
                {
                    this.writer.WriteLine(string.Format(message, args));
                }
                catch (Exception)
                { // We just won't save this.
                }
            }
        }
    }
}
