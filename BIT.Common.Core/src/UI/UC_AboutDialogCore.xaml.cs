/*
 * Code-behind for the about content that opens each clicked hyperlink in an external process, with
 * a language argument added to the address first.
 */
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;
using JALRANIX.BIT.Common.API.Localization;

namespace JALRANIX.BIT.Common.Core.UI
{
    public partial class UC_AboutDialogCore : UserControl
    {
        public UC_AboutDialogCore()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(Utility.AddLanguageArgument(e.Uri.AbsoluteUri));
            }
            catch
            {
                // Any failure to start the process is caught and shown in an error box that
                // includes the failing address.
                AutodeskMessagebox.Show(CommonResources.Application_ToolsetName, CommonResources.Warning_SiteOpeningError, e.Uri.AbsoluteUri, AutodeskMessagebox.AutodeskMessageboxImages.Error);
            }
        }
    }
}
