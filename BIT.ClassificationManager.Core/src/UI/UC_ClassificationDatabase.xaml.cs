/*
 * Code-behind for a WPF user control. The constructor only calls InitializeComponent, which loads
 * the content defined in the XAML, so layout and bindings live there.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using JALRANIX.BIT.ClassificationManager.Core.ViewModel;

namespace JALRANIX.BIT.ClassificationManager.Core.UI {
	/// <summary>
    /// Interaction logic for UC_ClassificationDatabase.xaml
	/// </summary>
    [SuppressMessage( "ReSharper", "InconsistentNaming" )]
    public partial class UC_ClassificationDatabase : UserControl {
		/// <summary>
		/// Constructor.
		/// </summary>
        public UC_ClassificationDatabase() {
            InitializeComponent();
        }
	}
}
