using System.ComponentModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.Services
{
    /// <summary>
    /// Abstraction layer for accessing logging for automated runs
    /// </summary>
    public interface IAutomatedRunLogger
    {
        /// <summary>
        /// Appends a line of text to the log file
        /// </summary>
        void LogLine([Localizable(false), CanBeNull] string line);
    }
}
