/*
 * Hosts a BatchVM in a window that closes when the view model raises CloseDialog. It asks for
 * confirmation before a cancelled close discards a non-empty file list, and it removes a file
 * entry when that row's button is clicked.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.ModelChecker.API.DataModel;
using JALRANIX.BIT.ModelChecker.API.Localization;

namespace JALRANIX.BIT.ModelChecker.Core.UI
{
    public partial class Dlg_RunOptions : Window
    {
        private readonly BatchVM _myOptions;

        public Dlg_RunOptions(BatchVM vm)
        {
            InitializeComponent();

            _myOptions = vm;

            // Setting DialogResult closes a window opened with ShowDialog and passes the result
            // back to its caller.
            _myOptions.CloseDialog += delegate (bool? result) { this.DialogResult = result; };
            this.DataContext = _myOptions;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            //check if there is anything in the list
            if (this.DialogResult == false && _myOptions.FileList.Count > 0)
            {
                //show dialog to inform that changes will be lost
                if (AutodeskMessagebox.Show(Common.API.Localization.CommonResources.Application_Title_MC_Short,
                    MCResources.Warning_CancelLoseChangesTitle, MCResources.Warning_CancelLoseChanges,
                    AutodeskMessagebox.AutodeskMessageboxImages.Question, new List<AutodeskMessagebox.AutodeskMessageboxResults>
                    {
                        AutodeskMessagebox.AutodeskMessageboxResults.Yes,
                        AutodeskMessagebox.AutodeskMessageboxResults.No
                    }, AutodeskMessagebox.AutodeskMessageboxResults.Ok, AutodeskMessagebox.AutodeskMessageboxResults.Ok)
                    == AutodeskMessagebox.AutodeskMessageboxResults.No)
                {
                    // The question appears only when DialogResult is false and FileList has
                    // entries. Answering No keeps the window open, and any other answer lets it
                    // close.
                    e.Cancel = true;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The clicked button's DataContext is the FileCheckSetting of its row. Any other
            // sender or context is ignored.
            if (btn is null || !(btn.DataContext is FileCheckSetting fcts)) return;

            _myOptions.FileList.Remove(fcts);
        }
    }
}
