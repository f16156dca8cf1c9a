/*
 * Code-behind that only loads the popup's markup-defined layout.
 */
using System.Windows.Controls;

namespace JALRANIX.BIT.ClassificationManager.Core
{
	public partial class UC_AssignPopup : UserControl
	{
		public UC_AssignPopup()
		{
			InitializeComponent();
		}
	}
}
