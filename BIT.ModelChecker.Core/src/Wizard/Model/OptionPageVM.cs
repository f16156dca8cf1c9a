using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace JALRANIX.BIT.ModelChecker.Core.Wizard
{
    /// <summary>
    /// One page of the wizard. Continuing raises Continue with the page to go to and what to hand on;
    /// WizardVM records the filters the page adds in AddedFilters. Swipe slides the page one width
    /// in or out through its Margin and raises TransitionComplete when it is there.
    /// </summary>
    public class OptionPageVM : NotifyBase
    {
        public delegate void ContinueDelegate(OptionPageVM sender, string nextPageId, object continueArgs);

        public delegate void TransitionCompleteDelegate(OptionPageVM sender);

        private const int SwipeSteps = 10;
        private const double SwipeStepMs = 20;

        private double _fullWidth;
        private Thickness _margin;
        private Timer _swipeTimer;

        public event ContinueDelegate Continue;

        public event TransitionCompleteDelegate TransitionComplete;

        public string PageId { get; set; }

        /// <summary>The page that continuing leads to, where the page has no options of its own.</summary>
        public string NextPageId { get; set; }

        /// <summary>The filters that WizardVM added to the check when this page was continued.</summary>
        public List<Filter> AddedFilters { get; } = new List<Filter>();

        public double FullWidth
        {
            get => _fullWidth;
            set
            {
                _fullWidth = value;
                OnPropertyChanged();
            }
        }

        public Thickness Margin
        {
            get => _margin;
            set
            {
                _margin = value;
                OnPropertyChanged();
            }
        }

        public virtual bool CanContinue => true;

        public ICommand ContinueCommand => new RelayCommand(_ => CompletePage(), _ => CanContinue);

        public virtual void CompletePage()
        {
            RaiseContinue(NextPageId, null);
        }

        /// <summary>
        /// Slides the page: an outgoing page leaves one width to the left (forward) or right (back),
        /// an incoming page comes to rest at its place.
        /// </summary>
        public void Swipe(bool isOutgoing, bool forward)
        {
            var from = Margin.Left;
            var to = isOutgoing ? (forward ? -FullWidth : FullWidth) : 0d;
            var step = 0;

            _swipeTimer?.Dispose();
            var timer = _swipeTimer = new Timer(SwipeStepMs) { AutoReset = true };
            timer.Elapsed += (s, e) =>
            {
                lock (timer)
                {
                    if (step >= SwipeSteps) return;
                    step++;
                    var left = from + (to - from) * step / SwipeSteps;
                    Margin = new Thickness(left, 0, -left, 0);
                    if (step < SwipeSteps) return;
                    timer.Stop();
                }
                TransitionComplete?.Invoke(this);
            };
            timer.Start();
        }

        protected void RaiseContinue(string nextPageId, object continueArgs)
        {
            Continue?.Invoke(this, nextPageId, continueArgs);
        }

        /// <summary>A page whose value the check's user fills in later goes to the USER DEFINED page first.</summary>
        protected void CompleteOrDefine(bool userDefined)
        {
            if (userDefined)
                RaiseContinue("USER DEFINED", this);
            else
                RaiseContinue(NextPageId, null);
        }
    }
}
