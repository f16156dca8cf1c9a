using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ClassificationManager.Core
{
    /// <summary>
    /// View model of the errors window: the message above the list of errors found while loading.
    /// </summary>
    public class ErrorVM : NotifyBase
    {
        /// <summary>
        /// Built from the resources on every read.
        /// </summary>
        public string DialogTitle => string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_CM_Short);

        [NotNull]
        public string DisplayMessage { get; }

        [NotNull]
        [ItemNotNull]
        public ObservableCollection<Exception> Exceptions { get; }

        public ErrorVM([NotNull] string message, [NotNull] [ItemNotNull] IEnumerable<Exception> errors)
        {
            // Null arguments throw here, so the NotNull promises hold.
            DisplayMessage = message ?? throw new ArgumentNullException(nameof(message));
            // The errors are copied; later changes to the source are not seen.
            Exceptions = new ObservableCollection<Exception>(errors ?? throw new ArgumentNullException(nameof(errors)));
        }
    }
}
