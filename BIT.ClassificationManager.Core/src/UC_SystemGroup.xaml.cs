/*
 * Hosts a system group view whose close handler turns off the SystemGroup's ShowApply; any other
 * DataContext type is ignored.
 */
using System.Windows;
using System.Windows.Controls;
using JALRANIX.BIT.ClassificationManager.API;
using JALRANIX.BIT.ClassificationManager.API.DataModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ClassificationManager.Core
{
    /// <summary>
    ///     Interaction logic for UC_SystemGroup.xaml
    /// </summary>
    public partial class UC_SystemGroup
    {
        #region Constructors

        public UC_SystemGroup()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods
        /// <summary>
        /// The parameterless signature matches UC_CrossMap's CloseDelegate.
        /// </summary>
        private void UC_CrossMap_Close()
        {
            if (!(DataContext is SystemGroup vm)) { return; }

            vm.ShowApply = false;
        }

        #endregion
    }
}
