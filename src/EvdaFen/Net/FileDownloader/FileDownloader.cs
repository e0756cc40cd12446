using System.IO;

namespace EvdaFen.Net.FileDownloader
{
    /// <summary>
    /// Downloads Url into OutputPath or OutputStream.
    /// </summary>
    public abstract class FileDownloader
    {
        public string Url { get; set; }

        public string OutputPath { get; set; }

        /// <summary>
        /// Settable alongside OutputPath; nothing in this class makes the two exclusive.
        /// </summary>
        public Stream OutputStream { get; set; }
    }
}
