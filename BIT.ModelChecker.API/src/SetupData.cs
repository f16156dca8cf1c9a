/*
 * Loads setup values once from a ModelChecker.ini file beside this assembly and exposes them as
 * properties, each looking up a section and parameter pair and falling back to a built-in default
 * when the value is missing or unparsable. The constructor fills the shared settings list, and
 * every property reads it through GetSetting, which yields an empty string for absent keys.
 * DefaultCheckSet builds its path on TemplateFolder, so it inherits that property's fallback
 * folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JALRANIX.BIT.ModelChecker.API.Localization;
using DORRENO.Common.TextTools;

namespace JALRANIX.BIT.ModelChecker.API
{
    /// <summary>
    /// Helper class providing access to setup-time values which define the behavior of Model Checker instances.
    /// </summary>
    public class SetupData
    {
        /// <summary>
        /// Filled once in the constructor and never null, because every failure path assigns an
        /// empty list.
        /// </summary>
        private readonly List<Setting> _allSettings;

        [Description("The full product name, must match the product name as it appears in the application data folder structure.")]
        public string ProductName => GetSetting(MCResources.Ini_SectionName_Configuration, MCResources.Ini_SettingName_ProductName);

        [Description("The product description displayed in the show configuration dialog.")]
        public string Description => GetSetting(MCResources.Ini_SectionName_Configuration, MCResources.Ini_SettingName_Description);
        
        [Description("Whether or not the sample PAT are shown.")]
        public bool ShowSampleTemplates 
        { 
            get 
            {
                var setting = GetSetting(MCResources.Ini_SectionName_Defaults, MCResources.Ini_SettingName_ShowSampleTemplates);
                // Missing, empty or non-boolean text falls through to true, so samples are shown
                // unless the setting parses as false.
                if (!string.IsNullOrEmpty(setting) && bool.TryParse(setting, out bool value))
                {
                    return value;
                }
                return true;
            }
        }

        [Description("The path to the folder containing product test templates.")]
        public string TemplateFolder 
        { 
            get
            {
                var setting = GetSetting(MCResources.Ini_SectionName_Defaults, MCResources.Ini_SettingName_TemplateFolder);
                if (!string.IsNullOrEmpty(setting))
                {
                    return setting;
                }
                // With no configured folder, templates default to a fixed subfolder of the user's
                // Personal folder.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Model Checker Templates");
            }
        }

        [Description("The URL of the product help index.")]
        public string HelpFile 
        { 
            get
            {
                var setting = GetSetting(MCResources.Ini_SectionName_Defaults, MCResources.Ini_SettingName_HelpIndex);
                if (string.IsNullOrEmpty(setting))
                    return Utility.AddLanguageArgument("https://knowledge.vendor.example/community/collection/model-checker-for-revit");
                return setting;
            }
        }

        [Description("The path to the file containing the default test template. If specified, it will automatically be loaded when model check panel is displayed.")]
        public string DefaultCheckSet 
        {
            get
            {
                var fileName = GetSetting(MCResources.Ini_SectionName_Defaults, MCResources.Ini_SettingName_DefaultConfig);
                // An empty file name makes Path.Combine return TemplateFolder itself, which
                // File.Exists reports as false, giving an empty result; an absolute file name
                // replaces the folder entirely.
                var defaultCheckSetFileName = Path.Combine(TemplateFolder, fileName);
                if (!File.Exists(defaultCheckSetFileName))
                {
                    return string.Empty;
                }
                return defaultCheckSetFileName;
            }
        }
        
        /// <summary>
        /// Flag indicating whether the Show Configuration dialog is to be shown when the app is loaded.
        /// </summary>
        [Description("Whether or not the Configuration dialog is shown when the panel is displayed.")]
        public bool ShowConfigurator 
        {
            get
            {
                // The key is a literal here rather than a resource entry, and an empty or absent
                // value fails TryParse, so the dialog is shown by default.
                if (!bool.TryParse(GetSetting(MCResources.Ini_SectionName_Configuration, "ShowConfigurator"), out var result))
                {
                    return true;
                }
                else
                {
                    return result;
                }
            }
        }


        internal SetupData()
        {
            try
            {
                // The INI file is looked up in the directory containing this assembly, not the
                // process working directory.
                var path = Path.GetDirectoryName(typeof(SetupData).Assembly.Location);
                if (path == null)
                {
                    throw new InvalidOperationException("Could not get executing location when setting up SetupData");
                }

                var installIniPath = Path.Combine(path, "ModelChecker.ini");
                // A missing file leaves the list empty, so every property returns its fallback.
                _allSettings = File.Exists(installIniPath) ? IniManager.ReadAllSettings(installIniPath) : [];
            }
            catch
            {
                // Any exception while reading is swallowed with the same effect as a missing file.
                _allSettings = [];
            }
        }

        [Localizable(false)]
        private string GetSetting(
            [Localizable(false)] string sectName,
            [Localizable(false)] string paramName)
        {
            // Section and parameter must match exactly with case-sensitive comparison; if a pair
            // appears twice, the first entry read wins.
            var setting = _allSettings.FirstOrDefault(x => x.Section == sectName && x.Parameter == paramName);
            if (setting != null)
            {
                return setting.Value;
            }
            // Absent settings give an empty string rather than null, which the properties rely on
            // in their IsNullOrEmpty and TryParse checks.
            return string.Empty;
        }
    }
}
