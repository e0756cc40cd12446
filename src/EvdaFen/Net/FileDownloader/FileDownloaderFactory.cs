/*
 * Builds file downloaders: each factory method makes a downloader subclass through its
 * parameterless constructor, then sets the source URL and either a destination path or a
 * destination stream before returning it. The non-generic overload picks one of two concrete
 * subclasses by a flag and passes the work to the path-based generic overload. Two exception
 * types, one per concrete downloader, carry a message and an optional inner exception.
 */
using System;
using System.IO;

namespace EvdaFen.Net.FileDownloader
{
    public static class FileDownloaderFactory
    {
        public static TFileDownloader Create<TFileDownloader>(string Url, string OutputPath)
            where TFileDownloader : FileDownloader, new()
        {
            TFileDownloader Result = new TFileDownloader();

            Result.Url = Url;
            Result.OutputPath = OutputPath;

            return Result;
        }

        /// <summary>
        /// Only OutputStream is set here, so OutputPath keeps whatever value a new instance starts
        /// with.
        /// </summary>
        public static TFileDownloader Create<TFileDownloader>(string Url, Stream OutputStream)
            where TFileDownloader : FileDownloader, new()
        {
            TFileDownloader Result = new TFileDownloader();

            Result.Url = Url;
            Result.OutputStream = OutputStream;

            return Result;
        }

        public static FileDownloader Create(string Url, string OutputPath, bool AllowWWW = false)
        {
            FileDownloader Result;

            // With AllowWWW left at its default of false, Create(url, path) gives an
            // HTTPRequestFileDownloader, and true gives a WWWFileDownloader.
            if (AllowWWW) Result = Create<WWWFileDownloader>(Url, OutputPath);
            else Result = Create<HTTPRequestFileDownloader>(Url, OutputPath);

            return Result;
        }
    }

    public class HTTPRequestFileDownloaderException : Exception
    {
        public HTTPRequestFileDownloaderException()
        {
        }

        public HTTPRequestFileDownloaderException(string Message)
            : base(Message)
        {
        }

        public HTTPRequestFileDownloaderException(string Message, Exception InnerException)
            : base(Message, InnerException)
        {
        }
    }

    public class WWWFileDownloaderException : Exception
    {
        public WWWFileDownloaderException()
        {
        }

        public WWWFileDownloaderException(string Message)
            : base(Message)
        {
        }

        public WWWFileDownloaderException(string Message, Exception InnerException)
            : base(Message, InnerException)
        {
        }
    }
}
