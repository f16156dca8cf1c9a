/*
 * Downloads a URL to a local path with a WebClient that is disposed after each call; download
 * errors pass to the caller.
 */
using System.Net;
using JALRANIX.BIT.ClassificationManager.API.Services;

namespace JALRANIX.BIT.StandardizedData.API.Services.Implementation
{
    public class FileDownloader : IFileDownloader
    {
        public void DownloadFile(string url, string targetPath)
        {
            using (WebClient webClient = new WebClient())
            {
                webClient.DownloadFile(url, targetPath);
            }
        }
    }
}
