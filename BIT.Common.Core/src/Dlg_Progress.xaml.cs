using System.Windows.Threading;

namespace JALRANIX.BIT.Common.Core
{
    /// <summary>
    /// A window that shows the progress of a long task: a percentage and the current step.
    /// </summary>
    public partial class Dlg_Progress
    {
        public Dlg_Progress(string title)
        {
            InitializeComponent();
            Title = title;
        }

        /// <summary>
        /// Shows the percentage (0 to 100) and the step. Invoke waits until the UI thread has applied
        /// both; Background priority lets pending layout and render work run first, so the window
        /// repaints while its caller keeps the UI thread busy.
        /// </summary>
        public void UpdateProgress(double percent, string step)
        {
            Dispatcher.Invoke(() =>
            {
                PbMain.Value = percent;
                TbStep.Text = step;
            }, DispatcherPriority.Background);
        }
    }
}
