/*
 * Wires five buttons of a help panel to private routed commands. Four of the commands open a fixed
 * web address and one shows the about view. The constructor creates one CommandBinding per command
 * on this control and then assigns the same command instance to the matching button. A click
 * raises the command from the button, routes it up to this control, finds the binding and runs its
 * Exec_ handler.
 */
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JALRANIX.BIT.ModelChecker.Configurator
{
    /// <summary>
    /// Interaction logic for UC_HelpContentConfigurator.xaml
    /// </summary>
    public partial class UC_HelpContentConfigurator : UserControl
    {
        /// <summary>
        /// Each command is its own instance. It only serves as the key that links a button's
        /// Command to one binding below, so two buttons sharing an instance would run the same
        /// handler.
        /// </summary>
        private readonly RoutedCommand _cmdAbout = new RoutedCommand();
        private readonly RoutedCommand _cmdHelp = new RoutedCommand();
        private readonly RoutedCommand _cmdTraining = new RoutedCommand();
        private readonly RoutedCommand _cmdWhatsNew = new RoutedCommand();
        private readonly RoutedCommand _cmdAdditionalResources = new RoutedCommand();

        public UC_HelpContentConfigurator()
        {
            InitializeComponent();

            // No CanExecute handlers are given. Each binding only supplies the Executed handler to
            // run for its command.
            var cbHelp = new CommandBinding(_cmdHelp, Exec_Help);
            var cbTraining = new CommandBinding(_cmdTraining, Exec_Training);
            var cbWn = new CommandBinding(_cmdWhatsNew, Exec_WhatsNew);
            var cbAbout = new CommandBinding(_cmdAbout, Exec_About);
            var cbAdReso = new CommandBinding(_cmdAdditionalResources, Exec_AdditionalResources);

            // The bindings sit on this control, so a command raised by a button inside it reaches
            // them while it routes upward.
            CommandBindings.Add(cbHelp);
            CommandBindings.Add(cbTraining);
            CommandBindings.Add(cbWn);
            CommandBindings.Add(cbAbout);
            CommandBindings.Add(cbAdReso);

            // The buttons come from InitializeComponent, which is why these assignments must come
            // after it.
            BtnAbout.Command = _cmdAbout;
            BtnHelp.Command = _cmdHelp;
            BtnTraining.Command = _cmdTraining;
            BtnWhatsNew.Command = _cmdWhatsNew;
            BtnAdditionalResources.Command = _cmdAdditionalResources;
        }

        private void Exec_Help(object sender, ExecutedRoutedEventArgs e)
        {
            // Help, training, what's new and additional resources all pass a fixed address plus
            // the short application title to UIUtility.AttemptStartLink.
            UIUtility.AttemptStartLink("https://help.example/model-checker-configurator", CommonResources.Application_Title_MC_Short);
        }

        private void Exec_Training(object sender, ExecutedRoutedEventArgs e)
        {
            UIUtility.AttemptStartLink("https://training.example/model-checker-configurator", CommonResources.Application_Title_MC_Short);
        }

        private void Exec_WhatsNew(object sender, ExecutedRoutedEventArgs e)
        {
            UIUtility.AttemptStartLink("https://tools.example/history-suite.php", CommonResources.Application_Title_MC_Short);
        }

        private void Exec_AdditionalResources(object sender, ExecutedRoutedEventArgs e)
        {
            UIUtility.AttemptStartLink("https://tools.example/modelcheckerconfigurator.php", CommonResources.Application_Title_MC_Short);
        }

        private void Exec_About(object sender, ExecutedRoutedEventArgs e)
        {
            // About takes no address and delegates entirely to UIUtility.ShowAbout.
            UIUtility.ShowAbout();
        }
    }
}
