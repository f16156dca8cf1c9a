/*
 * Provides the help panel's buttons, each wired to a private routed command whose handler opens
 * help, the about view or one of several fixed web addresses. The constructor creates a binding
 * for each command on this control and then assigns the command to its button, so clicking a
 * button routes the command up to these handlers.
 */
using System.Windows;
using System.Windows.Input;

namespace JALRANIX.BIT.ClassificationManager.Core
{
    /// <summary>
    ///     Interaction logic for UC_HelpContent.xaml
    /// </summary>
    public partial class UC_HelpContent
    {
        #region Fields

        /// <summary>
        /// The commands are private instances with no gestures or text; they exist only to connect
        /// each button to its matching binding below.
        /// </summary>
        private readonly RoutedCommand _cmdAbout = new RoutedCommand();
        private readonly RoutedCommand _cmdHelp = new RoutedCommand();
        private readonly RoutedCommand _cmdTraining = new RoutedCommand();
        private readonly RoutedCommand _cmdWhatsNew = new RoutedCommand();
        private readonly RoutedCommand _cmdWhitepaper = new RoutedCommand();
        private readonly RoutedCommand _cmdAdditionalResources = new RoutedCommand();

        #endregion

        #region Constructors

        public UC_HelpContent()
        {
            InitializeComponent();
            // No binding supplies a CanExecute handler, so WPF treats every command as always
            // executable and the buttons stay enabled.
            var cbHelp = new CommandBinding(_cmdHelp, Exec_Help);
            var cbTraining = new CommandBinding(_cmdTraining, Exec_Training);
            var cbWhatsNew = new CommandBinding(_cmdWhatsNew, Exec_WhatsNew);
            var cbWhitePaper = new CommandBinding(_cmdWhitepaper, Exec_Whitepaper);
            var cbAbout = new CommandBinding(_cmdAbout, Exec_About);
            var cbAdditionalResources = new CommandBinding(_cmdAdditionalResources, Exec_AdditionalResources);

            // The bindings live in this control's CommandBindings, so a button only finds its
            // handler while it sits inside this control's element tree.
            CommandBindings.Add(cbHelp);
            CommandBindings.Add(cbTraining);
            CommandBindings.Add(cbWhatsNew);
            CommandBindings.Add(cbWhitePaper);
            CommandBindings.Add(cbAbout);
            CommandBindings.Add(cbAdditionalResources);

            BtnAbout.Command = _cmdAbout;
            BtnHelp.Command = _cmdHelp;
            BtnTraining.Command = _cmdTraining;
            BtnWhatsNew.Command = _cmdWhatsNew;
            BtnWhitepaper.Command = _cmdWhitepaper;
            BtnAdditionalResources.Command = _cmdAdditionalResources;
        }

        #endregion

        #region Methods

        private void Exec_Help(object sender, ExecutedRoutedEventArgs e)
        {
            // Help and About go to the shared UIUtility instead of opening an address here.
            JALRANIX.BIT.Common.Core.UIUtility.ShowHelp();
        }

        private void Exec_Whitepaper(object sender, ExecutedRoutedEventArgs e)
        {
            // The web handlers pass a fixed address to SharedItems.AttemptStartLink and ignore the
            // command arguments.
            SharedItems.AttemptStartLink("https://interoperability.example/classificationmanager/downloads/Whitepaper%20-%20Classification%20Systems.pdf");
        }

        private void Exec_Training(object sender, ExecutedRoutedEventArgs e)
        {
            SharedItems.AttemptStartLink("https://www.youtube.com/playlist?list=PLACEHOLDER_PLAYLIST_ID");
        }

        private void Exec_WhatsNew(object sender, ExecutedRoutedEventArgs e)
        {
            SharedItems.AttemptStartLink("https://interoperability.example/history-suite.php");
        }

        private void Exec_AdditionalResources(object sender, ExecutedRoutedEventArgs e)
        {
            SharedItems.AttemptStartLink("https://interoperability.example/classificationmanager.php");
        }

        private void Exec_About(object sender, ExecutedRoutedEventArgs e)
        {
            JALRANIX.BIT.Common.Core.UIUtility.ShowAbout();
        }

        #endregion
    }
}
