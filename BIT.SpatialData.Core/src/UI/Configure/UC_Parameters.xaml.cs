using System.Windows.Controls;

namespace JALRANIX.BIT.SpatialData.Core.UI.Configure
{
    /// <summary>
    /// Interaction logic for UC_Parameters.xaml
    /// </summary>
    public partial class UC_Parameters : UserControl
    {
        /// <summary>
        /// No code-behind logic here; the constructor only loads the XAML.
        /// </summary>
        public UC_Parameters()
        {
            InitializeComponent();
        }
    }
}
