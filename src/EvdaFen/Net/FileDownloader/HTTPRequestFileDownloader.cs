namespace EvdaFen.Net.FileDownloader
{
    /// <summary>
    /// A FileDownloader over HttpRequest.
    /// </summary>
    public class HTTPRequestFileDownloader : FileDownloader
    {
    }
}
