using System;
using System.Collections.Generic;

namespace JALRANIX.BIT.StandardizedData.Core.Services.Implementation
{
    using JALRANIX.BIT.Common.API.Localization;
    using JALRANIX.BIT.Common.Core;
    using JALRANIX.BIT.StandardizedData.Core.UI;
    using JALRANIX.BIT.StandardizedData.Core.ViewModel;
    using API.Services;
    using JALRANIX.BIT.ClassificationManager.API.Services;
    using DataModel;

    /// <summary>
    /// Service for notifying user about information
    /// </summary>
    public class NotifyService : INotifyService
    {
        /// <summary>
        /// Public Method ShowMessageWithDescription.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="primaryMessage">The primary message.</param>
        /// <param name="secondaryMessage">The secondary message.</param>
        public void ShowMessageWithDescription(string title, string primaryMessage, string secondaryMessage)
        {
            // The dialog has a single OK button, which is also the default result.
            AutodeskMessagebox.Show(title, primaryMessage, secondaryMessage,
                AutodeskMessagebox.AutodeskMessageboxImages.None, null, AutodeskMessagebox.AutodeskMessageboxResults.OK,
                AutodeskMessagebox.AutodeskMessageboxResults.OK);
        }

        /// <summary>
        /// Public Method ShowMessageWithDescription.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="primaryMessage">The primary message.</param>
        /// <param name="secondaryMessage">The secondary message.</param>
        /// <param name="image">The image.</param>
        public void ShowMessageWithDescription(string title, string primaryMessage, string secondaryMessage, AutodeskMessagebox.AutodeskMessageboxImages image)
        {
            // Same as the overload above, but with a caller-chosen image.
            AutodeskMessagebox.Show(title, primaryMessage, secondaryMessage,
                image, null, AutodeskMessagebox.AutodeskMessageboxResults.OK,
                AutodeskMessagebox.AutodeskMessageboxResults.OK);
        }

        /// <summary>
        /// Shows given errors in a <see cref="Wnd_Errors"/> window.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="errors"></param>
        public void ShowErrors(string message, List<Exception> errors)
        {
            // The error window is shown modally, so this call blocks until the user closes it.
            var vm = new ErrorVM(message, errors);
            var window = new Wnd_Errors(vm);
            window.ShowDialog();
        }
    }
}
