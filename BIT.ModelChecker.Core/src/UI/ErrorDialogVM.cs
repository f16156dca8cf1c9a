/*
 * Backs the error dialog. It copies the given exceptions into a new list once and builds the
 * dialog title from the short application title. A null sequence throws ArgumentNullException.
 */
using JALRANIX.BIT.Common.API.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
    public class ErrorDialogVM
    {
        [JetBrains.Annotations.NotNull, JetBrains.Annotations.ItemNotNull]
        public List<Exception> Errors { get; }

        public string DialogTitle
        {
            get
            {
                return string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_MC_Short);
            }
        }

        public ErrorDialogVM([JetBrains.Annotations.NotNull, JetBrains.Annotations.ItemNotNull] IEnumerable<Exception> errors)
        {
            if (errors == null)
            {
                throw new ArgumentNullException("errors");
            }
            Errors = errors.ToList();
        }
    }
}
