using System;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.API.Services.Implementation;
using PublicServer;

namespace BIT.Tests
{
    /// <summary>
    /// A temporary folder served by the public server stand-in, with the settings in it pointing at
    /// its list; the settings service is put back on dispose.
    /// </summary>
    public sealed class PublicSite : IDisposable
    {
        private readonly ISettingsService _before = ServiceContainer.SettingService;

        public TempFolder Temp { get; } = new TempFolder();
        public FileServer Server { get; }
        public SettingsService Settings { get; }

        public PublicSite()
        {
            Server = new FileServer(Temp.Path);
            Settings = new SettingsService(Temp.File("Settings.json"));
            var settings = Settings.GetSettings();
            settings.PublicConfigurationsUrl = Server.BaseUrl + "configurations.json";
            Settings.SaveSettings(settings);
            ServiceContainer.SettingService = Settings;
        }

        public void Dispose()
        {
            ServiceContainer.SettingService = _before;
            Server.Dispose();
            Temp.Dispose();
        }
    }
}
