/*
 * Keeps the list of family files chosen for the wizard. CmdAdd opens a file dialog that accepts
 * several .rfa files and appends only paths not already in Families, and CmdRemove takes the row
 * to drop as its command parameter. Families is the one collection the setup wizard reads when it
 * loads types and builds parameter rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.Core;
using JALRANIX.BIT.EquipmentData.API.DataModel;
using JALRANIX.BIT.EquipmentData.API.Localization;
using Microsoft.Win32;

namespace JALRANIX.BIT.EquipmentData.Core.ViewModel.Execute
{
    public class FamilySelectVM : NotifyBase
    {
        public ObservableCollection<FamilyData> Families { get; }
        public ICommand CmdAdd { get; }
        public ICommand CmdRemove { get; }

        public FamilySelectVM()
        {
            Families = new ObservableCollection<FamilyData>();
            CmdAdd = new RelayCommand(delegate { Add(); });
            CmdRemove = new RelayCommand(delegate (object parameter)
                {
                    // A null or non-FamilyData parameter throws here, before Remove is reached.
                    if (!(parameter is FamilyData family)) { throw new InvalidOperationException("Parameter was not of type FamilyData"); }
                    Remove(family);
                });
        }

        private void Add()
        {
            var ofd = new OpenFileDialog
            {
                AddExtension = true,
                CheckFileExists = true,
                CheckPathExists = true,
                DefaultExt = ".rfa",
                Filter = "Revit Families (*.rfa)|*.rfa",
                Multiselect = true,
                Title = EquipmentDataResources.Title_SelectFamilies
            };

            bool? result = ofd.ShowDialog();
            // A cancelled or closed dialog gives false or null, so nothing is added.
            if (!(result.HasValue && result.Value)){ return;}

            // Where is evaluated lazily against the growing Families collection, so a path already
            // listed or repeated within this selection is added once; the comparison is an exact,
            // case-sensitive string match.
            foreach (string filePath in ofd.FileNames.Where(x => Families.All(y => y.FilePath != x)))
            {
                Families.Add(new FamilyData(filePath, Path.GetFileNameWithoutExtension(filePath)));
            }
        }

        private void Remove(FamilyData family)
        {
            if (family == null) { throw new ArgumentNullException(nameof(family)); }
            Families.Remove(family);
        }
    }
}
