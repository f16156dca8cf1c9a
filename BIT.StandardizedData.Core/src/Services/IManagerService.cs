/*
 * Supplies the manager view model, annotated as never null, and updates its tab selection,
 * optionally for pick lists.
 */
using JALRANIX.BIT.StandardizedData.Core.ViewModel;
using JetBrains.Annotations;

namespace JALRANIX.BIT.StandardizedData.Core.Services;

public interface IManagerService
{
    [NotNull]
    ManagerVM GetManager();

    void UpdateTabSelection(ManagerVM mgr, bool? isPickList = null);
}
