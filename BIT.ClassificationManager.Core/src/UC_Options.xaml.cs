namespace JALRANIX.BIT.ClassificationManager.Core
{
    /// <summary>
    /// Interaction logic for UC_Options.xaml
    /// </summary>
    public partial class UC_Options 
    {
        #region Constructors

        /// <summary>
        /// No code-behind logic; the view is defined in XAML.
        /// </summary>
        public UC_Options()
        {
            InitializeComponent();
        }

        #endregion
    }
}
