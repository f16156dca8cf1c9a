using System.Windows;
using System.Windows.Controls;

namespace JALRANIX.BIT.ModelChecker.Configurator
{
    /// <summary>
    /// A check in the structure tree, with buttons to edit, copy and delete it; the tree
    /// (UC_Structure) does the work through the events.
    /// </summary>
    public partial class UC_CheckPreview : UserControl
    {
        public delegate void CheckPreviewDelegate(UC_CheckPreview sender);

        public event CheckPreviewDelegate EditCheck;

        public event CheckPreviewDelegate DeleteCheck;

        public event CheckPreviewDelegate CopyCheck;

        public UC_CheckPreview()
        {
            InitializeComponent();
        }

        private void BtnEdit_Click(object sender, RoutedEventArgs e) => EditCheck?.Invoke(this);

        private void BtnCopy_Click(object sender, RoutedEventArgs e) => CopyCheck?.Invoke(this);

        private void BtnDelete_Click(object sender, RoutedEventArgs e) => DeleteCheck?.Invoke(this);
    }
}
