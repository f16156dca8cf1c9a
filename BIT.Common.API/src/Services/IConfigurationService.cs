using System.Threading.Tasks;
using JALRANIX.BIT.Common.API.DataModel;

namespace JALRANIX.BIT.Common.API.Services
{
    /// <summary>
    /// Lists the configurations that a source offers for one tool.
    /// </summary>
    public interface IConfigurationService
    {
        /// <summary>
        /// Gets the configurations of the tool with the given application code. A failure is
        /// reported in the result, not thrown.
        /// </summary>
        Task<RetrievalResult> GetConfigs(string applicationCode);
    }
}
