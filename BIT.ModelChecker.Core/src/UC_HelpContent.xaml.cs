/*
 * Code-behind for a help panel with five buttons. The constructor gives each button its own
 * private routed command and binds that command on this control to a handler. The handlers open
 * the help, the about box, or one of three fixed web addresses through the shared UI utility
 * class. Each address is passed to AttemptStartLink together with the short application title.
 */
using JALRANIX.BIT.Common.API.Localization;
using JALRANIX.BIT.Common.Core;
using System.Windows;
using System.Windows.Input;


namespace JALRANIX.BIT.ModelChecker.Core
{
    /// <summary>
    /// Interaction logic for UC_HelpContent.xaml
    /// </summary>
    public partial class UC_HelpContent
    {
        /// <summary>
        /// Each control instance owns its commands; none has a CanExecute handler, so WPF treats
        /// every one as available and the buttons stay enabled.
        /// </summary>
        readonly RoutedCommand _cmdAbout = new RoutedCommand();
        readonly RoutedCommand _cmdHelp = new RoutedCommand();
        readonly RoutedCommand _cmdTraining = new RoutedCommand();
        readonly RoutedCommand _cmdWhatsNew = new RoutedCommand();
        readonly RoutedCommand _cmdAdditionalResources = new RoutedCommand();

        public UC_HelpContent()
        {
            InitializeComponent();

            CommandBinding cbHelp = new CommandBinding(_cmdHelp, Exec_Help);
            CommandBinding cbTraining = new CommandBinding(_cmdTraining, Exec_Training);
            CommandBinding cbWhatsNew = new CommandBinding(_cmdWhatsNew, Exec_WhatsNew);
            CommandBinding cbAbout = new CommandBinding(_cmdAbout, Exec_About);
            CommandBinding cbAdditionalResources = new CommandBinding(_cmdAdditionalResources, Exec_AdditionalResources);

            CommandBindings.Add(cbHelp);
            CommandBindings.Add(cbTraining);
            CommandBindings.Add(cbWhatsNew);
            CommandBindings.Add(cbAbout);
            CommandBindings.Add(cbAdditionalResources);

            // Buttons get their commands in code, after the bindings are registered. Because the
            // buttons sit inside this control, their commands route up to these bindings.
            BtnAbout.Command = _cmdAbout;
            BtnHelp.Command = _cmdHelp;
            BtnTraining.Command = _cmdTraining;
            BtnWhatsNew.Command = _cmdWhatsNew;
            BtnAdditionalResources.Command = _cmdAdditionalResources;
        }

        private void Exec_Help(object sender, ExecutedRoutedEventArgs e)
        {
            Common.Core.UIUtility.ShowHelp();
        }

        private void Exec_Training(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens a fixed external address through AttemptStartLink, which also receives the
            // short application title.
            Common.Core.UIUtility.AttemptStartLink("https://www.youtube.com/playlist?list=PL0RZIBv0pCftzo9ntWSwTfVbUE3d96etu", CommonResources.Application_Title_MC_Short);
        }

        private void Exec_WhatsNew(object sender, ExecutedRoutedEventArgs e)
        {
            Common.Core.UIUtility.AttemptStartLink("https://tools.example/history-suite.php", CommonResources.Application_Title_MC_Short);
        }

        private void Exec_AdditionalResources(object sender, ExecutedRoutedEventArgs e)
        {
            Common.Core.UIUtility.AttemptStartLink("http://tools.example/modelchecker.php", CommonResources.Application_Title_MC_Short);
        }

        /// <summary>
        /// Shows the about information through the shared utility.
        /// </summary>
        private void Exec_About(object sender, ExecutedRoutedEventArgs e)
        {
            Common.Core.UIUtility.ShowAbout();
        }
    }
}
