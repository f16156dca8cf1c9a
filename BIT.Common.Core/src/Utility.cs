using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

namespace JALRANIX.BIT.Common.Core
{
    public static class Utility
    {
        /// <summary>
        /// Adds the user's UI language to a web address that has no arguments yet.
        /// </summary>
        public static string AddLanguageArgument([Localizable(false)] string baseUrl)
        {
            if (!baseUrl.StartsWith("http", StringComparison.CurrentCultureIgnoreCase) || baseUrl.Contains("?")) return baseUrl;

            return baseUrl + "?l=" + CultureInfo.CurrentUICulture.Name;
        }

        /// <summary>
        /// Opens the address in the browser, with the UI language added; false when it can't be
        /// opened.
        /// </summary>
        public static bool TryNavigateToLink(string url)
        {
            try
            {
                Process.Start(AddLanguageArgument(url));
                return true;
            }
            catch (Exception ex)
            {
                API.ServiceContainer.CommonLogger.AddLine($"Could not open {url}: {ex.Message}", true);
                return false;
            }
        }
    }
}
