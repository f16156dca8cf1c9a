using System;
using System.Collections.ObjectModel;
using JALRANIX.BIT.Common.API;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    /// <summary>
    /// One run of a check set: the results of each file it ran on, and the file shown.
    /// </summary>
    public class ReportRun : NotifyBase
    {
        private FileReport _activeResult;

        public ReportRun([NotNull] CheckSet checkSet, DateTime runDate)
        {
            CheckSet = checkSet ?? throw new ArgumentNullException(nameof(checkSet));
            RunDate = runDate;
            FileResults = new ObservableCollection<FileReport>();
        }

        [NotNull]
        public CheckSet CheckSet { get; }

        public DateTime RunDate { get; }

        [NotNull, ItemNotNull]
        public ObservableCollection<FileReport> FileResults { get; }

        /// <summary>The file report shown; null until one is picked.</summary>
        [CanBeNull]
        public FileReport ActiveResult
        {
            get => _activeResult;
            set
            {
                if (_activeResult == value)
                {
                    return;
                }

                _activeResult = value;
                OnPropertyChanged();
            }
        }
    }
}
