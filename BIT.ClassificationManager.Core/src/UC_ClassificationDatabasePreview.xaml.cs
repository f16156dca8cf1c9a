/*
 * Code-behind that only loads the database preview control's markup-defined layout.
 */
using System.Windows.Controls;

namespace JALRANIX.BIT.ClassificationManager.Core
{
	public partial class UC_ClassificationDatabasePreview : UserControl
	{
		public UC_ClassificationDatabasePreview()
		{
			InitializeComponent();
		}
	}
}
