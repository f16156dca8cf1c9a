/*
 * Code-behind for a wizard page where the user enters an elevation. A private routed command
 * drives the continue button: it is enabled only while the PageLevel context allows continuing and
 * the elevation box has no validation error, and running it commits the typed text before
 * completing the page.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace JALRANIX.BIT.ModelChecker.Core.Wizard
{
    public partial class UC_PageLevel : UserControl
    {
        private readonly RoutedCommand _cmdContinue = new RoutedCommand();

        public UC_PageLevel()
        {
            InitializeComponent();

            CommandBinding cmd = new CommandBinding(_cmdContinue, exec_Continue, avail_Continue);
            CommandBindings.Add(cmd);
            BtnContinue.Command = _cmdContinue;
        }

        #region Event Handler

        private void exec_Continue(object sender, ExecutedRoutedEventArgs e)
        {
            // Commits the current text to its source so that validation runs on what was typed
            // before the error check below.
            this.TbElevation.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

            if (!Validation.GetHasError(TbElevation))
            {
                PageLevel ctx = (PageLevel)DataContext;
                ctx.CompletePage();
            }
        }

        private void avail_Continue(object sender, CanExecuteRoutedEventArgs e)
        {
            // A DataContext that is not a PageLevel disables the button.
            e.CanExecute = DataContext is PageLevel ctx && ctx.CanContinue && !Validation.GetHasError(TbElevation);
            e.Handled = true;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && sender is TextBox tb)
            {
                tb.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
                // Moves the caret to the end after Enter commits the text.
                tb.CaretIndex = tb.Text.Length;
            }
        }

        #endregion
    }
}
