/*
 * Declares an exporter that runs from an export model, reports progress through an event and hands
 * back an error message string through an out parameter.
 */
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.API.Services
{
    /// <summary>
    /// Handlers receive a progress percentage together with a message describing the current step.
    /// </summary>
    public delegate void ExportProgressChangedDelegate(double progressPercent, string progressMessage);
    public interface ICobieExporter
    {
        event ExportProgressChangedDelegate ExportProgressChanged;

        void Export(ExportModel model, out string errorMessage);
    }
}
