/*
 * Loads one INI file, chosen by a two-letter application code, into memory once at construction
 * and answers setting queries from that list. The constructor maps the code to a file name and
 * looks for that file next to the assembly containing SetupData. If the file is absent, it keeps
 * an empty list. Both property getters go through GetSetting, which searches the cached list on
 * every call.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using DORRENO.Common.TextTools;

namespace JALRANIX.BIT.Common.API.Services.Implementation
{
    public class SetupData : ISettings
    {
        private readonly System.Collections.Generic.List<Setting> _allSettings;

        public bool ShowPublicDbs
        {
            get
            {
                var val = GetSetting("Defaults", "ShowPublicDbs");
                // Defaults to true when the value is missing, empty or unparseable, so "False"
                // gives false and "abc" gives true.
                return (string.IsNullOrEmpty(val) || !bool.TryParse(val, out var res)) || res;
            }
        }

        public string LocalDbFolder
        {
            get { return GetSetting("Defaults", "LocalDbFolder"); }
        }

        public string ApplicationCode { get; }

        public SetupData([Localizable(false)] string applicationCode)
        {
            this.ApplicationCode = applicationCode ?? throw new ArgumentNullException(nameof(applicationCode));
            string fileToRead;
            switch (this.ApplicationCode)
            {
                case "CM":
                    fileToRead = "ClassificationManager.ini";
                    break;
                case "CE":
                    fileToRead = "COBieExtension.ini";
                    break;
                case "MC":
                    fileToRead = "ModelChecker.ini";
                    break;
                case "ED":
                    fileToRead = "EquipmentData.ini";
                    break;
                case "SD":
                    fileToRead = "SpatialData.ini";
                    break;
                default:
                    throw new ArgumentException($"Application code {this.ApplicationCode} is not supported");
            }

            var currDir = Path.GetDirectoryName(typeof(SetupData).Assembly.Location)
                          ?? throw new InvalidOperationException("Failed to get executing path");
            var iniFile = Path.Combine(currDir, fileToRead);
            // A missing file is not an error, and every setting then reads as an empty string.
            this._allSettings = File.Exists(iniFile) ? IniManager.ReadAllSettings(iniFile) : new System.Collections.Generic.List<Setting>();
        }

        private string GetSetting([Localizable(false)] string sectName, [Localizable(false)] string paramName)
        {
            // Section and parameter must match exactly (ordinal, case-sensitive), and the first
            // match wins when duplicates exist.
            var found = this._allSettings.FirstOrDefault(x => x.Section == sectName && x.Parameter == paramName);
            return found != null ? found.Value : string.Empty;
        }
    }
}
