/*
 * Hosts a wizard view model in a WPF user control. It wires four routed commands (cancel, back,
 * start over, finish) to WizardVM methods and decides when each is enabled from the current page.
 * It listens to the view model's ForceCommandRequery event so that WPF re-evaluates that
 * availability. It also passes measured widths on to the page view models.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JALRANIX.BIT.ModelChecker.Core.Wizard {
    ///  <summary>
    ///  Interaction logic for UC_Wizard.xaml
    ///  </summary>
    public partial class UC_Wizard : UserControl {
        public UC_Wizard() {
            this.InitializeComponent();
            // Each binding pairs a command with its execute and can-execute handlers, so buttons
            // using these commands route to this control.
            _ = this.CommandBindings.Add(new CommandBinding(this._cmdCancel, this.exec_Cancel, this.avail_Cancel));
            _ = this.CommandBindings.Add(new CommandBinding(this._cmdBack, this.exec_Back, this.avail_Back));
            _ = this.CommandBindings.Add(new CommandBinding(this._cmdStartOver, this.exec_StartOver, this.avail_StartOver));
            _ = this.CommandBindings.Add(new CommandBinding(this._cmdFinish, this.exec_Finish, this.avail_Finish));
            this.BtnGoBack.Command = this._cmdBack;
            this.BtnStartOver.Command = this._cmdStartOver;
            this.BtnFinish.Command = this._cmdFinish;
            this.DataContextChanged += this.UC_Wizard_DataContextChanged;
        }

        private void UC_Wizard_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // Detaching from the replaced view model stops it from calling back into this control
            // after the swap.
            if (e.OldValue is WizardVM oldVM)
                oldVM.ForceCommandRequery -= this.UC_Wizard_ForceCommandRequery;

            if (e.NewValue is WizardVM newVM)
                newVM.ForceCommandRequery += this.UC_Wizard_ForceCommandRequery;

            // Gives the newly attached wizard's current page the control's width right away,
            // provided layout has already given it one.
            this.PushSizeTo();
        }
        private void UC_Wizard_ForceCommandRequery(WizardVM sender) {
            // Invoke runs the requery on the control's dispatcher thread, so the view model may
            // raise the event from any thread.
            this.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
        }

        // handle command execution
        private readonly RoutedCommand _cmdCancel = new RoutedCommand();

        /// <summary>
        /// All execute handlers cast DataContext directly, so they require a WizardVM to be
        /// attached.
        /// </summary>
        private void exec_Cancel(object sender, ExecutedRoutedEventArgs e) => ((WizardVM)this.DataContext).CancelWizard();

        // handle command for going back to previous page in the wizard
        private readonly RoutedCommand _cmdBack = new RoutedCommand();

        private void exec_Back(object sender, ExecutedRoutedEventArgs e) => ((WizardVM)this.DataContext).GoBack();

        // handle command for going back to first page
        private readonly RoutedCommand _cmdStartOver = new RoutedCommand();

        private void exec_StartOver(object sender, ExecutedRoutedEventArgs e) => ((WizardVM)this.DataContext).StartOver();

        // handle command for finishing everything up and committing settings or whatever else
        private readonly RoutedCommand _cmdFinish = new RoutedCommand();

        private void exec_Finish(object sender, ExecutedRoutedEventArgs e) => ((WizardVM)this.DataContext).Finish();

        // define commands availability
        private void avail_Cancel(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void avail_Back(object sender, CanExecuteRoutedEventArgs e) {
            // Back is disabled when there is no current page or the current page's PageId is
            // "START".
            e.CanExecute = (this.DataContext as WizardVM)?.CurrentPage != null && (this.DataContext as WizardVM)!.CurrentPage.PageId != "START";
            e.Handled = true;
        }

        private void avail_StartOver(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = (this.DataContext as WizardVM)?.CurrentPage != null && (this.DataContext as WizardVM)!.CurrentPage.PageId != "START";
            e.Handled = true;
        }

        private void avail_Finish(object sender, CanExecuteRoutedEventArgs e) {
            // Finish is enabled only on a PageDone page whose CanContinue is true.
            e.CanExecute = (this.DataContext is WizardVM wizVM && wizVM.CurrentPage is PageDone donePage) && donePage.CanContinue;
            e.Handled = true;
        }

        private void ContentControl_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Zero widths are skipped, so an unlaid-out control never overwrites a page's width
            // with 0.
            if (sender is ContentControl c && c.DataContext is OptionPageVM vm && c.ActualWidth > 0.0d)
                vm.FullWidth = c.ActualWidth;
        }
        private void PushSizeTo() {
            // ActualWidth stays 0 until the first layout pass, so a DataContext set earlier pushes
            // nothing.
            if (this.DataContext is WizardVM wizVM && Math.Abs(this.ActualWidth) > 0.00001d)
                wizVM.CurrentPage.FullWidth = this.ActualWidth;
        }
    }
}
