/*
 * Wraps one AVT report summary as a row of the report list and adds an IsLoading flag. FetchReport
 * sets that flag while it fetches the row's full run. The flag raises a notification only when its
 * value changes.
 */
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.ModelChecker.API.Avt;
using System;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
    public class ReportSummaryItemVM : NotifyBase
    {
        [JetBrains.Annotations.NotNull]
        public ItemReportSummaryDto ApiSummary { get; }

        public ReportSummaryItemVM([JetBrains.Annotations.NotNull] ItemReportSummaryDto apiSummary)
        {
            ApiSummary = apiSummary ?? throw new ArgumentNullException("apiSummary");
        }

        private bool _loading;

        public bool IsLoading
        {
            get
            {
                return _loading;
            }
            set
            {
                if (_loading == value)
                {
                    return;
                }
                _loading = value;
                OnPropertyChanged("IsLoading");
            }
        }

    }
}
