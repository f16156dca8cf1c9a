/*
 * Declares how to get the extensible storage manager for a document and software title, and how to
 * force it to be rebuilt.
 */
using JALRANIX.BIT.Common.API.Enums;
using Autodesk.Revit.DB;

namespace BIT.Common.RevitAPI.Services
{
    public interface IXSManagerRepository
    {
        XSManager GetXSManager(Document doc, SoftwareTitles software);
        XSManager ForceRecreateManager(Document doc, SoftwareTitles software);
    }
}
