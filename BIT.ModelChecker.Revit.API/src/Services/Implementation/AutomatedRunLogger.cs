using System;
using System.IO;
using JALRANIX.BIT.ModelChecker.API.Services;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.Revit.API.Services.Implementation
{
    /// <summary>
    /// Writes the automated runs' log, one stamped line each, to AutomatedRun.log in the automation
    /// folder.
    /// </summary>
    public class AutomatedRunLogger : IAutomatedRunLogger
    {
        [NotNull] private readonly string _path;

        public AutomatedRunLogger([CanBeNull] string folder = null)
        {
            folder = folder ?? AutomatedRunRepository.DefaultFolder;
            Directory.CreateDirectory(folder);
            _path = Path.Combine(folder, "AutomatedRun.log");
        }

        public void LogLine(string line)
        {
            File.AppendAllText(_path, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {line}{Environment.NewLine}");
        }
    }
}
