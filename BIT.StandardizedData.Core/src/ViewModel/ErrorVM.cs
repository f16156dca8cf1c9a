using System;
using System.Collections.Generic;

using System.Collections.ObjectModel;

namespace JALRANIX.BIT.StandardizedData.Core.ViewModel
{
    using JALRANIX.BIT.Common.API;
    using JALRANIX.BIT.Common.API.Localization;
    using JetBrains.Annotations;

    /// <summary>
    /// View model of error log
    /// </summary>
    public class ErrorVM : NotifyBase
    {
        private string _displayMessage;

        /// <summary>
        /// List of exceptions
        /// </summary>
        [NotNull]
        [ItemNotNull]
        public ObservableCollection<Exception> Exceptions { get; }

        /// <summary>
        /// Gets the text for the title-bar of the window.
        /// </summary>
        public string DialogTitle => string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_StD_Short);

        /// <summary>
        /// The message displayed at bottom of error list.
        /// </summary>
        public string DisplayMessage
        {
            get => _displayMessage;
            set
            {
                // Setting the same text raises no change notification.
                if (_displayMessage == value)
                {
                    return;
                }

                _displayMessage = value;
                OnPropertyChanged("DisplayMessage");
            }
        }
        /// <summary>
        /// Called when create a new error log.
        /// </summary>
        /// <param name="message">The message as <see cref="string"/>.</param>
        /// <param name="errors">The errors as <see cref="IEnumerable{Exception}"/>.</param>
        public ErrorVM([NotNull] string message, [NotNull] [ItemNotNull] IEnumerable<Exception> errors)
        {
            if (errors == null)
            {
                throw new ArgumentNullException(nameof(errors));
            }
            // Errors are checked before the message so a null list is reported first even when
            // both are null.
            DisplayMessage = message ?? throw new ArgumentNullException(nameof(message));
            // The errors are copied into a new collection, so later changes to the caller's
            // sequence are not shown.
            Exceptions = new ObservableCollection<Exception>(errors);
        }
    }
}
