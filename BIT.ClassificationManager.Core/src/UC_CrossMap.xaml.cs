/*
 * Shows a cross-map view for a ValueEntry and raises Close either when its close button is clicked
 * or one second after the entry's ShowApplied turns false, so the host can react. The delayed path
 * runs on a timer thread and is moved back to the UI thread before Close fires.
 */
using System.Windows;
using System.Windows.Controls;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JALRANIX.BIT.Common.Core;
using JetBrains.Annotations;
using Timer = System.Timers.Timer;

namespace JALRANIX.BIT.ClassificationManager.Core
{
    /// <summary>
    ///     Interaction logic for UC_CrossMap.xaml
    /// </summary>
    // ReSharper disable once UnusedType.Global
    public partial class UC_CrossMap
    {
        #region Delegates

        public delegate void CloseDelegate();

        #endregion

        #region Events

        public event CloseDelegate Close;

        #endregion
        #region Constructors

        public UC_CrossMap()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        private void BtnClose_Click([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            Close?.Invoke();
        }

        private void UC_CrossMap_OnDataContextChanged([NotNull] object sender, [NotNull] DependencyPropertyChangedEventArgs e)
        {
            var entry = DataContext as ValueEntry;
            if (entry is null)
            {
                return;
            }

            entry.PropertyChanged += (o, args) =>
            {
                // Only a change of ShowApplied to false starts the countdown; setting it to true
                // or changing any other property does nothing.
                if (args.PropertyName != nameof(ValueEntry.ShowApplied) || entry.ShowApplied) { return; }

                //We now have an expired crossmap

                var timer = new Timer(1000);

                void Elapsed(object sender1, System.Timers.ElapsedEventArgs eventArgs)
                {
                    // Each qualifying change creates its own timer, which is stopped and disposed
                    // here so it fires only once.
                    if (!(sender1 is Timer timer1)) { return; }

                    //Stop the timer
                    timer1.Stop();
                    timer1.Dispose();

                    // Elapsed runs on a thread-pool thread, so Invoke moves the Close call onto
                    // the control's UI thread.
                    Dispatcher.Invoke(delegate { Close?.Invoke(); });
                }

                timer.Elapsed += Elapsed;
                timer.Start();
            };
        }

        #endregion
    }
}
