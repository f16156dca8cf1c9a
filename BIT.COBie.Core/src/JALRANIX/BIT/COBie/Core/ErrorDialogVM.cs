/*
 * Carries a description, an observable list of error messages and a resource-built title for an
 * error dialog to display.
 */
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using System.Collections.ObjectModel;

namespace JALRANIX.BIT.COBie.Core
{
    public class ErrorDialogVM : NotifyBase
    {
        public string Description { get; set; }

        public ObservableCollection<string> Errors { get; }

        /// <summary>
        /// Gets name for dialog title
        /// </summary>
        public string DialogTitle
        {
            get
            {
                // Computed on each read by placing the short application title into the localized
                // title format.
                return string.Format( CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_CE_Short );
            }
        }

        public ErrorDialogVM()
        {
            // Errors has no setter, so this list is the one callers fill.
            Errors = new ObservableCollection<string>();
        }
    }
}
