/*
 * Backs the report list dialog, which shows a locally imported report run and the AVT report
 * summaries for one model. AVT features need a non-blank model id. With one, the constructor tries
 * a stored login, and any successful login fetches the summaries into AvtSummaries. Opening or
 * importing a summary fetches the full run through FetchReport and passes it out through
 * ShowReport or ImportReport; an import also becomes LocalReportRun. The async void workers wrap
 * their service calls in try blocks that show failures in a message box. The LoadingAvt,
 * AvtLoggedIn and LoadingFeedback values they set decide what the view shows.
 */
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.API.Services;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Services;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
    public class ReportListVM : DialogCloser
    {
        [JetBrains.Annotations.NotNull]
        private readonly IAvtReportService _reportService;

        [JetBrains.Annotations.NotNull]
        private readonly IAvtAuthService _authService;

        /// <summary>
        /// Id of the model whose AVT reports are listed. A null or blank id turns AVT features off
        /// through AllowAvt.
        /// </summary>
        [JetBrains.Annotations.CanBeNull]
        private readonly string _modelId;

        public event ShowReportDelegate ShowReport;
        public event ImportReportDelegate ImportReport;

        [JetBrains.Annotations.CanBeNull]
        private ReportRun _localReportRun;

        [JetBrains.Annotations.CanBeNull]
        public ReportRun LocalReportRun
        {
            get
            {
                return _localReportRun;
            }
            set
            {
                if (_localReportRun == value)
                {
                    return;
                }
                _localReportRun = value;
                OnPropertyChanged("LocalReportRun");
                // HasLocalReport is derived from this property, so its change is raised too.
                OnPropertyChanged("HasLocalReport");
            }
        }

        public bool HasLocalReport { get { return LocalReportRun != null; } }

        [JetBrains.Annotations.NotNull, JetBrains.Annotations.ItemNotNull]
        public ObservableCollection<ReportSummaryItemVM> AvtSummaries { get; }

        private bool _loadingAvt;

        public bool LoadingAvt
        {
            get
            {
                return _loadingAvt;
            }
            set
            {
                if (_loadingAvt == value)
                {
                    return;
                }
                _loadingAvt = value;
                OnPropertyChanged("LoadingAvt");
                // ShowAvtLogin depends on LoadingAvt, so the view is told to read it again.
                OnPropertyChanged("ShowAvtLogin");
            }
        }

        private bool _avtLoggedIn;

        public bool AvtLoggedIn
        {
            get
            {
                return _avtLoggedIn;
            }
            set
            {
                if (_avtLoggedIn == value)
                {
                    return;
                }
                _avtLoggedIn = value;
                OnPropertyChanged("AvtLoggedIn");
                // ShowAvtLogin also depends on this value.
                OnPropertyChanged("ShowAvtLogin");
            }
        }

        public bool AllowAvt
        {
            get
            {
                // A null id or one of whitespace only gives false.
                return !string.IsNullOrWhiteSpace(_modelId);
            }
        }

        public bool ShowAvtLogin
        {
            get
            {
                // Example: AVT allowed, not logged in and not loading gives true. A running load
                // or a completed login hides the login prompt.
                return AllowAvt && !AvtLoggedIn && !LoadingAvt;
            }
        }

        [JetBrains.Annotations.CanBeNull]
        private string _loadingFeedback;

        [JetBrains.Annotations.CanBeNull]
        public string LoadingFeedback
        {
            get
            {
                return _loadingFeedback;
            }
            set
            {
                if (_loadingFeedback == value)
                {
                    return;
                }
                _loadingFeedback = value;
                OnPropertyChanged("LoadingFeedback");
            }
        }

        [JetBrains.Annotations.NotNull]
        public string DialogTitle
        {
            get
            {
                return string.Format(CommonResources.Label_DialogTitleFormat, CommonResources.Application_Title_MC_Short);
            }
        }

        [JetBrains.Annotations.NotNull]
        public ICommand CmdOpenAvt { get; }

        [JetBrains.Annotations.NotNull]
        public ICommand CmdImportAvt { get; }

        [JetBrains.Annotations.NotNull]
        public ICommand CmdRefresh { get; }

        [JetBrains.Annotations.NotNull]
        public ICommand CmdOpenLocal { get; }

        [JetBrains.Annotations.NotNull]
        public ICommand CmdLogin { get; }

        [JetBrains.Annotations.NotNull]
        public ICommand CmdClose { get; }

        public ReportListVM([JetBrains.Annotations.NotNull] IAvtAuthService authService, [JetBrains.Annotations.NotNull] IAvtReportService reportService, [JetBrains.Annotations.CanBeNull] string modelId)
        {
            _authService = authService ?? throw new ArgumentNullException("authService");
            _reportService = reportService ?? throw new ArgumentNullException("reportService");
            _modelId = modelId;

            AvtSummaries = new ObservableCollection<ReportSummaryItemVM>();

            CmdLogin = new RelayCommand(delegate (object parameter)
            {
                Login();
            }, null);
            CmdClose = new RelayCommand(delegate
            {
                SendDialogClose(false);
            });
            CmdOpenAvt = new RelayCommand(delegate (object parameter)
            {
                // Open and import take the clicked row as the command parameter and throw for any
                // other type.
                if (!(parameter is ReportSummaryItemVM reportSummaryItemVM))
                {
                    throw new InvalidOperationException("Parameter was not a ReportSummaryItemVM");
                }
                Open(reportSummaryItemVM);
            });
            CmdImportAvt = new RelayCommand(delegate (object parameter)
            {
                if (!(parameter is ReportSummaryItemVM reportSummaryItemVM))
                {
                    throw new InvalidOperationException("Parameter was not a ReportSummaryItemVM");
                }
                Import(reportSummaryItemVM);
            });

            CmdOpenLocal = new RelayCommand(delegate (object parameter)
            {
                if (!(parameter is ReportRun run))
                {
                    throw new InvalidOperationException("Parameter was not a ReportRun");
                }
                // A run with no active result shows its first file result. With zero file results,
                // ActiveResult stays null.
                if (run.ActiveResult == null && run.FileResults.Count > 0)
                {
                    run.ActiveResult = run.FileResults[0];
                }
                ShowReport?.Invoke(run);
            });

            // Refresh is enabled only while AvtLoggedIn is true.
            CmdRefresh = new RelayCommand(delegate
            {
                this.GetAvtReports();
            }, (object parameter) => AvtLoggedIn);

            // The stored login is tried only when AVT is allowed. It is async void, so the
            // constructor returns before the attempt finishes.
            if (AllowAvt)
            {
                AttemptStoredLogin();
            }
        }

        private async void Login()
        {
            LoadingAvt = true;
            LoadingFeedback = "Attempting to log into AVT...";
            try
            {
                await _authService.Login();
                // GetAvtReports is not awaited. It runs up to its first await, sets LoadingAvt and
                // its fetching message, and returns. It clears LoadingAvt itself when the fetch
                // ends, while the next lines set AvtLoggedIn and clear the feedback text at once.
                GetAvtReports();
                AvtLoggedIn = true;
                LoadingFeedback = string.Empty;
            }
            catch (Exception e)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, "There was an error logging in.", e.Message);
                LoadingAvt = false;
                AvtLoggedIn = false;
                LoadingFeedback = string.Empty;
            }
        }

        private async void AttemptStoredLogin()
        {
            try
            {
                LoadingAvt = true;
                LoadingFeedback = "Checking for stored login...";
                // ConfigureAwait(true) resumes on the captured context, so the property and
                // collection updates that follow run there.
                var loggedIn = await _authService.AttemptStoredLogin().ConfigureAwait(true);
                LoadingAvt = false;
                LoadingFeedback = string.Empty;
                // A missing stored login is not an error. The flags are already cleared, so the
                // login prompt becomes visible.
                if (!loggedIn)
                {
                    return;
                }
                AvtLoggedIn = true;
                GetAvtReports();
            }
            catch (Exception e)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, "There was an error getting stored login.", e.Message);
                LoadingAvt = false;
                AvtLoggedIn = false;
                LoadingFeedback = string.Empty;
            }
        }

        private async void GetAvtReports()
        {
            try
            {
                // A blank model id is thrown into the catch below, so it surfaces as a message
                // box.
                if (string.IsNullOrWhiteSpace(_modelId))
                {
                    throw new InvalidOperationException("Can not get AVT models when model id is empty");
                }
                // The list is cleared before the fetch, so a failed fetch leaves it empty rather
                // than showing old rows.
                AvtSummaries.Clear();
                LoadingAvt = true;
                LoadingFeedback = "Fetching reports from AVT...";
                var models = await _reportService.GetReportSummariesAsync(_modelId).ConfigureAwait(true);
                LoadingAvt = false;
                LoadingFeedback = string.Empty;
                foreach (var summaryItem in models)
                {
                    // Each summary gets its own row view model, so its IsLoading flag can be set
                    // while its report is fetched.
                    AvtSummaries.Add(new ReportSummaryItemVM(summaryItem));
                }
            }
            catch (Exception e)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, "There was an error getting AVT reports.", e.Message);
                LoadingAvt = false;
                LoadingFeedback = string.Empty;
            }
        }

        private async void Open([JetBrains.Annotations.NotNull] ReportSummaryItemVM summary)
        {
            if (summary == null)
            {
                throw new ArgumentNullException("summary");
            }

            try
            {

                // Fetch failures, including a report that is not found, are shown in a message
                // box, and ShowReport is not raised.
                var report = await this.FetchReport(summary).ConfigureAwait(true);

                ShowReport?.Invoke(report);

            }
            catch (Exception e)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, "There was an error opening the report", e.Message);
            }
        }

        private async void Import([JetBrains.Annotations.NotNull] ReportSummaryItemVM summary)
        {
            if (summary == null)
            {
                throw new ArgumentNullException("summary");
            }

            try
            {
                var report = await FetchReport(summary).ConfigureAwait(true);
                // The run goes to ImportReport first and is then kept as LocalReportRun, which
                // also makes HasLocalReport true.
                ImportReport?.Invoke(report);
                LocalReportRun = report;

            }
            catch (Exception e)
            {
                AutodeskMessagebox.Show(CommonResources.Application_Title_MC_Short, "There was an error importing the report", e.Message);
            }
        }

        [JetBrains.Annotations.NotNull, JetBrains.Annotations.ItemNotNull]
        private async Task<ReportRun> FetchReport([JetBrains.Annotations.NotNull] ReportSummaryItemVM summary)
        {
            if (summary == null)
            {
                throw new ArgumentNullException("summary");
            }

            // IsLoading marks this row while its run is fetched.
            summary.IsLoading = true;

            var run = await _reportService.GetReportAsync(summary.ApiSummary.Summary.ReportId).ConfigureAwait(true);
            summary.IsLoading = false;
            // A missing report becomes FileNotFoundException, so Open and Import show it like any
            // other failure.
            if (run == null)
            {
                throw new FileNotFoundException("Report was not found");
            }

            // Same default as CmdOpenLocal: the first file result becomes active when none is set.
            if (run.ActiveResult == null && run.FileResults.Count > 0)
            {
                run.ActiveResult = run.FileResults[0];
            }

            return run;
        }


        /// <summary>
        /// Handlers receive a run whose ActiveResult has been defaulted whenever it has file
        /// results.
        /// </summary>
        public delegate void ShowReportDelegate([JetBrains.Annotations.NotNull] ReportRun run);

        public delegate void ImportReportDelegate([JetBrains.Annotations.NotNull] ReportRun run);

    }
}
