/*
 * Contract for setting current elements from an IdentifyVM and ParameterMap, with progress
 * reported by event.
 */
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.Revit.API.Services {
	public interface ISetExportElementsService {
		SetActiveResult SetCurrentElements(IdentifyVM vm, ParameterMap map);
		event ProgressChangedDelegate ProgressChanged;
	}
}
