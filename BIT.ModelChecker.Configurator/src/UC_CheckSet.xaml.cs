/*
 * Code-behind for the general check-set settings control. The constructor binds three
 * always-executable routed commands and assigns them to the Browse Image, Open and New buttons.
 * Each handler takes the ConfiguratorVM from DataContext and does nothing without one. Browse sets
 * the active check set's image path from a file dialog, while Open and New forward to the view
 * model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using JALRANIX.BIT.ModelChecker.API.Localization;

namespace JALRANIX.BIT.ModelChecker.Configurator
{
    /// <summary>
    /// Interaction logic for UC_GeneralSettings.xaml
    /// </summary>
    public partial class UC_GeneralSettings : UserControl
    {
        #region Fields

        /// <summary>
        /// Each command belongs only to this control; the bindings added in the constructor are
        /// what let its buttons execute.
        /// </summary>
        private readonly RoutedCommand _cmdBrowseImage = new RoutedCommand();
        private readonly RoutedCommand _cmdOpen = new RoutedCommand();
        private readonly RoutedCommand _cmdNew = new RoutedCommand();

        #endregion

        #region Constructors

        public UC_GeneralSettings()
        {
            InitializeComponent();

            CommandBinding cmdBindBrowseImage = new CommandBinding(_cmdBrowseImage, exec_BrowseImage, avail_Always);
            CommandBinding cmdBindOpen = new CommandBinding(_cmdOpen, exec_Open, avail_Always);
            CommandBinding cmdBindNew = new CommandBinding(_cmdNew, exec_New, avail_Always);

            CommandBindings.Add(cmdBindBrowseImage);
            CommandBindings.Add(cmdBindOpen);
            CommandBindings.Add(cmdBindNew);

            // Assign the new command to the button
            BtnBrowseImage.Command = _cmdBrowseImage;
            BtnOpen.Command = _cmdOpen;
            BtnNew.Command = _cmdNew;
        }

        #endregion

        #region Event Handling

        private void exec_BrowseImage(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(DataContext is ConfiguratorVM configVM)) return;

            // A single-file picker limited by the localized image filter; CheckFileExists rejects
            // names of files that do not exist.
            OpenFileDialog dlg = new OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = true,
                Filter = MCResources.Label_DialogFilter_ImageFiles,
                Multiselect = false,
                Title = MCResources.Label_SelectImageFile
            };

            // ShowDialog returns true only when the user confirms, so a cancel leaves ImagePath
            // unchanged.
            if (dlg.ShowDialog() != true) return;
            configVM.ActiveCheckSet.ImagePath = dlg.FileName;
        }

        public void exec_Open(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(DataContext is ConfiguratorVM configVM)) return;

            configVM.Open();
        }

        public void exec_New(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(DataContext is ConfiguratorVM configVM)) return;

            configVM.New();
        }

        private void avail_Always(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always executable; handling the query stops it from routing to outer bindings.
            e.CanExecute = true;
            e.Handled = true;
        }
        #endregion
    }
}
