namespace EvdaFen.Net.FileDownloader
{
    /// <summary>
    /// A FileDownloader over the engine's WWW.
    /// </summary>
    public class WWWFileDownloader : FileDownloader
    {
    }
}
