/*
 * Contract for updating the model from fields, a parameter map and settings; callers pass lists
 * for parameter and category errors.
 */
using System.Collections.Generic;
using JALRANIX.BIT.COBie.API.DataModel;

namespace JALRANIX.BIT.COBie.Revit.API.Services {
	public interface IUpdateService {

		void UpdateModel(FieldsVM fields, ParameterMap parameterMap, SettingManager settings, List<string> parameterErrors, List<string> categoryErrors);

		event ProgressChangedDelegate ProgressChanged;
	}
}
