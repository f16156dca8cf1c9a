/*
 * Code-behind for the finish step's user control; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using JALRANIX.BIT.SpatialData.Core.UI.Configure;

namespace JALRANIX.BIT.SpatialData.Core.UI.Configure
{
    /// <summary>
    /// Interaction logic for UC_Finish.xaml
    /// </summary>
    public partial class UC_Finish : UserControl
    {
        public UC_Finish()
        {
            InitializeComponent();
        }
    }
}
