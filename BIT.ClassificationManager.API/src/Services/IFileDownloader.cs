/*
 * Contract for downloading a file from a URL to a target path.
 */
namespace JALRANIX.BIT.ClassificationManager.API.Services
{
   public interface IFileDownloader
   {
	   void DownloadFile(string url, string targetPath);
   }
}
