/*
 * Read-only contract for public database visibility, local database folder and application code.
 */
namespace JALRANIX.BIT.Common.API.Services
{
    public interface ISettings
    {
        bool ShowPublicDbs { get; }
        string LocalDbFolder { get; }
        string ApplicationCode { get; }
    }
}
