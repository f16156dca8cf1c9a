/*
 * Shows the progress of a run in a window with two progress bars and two text blocks, and lets any
 * thread update them. The constructor binds four delegates to the SetValue methods of those
 * controls, and UpdateProgress passes each value through the window's Dispatcher at Background
 * priority.
 */
using System;
using System.Windows.Threading;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
    /// <summary>
    /// Interaction logic for Dlg_Progress.xaml
    /// </summary>
    public partial class Dlg_Progress : System.Windows.Window
    {
        //update progress bar
        private readonly UpdateProgressBarDelegate _updatePb;
        private delegate void UpdateProgressBarDelegate(System.Windows.DependencyProperty dp, Object value);

        //update current step
        private readonly UpdateCurrentStepDelegate _updateCs;
        private delegate void UpdateCurrentStepDelegate(System.Windows.DependencyProperty dp, Object value);

        //update overall progress bar
        private readonly UpdateProgressBarOverallDelegate _updatePbOverall;
        private delegate void UpdateProgressBarOverallDelegate(System.Windows.DependencyProperty dp, Object value);

        //update current file
        private readonly UpdateCurrentFileDelegate _updateCf;
        private delegate void UpdateCurrentFileDelegate(System.Windows.DependencyProperty dp, Object value);

        public Dlg_Progress()
        {
            InitializeComponent();

            // Each delegate wraps a control's SetValue, so Dispatcher.Invoke can call it with a
            // dependency property and a value as arguments.
            _updatePb = PbMain.SetValue;

            _updateCs = TBlCurrentStep.SetValue;

            _updatePbOverall = PbOverall.SetValue;

            _updateCf = TblCurrentFile.SetValue;


            //set title
            this.Title = string.Format(Common.API.Localization.CommonResources.Label_DialogTitleFormat,
                Common.API.Localization.CommonResources.Application_Title_MC_Short);
        }

        #region Events

        /// <summary>
        /// Whenever progress is updated thru API, update progress
        /// </summary>
        public void UpdateProgress(double stepPct, string curStep, double filePct = -1, string curFile = "")
        {
            // Dispatcher.Invoke blocks the calling thread until the value is set, and Background
            // priority runs below input and rendering. No clamping happens here, so stepPct goes
            // to PbMain exactly as given.
            this.Dispatcher?.Invoke(_updatePb, DispatcherPriority.Background, 
                System.Windows.Controls.Primitives.RangeBase.ValueProperty, stepPct);

            this.Dispatcher?.Invoke(_updateCs, DispatcherPriority.Background, 
                System.Windows.Controls.TextBlock.TextProperty, curStep);

            // -1, the default, leaves the overall bar as it is. Any other value, such as 0 or 40,
            // is written to PbOverall.
            if (filePct != -1)
            {
                this.Dispatcher?.Invoke(_updatePbOverall, DispatcherPriority.Background,
                    System.Windows.Controls.Primitives.RangeBase.ValueProperty, filePct);
            }

            // An empty curFile keeps the previous file text, so this method cannot clear the file
            // name.
            if (curFile != "")
            {
                this.Dispatcher?.Invoke(_updateCf, DispatcherPriority.Background, 
                    System.Windows.Controls.TextBlock.TextProperty, curFile);
            }
        }

        #endregion
    }
}
