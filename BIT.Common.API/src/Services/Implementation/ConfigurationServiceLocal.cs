/*
 * Scans the given folders on a thread-pool task for XML files and asks the info service to read
 * each file as a configuration. Folders that don't exist are skipped. A file that fails to read is
 * logged and left out, while the other configurations are still returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JALRANIX.BIT.Common.API.DataModel;

namespace JALRANIX.BIT.Common.API.Services.Implementation
{
    /// <summary>
    /// Lists the configuration files in the company folders of a tool.
    /// </summary>
    public class ConfigurationServiceLocal : IConfigurationService
    {
        private readonly IEnumerable<string> _folders;
        private readonly IConfigInfoService _infoService;

        /// <summary>
        /// Both arguments are required. The folders sequence is enumerated again on each call, so a
        /// lazy sequence is re-evaluated every time.
        /// </summary>
        public ConfigurationServiceLocal(IEnumerable<string> folders, IConfigInfoService infoService)
        {
            _folders = folders ?? throw new ArgumentNullException(nameof(folders));
            _infoService = infoService ?? throw new ArgumentNullException(nameof(infoService));
        }

        public Task<RetrievalResult> GetConfigs(string applicationCode)
        {
            return Task.Run(() =>
            {
                try
                {
                    var configs = new List<Configuration>();
                    // The Exists check skips missing folders. A folder removed between the check
                    // and GetFiles throws, and the outer catch then fails the whole call.
                    foreach (var folder in _folders.Where(Directory.Exists))
                    {
                        // Only the top level of each folder is searched, not its subfolders.
                        foreach (var file in Directory.GetFiles(folder, "*.xml"))
                        {
                            // A file that is no configuration of this tool is left out of the list.
                            try
                            {
                                configs.Add(_infoService.GetConfigurationFromFile(file));
                            }
                            catch (Exception ex)
                            {
                                ServiceContainer.CommonLogger.AddLine($"Skipped {file}: {ex.Message}", true);
                            }
                        }
                    }

                    return new RetrievalResult { ResultContent = configs };
                }
                catch (Exception ex)
                {
                    // This failure is not logged, and any configurations collected before it are
                    // discarded.
                    return new RetrievalResult { HasError = true, ErrorMessage = ex.Message, ResultContent = new List<Configuration>() };
                }
            });
        }
    }
}
