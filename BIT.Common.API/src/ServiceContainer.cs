using System;
using System.IO;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.API.Services.Implementation;

namespace JALRANIX.BIT.Common.API
{
    /// <summary>
    /// The services that all tools share. The logger and the settings service are made on first
    /// use; the unit converter is set by the Revit side.
    /// </summary>
    public static class ServiceContainer
    {
        private static Logger.ILogger _commonLogger;
        private static ISettingsService _settingService;

        public static Logger.ILogger CommonLogger
        {
            get => _commonLogger ?? (_commonLogger = new Logger.Logger(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "JALRANIX", "BIT"), "BITLog", "BIT"));
            set => _commonLogger = value;
        }

        public static ISettingsService SettingService
        {
            get => _settingService ?? (_settingService = new SettingsService());
            set => _settingService = value;
        }

        public static IUnitConverter UnitConverter { get; set; }
    }
}
