/*
 * Contract for preparing a Revit document, returning warnings through an out list and progress by
 * event.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace JALRANIX.BIT.COBie.Revit.API.Services {
	public interface IModelSetupService {
		void SetupModel(Document doc, out List<string> warnings);

		event ProgressChangedDelegate ProgressChanged;
	}
}
