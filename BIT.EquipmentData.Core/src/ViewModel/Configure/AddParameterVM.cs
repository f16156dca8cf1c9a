/*
 * View model for a dialog that offers a list of shared parameters and tracks which of them the
 * user has picked. OK closes the dialog with a true result and is enabled only while at least one
 * parameter is selected. Cancel closes it with false.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.DataModel;
using JALRANIX.BIT.Common.Core;

namespace JALRANIX.BIT.EquipmentData.Core.ViewModel.Configure
{
    public class AddParameterVM : DialogCloser
    {
        public ObservableCollection<SharedParameterData> Parameters { get; }

        public ObservableCollection<SharedParameterData> SelectedParameters { get; }

        public ICommand CmdOk { get; }
        public ICommand CmdCancel { get; }

        public AddParameterVM()
        {
            Parameters = new ObservableCollection<SharedParameterData>();
            SelectedParameters = new ObservableCollection<SharedParameterData>();

            CmdOk = new RelayCommand(parameter =>
            {
                SendDialogClose(true);
            }, parameter => SelectedParameters.Any());

            CmdCancel = new RelayCommand(parameter =>
            {
                SendDialogClose(false);
            });
        }
    }
}
